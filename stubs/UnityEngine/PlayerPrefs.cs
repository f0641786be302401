// Stand-in for Unity: PlayerPrefs kept in playerprefs.txt in the working directory, one key=value a line,
// and Application, whose Quit ends the host's run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FILE = "playerprefs.txt";
        private static Dictionary<string, string> _prefs;

        public static int GetInt(string key)
        {
            return int.TryParse(GetString(key), out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, $"{value}");
        }

        public static string GetString(string key)
        {
            return Prefs.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            // Writes the file at every set; Unity holds changes until Save or quitting.
            File.WriteAllLines(FILE, _prefs.Select(pref => $"{pref.Key}={pref.Value}"));
        }

        public static void DeleteAll()
        {
            _prefs = new Dictionary<string, string>();
            File.Delete(FILE);
        }

        private static Dictionary<string, string> Prefs
        {
            get
            {
                if (_prefs == null)
                {
                    _prefs = new Dictionary<string, string>();
                    if (File.Exists(FILE))
                    {
                        foreach (string line in File.ReadAllLines(FILE).Where(line => line.Contains('=')))
                            _prefs[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                    }
                }
                return _prefs;
            }
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            // Only raises quitting and returns; the caller runs on.
            quitting?.Invoke();
        }
    }
}
