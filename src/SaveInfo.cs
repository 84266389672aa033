using System;
using MessagePack;

/// <summary>
/// One entry in the settings' save list, stored with positional MessagePack keys.
/// </summary>
[Serializable]
[MessagePackObject]
public class SaveInfo
{
    [Key(0)]
    public string SaveName;
    [Key(1)]
    public DateTime SaveDateTime;
    /// <summary>
    /// The GUID is turned into the save file's path when the entry is loaded.
    /// </summary>
    [Key(2)]
    public string GUID; // Unique identifier for each save
}
