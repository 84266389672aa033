using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FileManager
{
    /// <summary>
    /// Returns the asset's lines; blank lines are kept only when includeBlankLines is true.
    /// </summary>
    public static List<string> ReadTextAsset(TextAsset asset, bool includeBlankLines)
    {
        var lines = asset.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        return lines.Where(x => includeBlankLines || !string.IsNullOrWhiteSpace(x)).ToList();
    }
}
