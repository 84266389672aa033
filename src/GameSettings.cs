using MessagePack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// MessagePack keys are positional, so changing a Key number makes older settings files unreadable.
/// </summary>
[Serializable]
[MessagePackObject]
public class GameSettings
{
    [Key(0)]
    public List<SaveInfo> SaveInfos { get; set; } = new List<SaveInfo>();
    // Path to the default settings file
    private static string DefaultSettingsPath => FilePaths.GetSettingsPath();

    // Load saved settings asynchronously from the specified path or the default path
    public static async Task<GameSettings> LoadSettings(string path)
    {
        try
        {
            // Use the default path if none is provided
            if (string.IsNullOrWhiteSpace(path))
            {
                path = DefaultSettingsPath;
            }

            // Check if the file exists
            if (!File.Exists(path))
                return new GameSettings();

            // Use MessagePack for deserialization
            return MessagePackSerializer.Deserialize<GameSettings>(await File.ReadAllBytesAsync(path));
        }
        catch (Exception)
        {
            throw;
        }
    }

    // Save settings asynchronously to the specified path or the default path
    public static async Task<bool> SaveSettings(GameSettings settings, string path = null)
    {
        try
        {
            // Use the default path if none is provided
            if (path == null)
            {
                path = DefaultSettingsPath;
            }

            // Use MessagePack for serialization
            var bytes = MessagePackSerializer.Serialize(settings);
            await File.WriteAllBytesAsync(path, bytes);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return false;
        }
        return true;
    }
}
