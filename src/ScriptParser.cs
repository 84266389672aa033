using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class ScriptParser
{
    private readonly CommandInvoker _invoker;
    /// <summary>
    /// Only the first name(args) on the line is used; the match ends at the first ')' outside a
    /// quoted argument.
    /// </summary>
    private readonly Regex _cmdRegex = new Regex(@"(\w+)\(((?:""(?:\\.|[^""\\])*""|[^"")])*)\)");

    public ScriptParser(CommandInvoker invoker)
    {
        _invoker = invoker;
    }

    public void ExecuteLine(string line)
    {
        var match = _cmdRegex.Match(line);
        if (!match.Success)
        {
            Debug.LogError("Parse error at " + line);
            return;
        }

        string cmdName = match.Groups[1].Value;
        string rawArgs = match.Groups[2].Value;
        var argList = new List<object>();

        foreach (var token in SplitArgs(rawArgs))
        {
            // Order matters: "3" becomes an int, "3.5" a float, "true" a bool, and anything else a
            // string without its outer quotes. Numbers are read with a dot for decimals on every
            // device.
            if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                argList.Add(i);
            else if (float.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                argList.Add(f);
            else if (bool.TryParse(token, out bool b))
                argList.Add(b);
            else if (token.Length > 1 && token[0] == '"' && token[^1] == '"')
                argList.Add(token[1..^1]);
            else
                argList.Add(token);
        }

        _invoker.Invoke(cmdName, argList.ToArray());
    }

    public void ExecuteScript(string[] lines)
    {
        foreach (var line in lines)
        {
            if (string.IsNullOrWhiteSpace(line)) continue;
            ExecuteLine(line);
        }
    }

    private IEnumerable<string> SplitArgs(string args)
    {
        var current = new System.Text.StringBuilder();
        bool insideQuotes = false;

        for (int i = 0; i < args.Length; i++)
        {
            char c = args[i];

            // A quote preceded by a backslash does not toggle quoting, so escaped quotes can sit
            // inside a string argument.
            if (c == '"')
            {
                if (!(i > 0 && args[i - 1] == '\\')) // Not an escaped quote
                    insideQuotes = !insideQuotes;

                current.Append(c);
            }
            else if (c == ',' && !insideQuotes)
            {
                string arg = current.ToString()
                    .Replace("\\\"", "\"")
                    .Replace("\\n", "\n")
                    .Trim();
                // An empty argument between commas is dropped, so "a,,b" yields two arguments.
                if (arg.Length > 0)
                    yield return arg;
                current.Clear();
            }
            else
            {
                current.Append(c);
            }
        }

        // The last argument is returned even if it trims to empty, unlike the arguments ended by
        // commas.
        if (current.Length > 0)
        {
            string last = current.ToString()
                .Replace("\\\"", "\"")  // Remove escaped quote slashes
                .Replace("\\n", "\n")   // Optional: handle \n
                .Trim();

            yield return last;
        }
    }
}
