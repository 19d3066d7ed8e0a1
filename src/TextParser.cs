/*
 * Fills the given dictionary from key=value lines, splitting each line at its first '=' and
 * trimming both sides. Blank lines and lines without '=' are skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextParser{

    private static readonly char[] newlineCharacters = new char[] { '\r', '\n' };
    private static readonly string newlineString = "\\n";

    public static void Parse(string text, ref Dictionary<string, string> dictionary, bool deleteComments = false)
    {
        string[] lines = text.Split(newlineCharacters, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            var pos = line.IndexOf('=');
            if (pos != -1)
            {
                var key = line.Substring(0, pos).Trim();

                //方便一下 去除注释
                var v = line.Substring(pos + 1).Trim();
                if (deleteComments)
                {
                    // With deleteComments set, everything from the first // onward is dropped, so
                    // "Hi // note" becomes "Hi" and a value starting with // becomes empty.
                    var parts = v.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                    v = parts.Length > 0 ? parts[0].Trim() : string.Empty;
                }

                // A literal backslash followed by n in the value becomes a real line break.
                v = v.Replace(newlineString, Environment.NewLine);
                // When a key repeats, the later value wins and an error is logged.
                if (dictionary.ContainsKey(key))
                {
                    dictionary[key] = v;
                    Debug.LogError("Repeated key: " + key);
                }
                else
                {
                    dictionary.Add(key, v);
                }
            }
        }
    }
}
