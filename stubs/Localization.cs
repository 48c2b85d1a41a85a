// Stand-in for the localization library (global Language/LanguageCode): does the real lookup, no canned
// answers. Reads the game's text tables Languages/<CODE>.txt beside the game's assembly (UTF-8, one
// KEY=value a line, # comments, \n escapes), cached per language; falls back to English, then to the key.
using System;
using System.Collections.Generic;
using System.IO;

public enum LanguageCode { EN, RU, FR, IT, JA, DE, KO, ES, ZH_CN, ZH_TW, PT }

public static class Language
{
    static LanguageCode current = LanguageCode.EN;
    static readonly Dictionary<LanguageCode, Dictionary<string, string>> tables = new Dictionary<LanguageCode, Dictionary<string, string>>();

    public static LanguageCode CurrentLanguage() { return current; }

    public static void SwitchLanguage(LanguageCode code)
    {
        current = code;
        Table(code);
    }

    public static string Get(string key)
    {
        string v;
        if (key == null) return null;
        if (Table(current).TryGetValue(key, out v) || Table(LanguageCode.EN).TryGetValue(key, out v)) return v;
        return key;
    }

    static Dictionary<string, string> Table(LanguageCode code)
    {
        Dictionary<string, string> t;
        if (tables.TryGetValue(code, out t)) return t;
        t = new Dictionary<string, string>();
        string path = Path.Combine(AppContext.BaseDirectory, "Languages", code + ".txt");
        if (File.Exists(path))
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line[0] == '#' || eq <= 0) continue;
                t[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
        }
        tables[code] = t;
        return t;
    }
}
