// Stand-in for inkle's Ink.Runtime (no ink runtime is served here): a small story format of its own, described below.
//
// new Story(text) reads plain text in the format below. It is NOT ink's compiled JSON: it is a small,
// line-based format that reads like ink source, and the runtime behaves like ink's for what it covers.
//
// LINES AND COMMENTS
//   One statement per line. "//" starts a comment to the end of the line (not inside "double quotes").
//   Blank lines are ignored. Leading whitespace matters only for the lines under a choice (see CHOICES).
//
// VARIABLES (global)
//   VAR gold = 5               int (also -5)
//   VAR speed = 1.5            float
//   VAR PLAYER_NAME = "Ana"    string (\" and \\ inside)
//   VAR met_saul = false       bool (true / false)
//   A declaration takes a literal only, may stand anywhere (usually at the top) and is read before the
//   story starts. Names: letters, digits and '_', not starting with a digit. Every variable that the
//   story uses or that the game reads, sets or observes must be declared (CONST is read like VAR).
//   "EXTERNAL Name(a, b)" lines are accepted and ignored: the game binds its functions in code.
//
// KNOTS
//   === knot_name ===          starts a knot ("== knot_name" works too). Names as for variables.
//   Lines before the first knot are the top content: a new Story starts there. When it holds no
//   content (only VARs), the Story starts with canContinue false and the game uses ChoosePathString.
//   A knot is entered by ChoosePathString("knot_name") or by a divert; each entry adds one to its
//   visit count. Not supported: knot parameters, INCLUDE, gathers ("- "), tunnels,
//   threads, glue, tags, temp variables, lists, /* */ comments.
//
// STITCHES
//   = stitch_name              inside a knot, starts a stitch: its lines (and choices) are read as a knot
//                              of their own, whose path is "knot_name.stitch_name" (ChoosePathString and
//                              diverts use that full path). A knot's lines before its first stitch are the
//                              knot's own; entering the knot runs only them.
//
// CONTENT LINES (in a knot or in the top content, run in order)
//   Hello {PLAYER_NAME}, you have {gold + 1} coins.   text: Continue() returns it (trimmed, runs of
//                                                      spaces made one, plus "\n"); {expression} inserts a value
//   {met_saul: Saul waves at you.}                     text shown only when the condition holds
//   {gold >= 5: You can pay.|You can't pay.}           with an else part after '|'
//     A line whose text comes out empty is skipped: a line that is only "{condition: text}" is thus a
//     conditional line. "\{", "\}" and "\\" write the character itself. A text line can't start with
//     one of = * + ~ - (those start other lines) and can't use "->" except to divert.
//   ~ gold = 10                set a variable: ~ x = expression, ~ x += expression, ~ x -= expression,
//   ~ gold -= price              ~ x++, ~ x--
//   ~ addQuest("saul", "1")    call a function the game bound with BindExternalFunction
//   ~ ok = CheckAmountOfItems(3, 1)   store a function's return value
//   -> knot_name               divert: go on in that knot (what follows the divert is not run)
//   -> END   or   -> DONE      end the flow: canContinue false, no choices
//   Some text -> knot_name     a text line followed by a divert
//   A knot whose lines run out without a divert and without choices ends the flow, like -> DONE.
//
// CHOICES (after a knot's lines; once a knot has a choice, only choices follow at the knot's level)
//   * [Ask about the key] -> key_talk    once-only: once chosen, never offered again (kept in the state)
//   + [Leave] -> street                  sticky: offered every time
//   * {gold >= 5} [Buy bread] -> bakery  conditions in braces before the text; with several, all must hold
//   * Hello! -> greet                    text without [ ]: offered, and also printed first when chosen
//   * Hello [back] there -> greet        as ink: offered as "Hello back", printed as "Hello there"
//   Lines indented deeper than the '*' or '+' belong to that choice: when it is chosen they run (text,
//   ~ lines, conditional lines, and a "-> target" line if the choice line has no divert), then its divert:
//       * [Buy bread] -> bakery
//           ~ gold -= 2
//           You pay two coins.
//   When the knot's lines run out, the choices whose conditions hold fill currentChoices. A choice with no
//   divert ends the flow after its lines. Choice text may use {expression} like text. No nested choices.
//
// EXPRESSIONS (in { }, after ~ and in conditions)
//   Literals 5, 1.5, "text", true, false; variable names; a knot's name (when no variable has it) gives
//   its visit count; Name(arguments) calls a bound function; parentheses.
//   Operators, tightest first: not ! - (unary) | * / % | + - | == != > < >= <= | and && | or ||.
//   '+' with a string joins text; int with float gives float; bools count as 1 and 0 in arithmetic.
//   Truth: false, 0, 0.0 and "" are false, anything else true: {met_saul} holds when met_saul is true,
//   {not met_saul} when it is false.
//
// RUNNING (as ink)
//   Continue() runs up to the next line of text and returns it with "\n" ("" when the flow ends first),
//   running the ~ lines on the way. canContinue is true while the flow has more to run, false at the
//   choices and at the end. The ~ lines after the last text before choices or the end run in the same
//   Continue() (except calls to functions not bound lookaheadSafe: those are left for a next Continue(),
//   which then returns ""; a lookaheadSafe function may be called and its effect undone, so it must not
//   change anything). Observers are called at the end of each Continue(), once for each variable
//   whose value changed; setting a variable from code calls them at once. ChooseChoiceIndex(i) moves
//   into the choice: the next Continue() runs its lines, then its divert.
//   Errors: a malformed line, an undeclared variable or a duplicate knot throws StoryException from the
//   constructor, with the line number. At run time a divert to an unknown knot adds a message to
//   currentErrors (hasError) and ends the flow; calling an unbound function throws StoryException.
//
// SAMPLE
//   VAR gold = 3
//   VAR met_saul = false
//   === market ===
//   {met_saul: Saul nods.|A man waves at you.}
//   ~ met_saul = true
//   You have {gold} coins.
//   * {gold >= 2} [Buy bread] -> market
//       ~ gold -= 2
//       ~ addQuest("bread", "bought")
//   + [Leave] -> END

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Ink.Runtime
{
    /// <summary>A running story read from the text format described at the top of this file.</summary>
    public partial class Story : Object
    {
        public delegate void VariableObserver(string variableName, object newValue);

        private enum Op { Text, Assign, Eval, Choice, Divert, End }

        private sealed class Instruction
        {
            public Op op;
            public int line;
            public string name;        // Assign: the variable; Divert: the target; Choice: its id ("knot.2")
            public string assignOp;    // Assign: "=", "+" or "-"
            public Func<object> expr;  // Assign, Eval: the value; Choice: the condition (null = always)
            public Func<string> text;  // Text: the line; Choice: the text offered
            public bool sticky;        // Choice: '+'
            public int body;           // Choice: the index of its first instruction
        }

        // All that running changes: copied before a look-ahead (to undo it), saved by StoryState.
        private sealed class Flow
        {
            public int pc;             // the next instruction; -1 at the choices or at the end
            public string knot;
            public List<Choice> choices = new List<Choice>();
            public Dictionary<string, object> vars = new Dictionary<string, object>();
            public Dictionary<string, int> visits = new Dictionary<string, int>();
            public HashSet<string> onceChosen = new HashSet<string>();
            public Dictionary<string, object> changed = new Dictionary<string, object>();   // in this Continue(): old values

            public Flow Clone()
            {
                return new Flow
                {
                    pc = pc,
                    knot = knot,
                    choices = new List<Choice>(choices),
                    vars = new Dictionary<string, object>(vars),
                    visits = new Dictionary<string, int>(visits),
                    onceChosen = new HashSet<string>(onceChosen),
                    changed = new Dictionary<string, object>(changed),
                };
            }
        }

        private sealed class LookaheadStop : Exception
        {
        }

        private readonly List<Instruction> m_code = new List<Instruction>();
        private readonly Dictionary<string, int> m_knots = new Dictionary<string, int>();
        private readonly List<string> m_varNames = new List<string>();
        private readonly Dictionary<string, (int argCount, bool lookaheadSafe, Func<object[], object> call)> m_externals =
            new Dictionary<string, (int, bool, Func<object[], object>)>();
        private readonly Dictionary<string, List<VariableObserver>> m_observers = new Dictionary<string, List<VariableObserver>>();
        private Flow m_flow = new Flow();
        private bool m_inLookahead;
        private int m_steps;

        /// <summary>Reads the story text; throws StoryException (with the line number) when it is malformed.</summary>
        public Story(string storyText)
        {
            state = new StoryState(this);
            variablesState = new VariablesState(this);
            Parse(storyText);
            m_flow.pc = m_code[0].op == Op.End ? -1 : 0;
        }

        public List<string> currentErrors { get; } = new List<string>();

        public bool hasError => currentErrors.Count > 0;

        public StoryState state { get; }

        public VariablesState variablesState { get; }

        public bool canContinue => m_flow.pc >= 0;

        public List<Choice> currentChoices => m_flow.choices;

        /// <summary>Runs to the next line of text and returns it with a trailing "\n".</summary>
        public string Continue()
        {
            if (!canContinue)
            {
                throw new StoryException("Can't continue - should check canContinue before calling Continue");
            }
            currentErrors.Clear();
            m_flow.changed = new Dictionary<string, object>();
            m_steps = 0;
            string text = null;
            while (text == null && m_flow.pc >= 0)
            {
                text = Step();
            }
            if (text != null)
            {
                LookAhead();
            }
            Dictionary<string, object> vars = m_flow.vars;
            foreach (KeyValuePair<string, object> change in m_flow.changed)
            {
                if (!object.Equals(change.Value, vars[change.Key]))
                {
                    Notify(change.Key, vars[change.Key]);
                }
            }
            return text ?? "";
        }

        public string ContinueMaximally()
        {
            StringBuilder sb = new StringBuilder();
            while (canContinue)
            {
                sb.Append(Continue());
            }
            return sb.ToString();
        }

        public void ChooseChoiceIndex(int choiceIdx)
        {
            if (choiceIdx < 0 || choiceIdx >= m_flow.choices.Count)
            {
                throw new StoryException("Choice out of range: " + choiceIdx + " (" + m_flow.choices.Count + " choices)");
            }
            Instruction choice = m_code[m_flow.choices[choiceIdx].instruction];
            if (!choice.sticky)
            {
                m_flow.onceChosen.Add(choice.name);
            }
            m_flow.choices = new List<Choice>();
            m_flow.pc = choice.body;
            currentErrors.Clear();
        }

        /// <summary>Goes to the knot of that name (knot arguments are not supported and are ignored).</summary>
        public void ChoosePathString(string path, bool resetCallstack = true, params object[] arguments)
        {
            if (path == null || !m_knots.ContainsKey(path))
            {
                throw new StoryException("Knot '" + path + "' does not exist in the story");
            }
            currentErrors.Clear();
            EnterKnot(path);
        }

        public void ObserveVariable(string variableName, VariableObserver observer)
        {
            if (variableName == null || !m_flow.vars.ContainsKey(variableName))
            {
                throw new StoryException("Cannot observe variable '" + variableName + "' because it wasn't declared in the story");
            }
            if (!m_observers.ContainsKey(variableName))
            {
                m_observers[variableName] = new List<VariableObserver>();
            }
            m_observers[variableName].Add(observer);
        }

        /// <summary>Removes the observer from that variable, all observers of that variable, or the observer everywhere.</summary>
        public void RemoveVariableObserver(VariableObserver observer = null, string specificVariableName = null)
        {
            foreach (KeyValuePair<string, List<VariableObserver>> entry in m_observers)
            {
                if (specificVariableName == null || entry.Key == specificVariableName)
                {
                    entry.Value.RemoveAll(o => observer == null || o == observer);
                }
            }
        }

        public void BindExternalFunction(string funcName, Action function, bool lookaheadSafe = false)
        {
            m_externals[funcName] = (0, lookaheadSafe, args => { function(); return null; });
        }

        public void BindExternalFunction<T>(string funcName, Action<T> function, bool lookaheadSafe = false)
        {
            m_externals[funcName] = (1, lookaheadSafe, args => { function(Arg<T>(args[0])); return null; });
        }

        public void BindExternalFunction<T1, T2>(string funcName, Action<T1, T2> function, bool lookaheadSafe = false)
        {
            m_externals[funcName] = (2, lookaheadSafe, args => { function(Arg<T1>(args[0]), Arg<T2>(args[1])); return null; });
        }

        public void BindExternalFunction<T1, T2>(string funcName, Func<T1, T2, object> function, bool lookaheadSafe = false)
        {
            m_externals[funcName] = (2, lookaheadSafe, args => function(Arg<T1>(args[0]), Arg<T2>(args[1])));
        }

        // A story value (int, float, string, bool) as a function's argument type.
        private static T Arg<T>(object value)
        {
            try
            {
                return (T)(typeof(T) == typeof(string) ? (object)ToText(value)
                    : typeof(T) == typeof(bool) ? (object)Truthy(value)
                    : typeof(T) == typeof(int) && value is float real ? (object)(int)real   // truncated, as in ink
                    : value is T ? value
                    : Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                throw new StoryException("Cannot pass " + ToText(value) + " to an external function as " + typeof(T).Name, e);
            }
        }

        // Runs one instruction; returns the text of a text line that isn't empty, else null.
        private string Step()
        {
            Instruction ins = m_code[m_flow.pc++];
            if (++m_steps > 1000000)
            {
                throw new StoryException("Line " + ins.line + ": the story loops without end");
            }
            switch (ins.op)
            {
                case Op.Text:
                    string text = CleanText(ins.text());
                    return text.Length > 0 ? text + "\n" : null;
                case Op.Assign:
                    Assign(ins);
                    break;
                case Op.Eval:
                    ins.expr();
                    break;
                case Op.Choice when (ins.expr == null || Truthy(ins.expr())) && (ins.sticky || !m_flow.onceChosen.Contains(ins.name)):
                    m_flow.choices.Add(new Choice { text = CleanText(ins.text()), index = m_flow.choices.Count, instruction = m_flow.pc - 1 });
                    break;
                case Op.Choice:
                    break;
                case Op.Divert when m_knots.ContainsKey(ins.name):
                    EnterKnot(ins.name);
                    break;
                case Op.Divert when ins.name != "END" && ins.name != "DONE":
                    currentErrors.Add("Divert to unknown knot '" + ins.name + "' (line " + ins.line + ")");
                    m_flow.choices = new List<Choice>();
                    Stop();
                    break;
                default:
                    Stop();
                    break;
            }
            return null;
        }

        private void Stop()
        {
            m_flow.pc = -1;
            if (m_flow.choices.Count == 0)
            {
                m_flow.knot = null;
            }
        }

        private void EnterKnot(string knot)
        {
            m_flow.choices = new List<Choice>();
            m_flow.knot = knot;
            m_flow.visits[knot] = VisitCount(knot) + 1;
            m_flow.pc = m_knots[knot];
        }

        // After a line: runs on to the choices or the end if no more text comes first, else undoes it all.
        private void LookAhead()
        {
            Flow saved = m_flow.Clone();
            m_inLookahead = true;
            try
            {
                while (m_flow.pc >= 0)
                {
                    if (Step() != null)
                    {
                        throw new LookaheadStop();
                    }
                }
            }
            catch (Exception)
            {
                m_flow = saved;   // more text, a function not lookahead-safe, or an error: left for the next Continue()
            }
            m_inLookahead = false;
        }

        private void Assign(Instruction ins)
        {
            object value = ins.expr();
            if (value == null)
            {
                throw new StoryException("Line " + ins.line + ": nothing to assign to '" + ins.name + "' (the function returned nothing)");
            }
            object old = m_flow.vars[ins.name];
            m_flow.vars[ins.name] = ins.assignOp == "=" ? value : Binary(ins.assignOp, () => old, () => value, ins.line);
            if (!m_flow.changed.ContainsKey(ins.name))
            {
                m_flow.changed[ins.name] = old;
            }
        }

        private object CallExternal(string name, object[] args, int line)
        {
            bool bound = m_externals.TryGetValue(name, out var function);
            if (m_inLookahead && !(bound && function.lookaheadSafe))
            {
                throw new LookaheadStop();
            }
            if (!bound || args.Length != function.argCount)
            {
                string problem = bound ? " takes " + function.argCount + " arguments, not " + args.Length : " is not bound (use BindExternalFunction)";
                throw new StoryException("Line " + line + ": external function '" + name + "'" + problem);
            }
            object result = function.call(args);
            return result == null ? null : Normalize(result, "external function '" + name + "' returned");
        }

        private object ReadIdentifier(string name, int line)
        {
            if (m_flow.vars.TryGetValue(name, out object value))
            {
                return value;
            }
            return m_knots.ContainsKey(name) ? VisitCount(name) : throw new StoryException("Line " + line + ": unknown variable '" + name + "'");
        }

        private void Notify(string name, object value)
        {
            if (m_observers.TryGetValue(name, out List<VariableObserver> observers))
            {
                foreach (VariableObserver observer in observers.ToArray())
                {
                    observer(name, value);
                }
            }
        }

        internal object GetVariable(string name)
        {
            return name != null && m_flow.vars.TryGetValue(name, out object value) ? value : null;
        }

        internal void SetVariableFromCode(string name, object value)
        {
            if (name == null || !m_flow.vars.ContainsKey(name))
            {
                throw new StoryException("Cannot assign to a variable (" + name + ") that hasn't been declared in the story");
            }
            object old = m_flow.vars[name];
            m_flow.vars[name] = Normalize(value, "Invalid value passed to VariablesState:");
            if (!object.Equals(old, m_flow.vars[name]))
            {
                Notify(name, m_flow.vars[name]);
            }
        }

        internal IEnumerable<string> VariableNames()
        {
            return m_varNames;
        }

        internal int VisitCount(string knot)
        {
            return knot != null && m_flow.visits.TryGetValue(knot, out int count) ? count : 0;
        }

        internal string CurrentKnot()
        {
            return m_flow.knot;
        }

        // Story values are int, float, string or bool (double becomes float, long becomes int).
        private static object Normalize(object value, string what)
        {
            return value switch
            {
                int _ or float _ or string _ or bool _ => value,
                double d => (float)d,
                long l => (int)l,
                _ => throw new StoryException(what + " " + (value == null ? "null" : value.GetType().Name) + " (use int, float, string or bool)"),
            };
        }

        private static string CleanText(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text.Trim())
            {
                bool space = c == ' ' || c == '\t';
                if (!space || sb[sb.Length - 1] != ' ')
                {
                    sb.Append(space ? ' ' : c);
                }
            }
            return sb.ToString();
        }
    }
}
