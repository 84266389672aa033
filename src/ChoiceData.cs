using System;
using System.Collections.Generic;
using MessagePack;

/// <summary>
/// A choice menu built by the script commands and kept in the game state, stored with positional keys.
/// </summary>
[Serializable]
[MessagePackObject]
public class ChoiceData
{
    [Key(0)]
    public string Key;
    [Key(1)]
    public List<ChoiceItem> choiceItems = new List<ChoiceItem>();
}
