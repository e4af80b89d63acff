// Stand-in for the Unity engine's PlayerPrefs: kept in memory; Save writes them to a file that the next
// start reads back.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string s_Path = "playerprefs.json";
        private static Dictionary<string, string> s_Values;

        /// <summary>The stand-in's own: the file Save writes. Setting it drops what is in memory, so the
        /// values are read again from that file.</summary>
        public static string Path
        {
            get { return s_Path; }
            set { s_Path = value; s_Values = null; }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(s_Path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_Path)) : new Dictionary<string, string>();
                return s_Values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllText(s_Path, JsonSerializer.Serialize(Values));
        }
    }
}
