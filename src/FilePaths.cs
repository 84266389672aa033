using System.IO;
using UnityEngine;

/// <summary>
/// Where the settings and the saves live, beside GameState.DefaultSavePath.
/// </summary>
public static class FilePaths
{
    public static string GetSettingsPath()
    {
        return Path.Combine(Application.persistentDataPath, "settings.dat");
    }

    public static string GetSavePath(string guid)
    {
        return Path.Combine(Application.persistentDataPath, guid + ".dat");
    }
}
