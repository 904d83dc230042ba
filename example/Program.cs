using System;

namespace Unwilling.Example
{
    /// <summary>
    /// Starts the game as Unity's player would: loads the first scene and runs the frames, driven by the typed
    /// commands read from standard input (one a line; `dotnet run --project example &lt; session.txt` works too).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Game.Start();
            Commands commands = new Commands(Console.Out);
            Console.WriteLine("Unwilling is running. Commands: " + Commands.Help);

            string line;
            while (!commands.Finished && (line = Console.ReadLine()) != null)
            {
                commands.Execute(line);
            }

            return 0;
        }
    }
}
