/*
 * Context-menu tool that reads a text asset and turns each line into a serializable key record
 * with fixed author, game and service fields. It writes the whole list as JSON to AllDemoKeys.txt
 * under the persistent data path.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;

public class KeyConverter : MonoBehaviour
{
    [SerializeField] TextAsset keys;
    [SerializeField] FileInfo theSourceFile;
    [SerializeField] StreamReader reader;
    string jsonSaveFile;




    string text = " ";




    [ContextMenu("Create Keys")]
    void GenerateKeys()
    {


        ListOfAllKeys allKeys = new ListOfAllKeys();

        string FULLDATA = keys.text;

        // Lines are split on \n only, so a CRLF file leaves \r at the end of each serial, and a
        // trailing newline adds one empty serial.
        string[] lines = Regex.Split(FULLDATA, "\n");
        for (int i = 0; i < lines.Length; i++)


        {
            allKeys.demo.Add(new IndividualKey
            {
                Author = "CybeBex Games",
                GameName = "demo",
                Serial = (lines[i]).ToString(),
                ServiceType = "Unknown"
            });
        }

        

        var json = JsonUtility.ToJson(allKeys);
        System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "AllDemoKeys.txt"), json);
    }


    [System.Serializable]
    public class IndividualKey
    {
        public string Author = "CybeBex Games";
        public string GameName = "demo";
        public string Serial = "demo";
        public string ServiceType = "Unknown";
    }


    [System.Serializable]
    public class ListOfAllKeys
    {
        public List<IndividualKey> demo = new List<IndividualKey>();
    }
}
