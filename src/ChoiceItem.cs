using System;
using MessagePack;

/// <summary>
/// One option of a choice menu: its text and the label it jumps to.
/// </summary>
[Serializable]
[MessagePackObject]
public class ChoiceItem
{
    [Key(0)]
    public string choiceItemKey;
    [Key(1)]
    public string choiceText;
    [Key(2)]
    public string destination;
}
