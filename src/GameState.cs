using MessagePack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The state is stored with MessagePack using positional keys, so existing keys must keep their
/// numbers.
/// </summary>
[Serializable]
[MessagePackObject]
public class GameState
{
    [Key(0)]
    public Dictionary<string, int> IntVariables = new Dictionary<string, int>();

    [Key(1)]
    public Dictionary<string, float> FloatVariables = new Dictionary<string, float>();

    [Key(2)]
    public Dictionary<string, string> StringVariables = new Dictionary<string, string>();

    [Key(3)]
    public Dictionary<string, bool> BoolVariables = new Dictionary<string, bool>();

    [Key(4)]
    public string CurrentScript = string.Empty;

    /// <summary>
    /// -1 means no line has been reached in CurrentScript yet.
    /// </summary>
    [Key(5)]
    public int CurrentLine = -1;

    [Key(6)]
    public string HomeScreenBackgroundKey = string.Empty;
    [Key(7)]
    public Dictionary<string, ChoiceData> ChoiceDataDict = new Dictionary<string, ChoiceData>();

    [Key(8)]
    public Dictionary<string /* label name */, int /* line number */> Labels = new Dictionary<string, int>();

    [Key(9)]
    public (string /* upper key */, string /* lower key */) LastBackground = ("", "");
    // Default save path


    public static string DefaultSavePath => Path.Combine(Application.persistentDataPath, "save.dat");

    // Load saved state asynchronously from the specified path or the default path
    public static async Task<GameState> LoadState(string path)
    {
        try
        {
            // Use the default path if none is provided
            if (string.IsNullOrWhiteSpace(path))
            {
                path = DefaultSavePath;
            }

            // Check if the file exists
            if (!File.Exists(path))
                return new GameState();

            // Use MessagePack for deserialization
            return MessagePackSerializer.Deserialize<GameState>(await File.ReadAllBytesAsync(path));

        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        return null;
    }

    // Save state asynchronously to the specified path or the default path
    public static async Task<bool> SaveState(GameState state, string path = null)
    {
        try
        {
            // Use the default path if none is provided
            if (path == null)
            {
                path = DefaultSavePath;
            }


            // Use MessagePack for serialization
            var bytes = MessagePackSerializer.Serialize(state);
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
