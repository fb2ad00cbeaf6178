// Stand-in for NGUI's Localization: texts by key and language from Resources/Localization.csv
// (NGUI's CSV form: header "KEY,<lang>,<lang>...", then one row per key).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class Localization
{
    private static string[] languages;
    private static Dictionary<string, string[]> texts;
    private static string current;
    private static int column = -1;

    /// <summary>The language codes of the header row; empty when there is no file.</summary>
    public static string[] knownLanguages
    {
        get { Load(); return languages; }
    }

    /// <summary>Starts as the first known language.</summary>
    public static string language
    {
        get { Load(); return current; }
        set { Load(); current = value; column = Array.IndexOf(languages, value); }
    }

    public static string Get(string key)
    {
        return Get(key, true);
    }

    /// <summary>The text in the current language, or the key itself where it has none.</summary>
    public static string Get(string key, bool warnIfMissing)
    {
        // warnIfMissing is ignored here, whereas NGUI's Localization logs a warning in the editor
        // for a missing key.
        Load();
        string[] _row;
        if (0 <= column && null != key && texts.TryGetValue(key, out _row) && column < _row.Length && 0 < _row[column].Length)
        {
            return _row[column];
        }
        return key;
    }

    private static void Load()
    {
        if (null != texts)
        {
            return;
        }

        texts = new Dictionary<string, string[]>();
        languages = new string[0];
        // The texts are read from a file under the program's folder, whereas NGUI loads its
        // Localization text asset through Resources.Load.
        string _path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv");
        if (!File.Exists(_path))
        {
            return;
        }

        List<List<string>> _rows = ParseCsv(File.ReadAllText(_path));
        if (0 == _rows.Count)
        {
            return;
        }

        languages = _rows[0].GetRange(1, _rows[0].Count - 1).ToArray();
        for (int i = 1; i < _rows.Count; ++i)
        {
            List<string> _row = _rows[i];
            if (0 == _row[0].Length)
            {
                continue;
            }
            string[] _values = new string[_row.Count - 1];
            for (int j = 1; j < _row.Count; ++j)
            {
                _values[j - 1] = _row[j].Replace("\\n", "\n");
            }
            texts[_row[0]] = _values;
        }

        if (0 < languages.Length)
        {
            current = languages[0];
            column = 0;
        }
    }

    /// <summary>Comma-separated fields; a quoted field may hold commas, line breaks and "" for a quote.</summary>
    private static List<List<string>> ParseCsv(string _text)
    {
        List<List<string>> _rows = new List<List<string>>();
        List<string> _row = new List<string>();
        StringBuilder _field = new StringBuilder();
        bool _quoted = false;
        for (int i = 0; i < _text.Length; ++i)
        {
            char _c = _text[i];
            if (_quoted)
            {
                if ('"' != _c)
                {
                    _field.Append(_c);
                }
                else if (i + 1 < _text.Length && '"' == _text[i + 1])
                {
                    _field.Append('"');
                    ++i;
                }
                else
                {
                    _quoted = false;
                }
            }
            else if ('"' == _c)
            {
                _quoted = true;
            }
            else if (',' == _c)
            {
                _row.Add(_field.ToString());
                _field.Clear();
            }
            else if ('\n' == _c)
            {
                _row.Add(_field.ToString());
                _field.Clear();
                _rows.Add(_row);
                _row = new List<string>();
            }
            else if ('\r' != _c)
            {
                _field.Append(_c);
            }
        }
        if (0 < _field.Length || 0 < _row.Count)
        {
            _row.Add(_field.ToString());
            _rows.Add(_row);
        }
        _rows.RemoveAll((List<string> _r) => 1 == _r.Count && 0 == _r[0].Length);
        return _rows;
    }
}
