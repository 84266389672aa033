/*
 * Tests GameManager's loading and saving of game state and settings in the test's data folder.
 * They run LoadGameDataAsync and SaveGameDataAsync as tasks while driving frames.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The game data that GameManager loads and saves with MessagePack.</summary>
public class GameDataTests : GameTest
{
    /// <summary>
    /// Runs frames until the load task completes and returns its bool; the path, null by default,
    /// is passed on unchanged.
    /// </summary>
    bool Load(string path = null)
    {
        var task = GameManager.instance.LoadGameDataAsync(path);
        Until(() => task.IsCompleted);
        return task.Result;
    }

    [Fact]
    public void StateAndSettingsRoundTripThroughTheDataFolder()
    {
        Start(Options("FileTest"));
        Assert.True(Load());
        var gm = GameManager.instance;
        // The client name joins device identifier, operating system and processor model with
        // hyphens.
        Assert.Equal($"{SystemInfo.deviceUniqueIdentifier}-{SystemInfo.operatingSystem}-{SystemInfo.processorModel}",
            gm.GetApiCredentials().TokenDto.ClientName);

        gm.State.CurrentScript = "startup";
        gm.State.CurrentLine = 7;
        gm.State.LastBackground = ("Room", "night");
        gm.State.ChoiceDataDict["answer"] = new ChoiceData
        {
            Key = "answer",
            choiceItems = new List<ChoiceItem> { new ChoiceItem { choiceItemKey = "stay", choiceText = "Stay", destination = "stay" } },
        };
        gm.Settings.SaveInfos.Add(new SaveInfo { SaveName = "Rain", GUID = "g1", SaveDateTime = new System.DateTime(2024, 3, 5, 14, 7, 9) });
        var save = gm.SaveGameDataAsync(GameState.DefaultSavePath);
        Until(() => save.IsCompleted);
        // One save writes both save.dat and settings.dat. ResetState empties the script name, so
        // the later values can only come back from the files.
        Assert.True(File.Exists(Path.Combine(Data, "save.dat")) && File.Exists(Path.Combine(Data, "settings.dat")));

        gm.ResetState();
        Assert.Equal("", gm.State.CurrentScript);
        Assert.True(Load());
        Assert.Equal(("startup", 7), (gm.State.CurrentScript, gm.State.CurrentLine));
        Assert.Equal(("Room", "night"), gm.State.LastBackground);
        Assert.Equal("Stay", gm.State.ChoiceDataDict["answer"].choiceItems[0].choiceText);
        Assert.Equal("Rain", Assert.Single(gm.Settings.SaveInfos).SaveName);
    }

    [Fact]
    public void AnUnreadableStateFileFailsTheLoad()
    {
        File.WriteAllText(Path.Combine(Data, "save.dat"), "not messagepack");
        Start(Options("FileTest"));
        // A failed load returns false, leaves State null and logs the exception rather than
        // throwing into the test.
        Assert.False(Load());
        Assert.Null(GameManager.instance.State);
        Assert.Contains("[Exception]", Logged());
    }
}
