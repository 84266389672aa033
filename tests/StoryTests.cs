/*
 * Plays short story scripts in the main scene, each passed to MainGame as that test's startup
 * lines, and checks dialogue, name plate, choices, characters, backgrounds, audio, history, saving
 * and auto play through the screen dump and the log. Taps on TapArea advance the script until it
 * pauses again; the shared Tale script mixes comments, labels, jumps, an unknown command, an
 * unparsable line and a choice.
 */
using System.IO;
using System.Linq;
using MessagePack;
using UnityEngine;
using Xunit;

/// <summary>The story in the main scene, from each test's own startup script.</summary>
public class StoryTests : GameTest
{
    /// <summary>
    /// Text after the first DialogueText marker up to the next double quote.
    /// </summary>
    string Dialogue => Screen().Split("DialogueText: text \"")[1].Split('"')[0];

    int Line => GameManager.instance.State.CurrentLine;

    /// <summary>
    /// One tap on TapArea, then a one-second wait before the next check.
    /// </summary>
    void Tap() => Do("click TapArea", "wait 1");

    /// <summary>
    /// Comments and blank lines are dropped on parsing, so "start:" ends up at index 1 and each
    /// label maps to its own line's index in what remains, e.g. ask at 9.
    /// </summary>
    static readonly string[] Tale =
    {
        "// the opening",
        "Say(\"\", \"First line.\")",
        "",
        "start:",
        "Say(\"Hana\", \"Second line.\")",
        "Append(\" More.\")",
        "WaitInput()",
        "Dance()",
        "no command on this line",
        "Goto(\"ask\")",
        "Say(\"\", \"Skipped.\")",
        "ask:",
        "NewChoice(\"q\")",
        "AddChoiceItem(\"q\", \"a\", \"Left\", \"left\")",
        "AddChoiceItem(\"q\", \"b\", \"Right\", \"right\")",
        "AddChoiceItem(\"q\", \"c\", \"Gone\", \"left\")",
        "RemoveChoiceItem(\"q\", \"c\")",
        "DisplayChoice(\"q\")",
        "left:",
        "Say(\"\", \"Went left.\")",
        "Goto(\"end\")",
        "right:",
        "Say(\"\", \"Went right.\")",
        "end:",
        "Say(\"\", \"The end.\")",
        "Say(\"\", \"After the end.\")",
    };

    [Fact]
    public void TheStoryRunsLineByLineOnTapsAndSpace()
    {
        MainGame(Tale);
        Assert.True(OverlaySeen);
        Do("wait 1");
        Assert.Equal("First line.", Dialogue);
        // An empty speaker name leaves the name plate at alpha 0.
        Assert.Contains("NamePlate: alpha 0\n", Screen());
        Do("key Space", "wait 1");
        Assert.Equal("Second line.", Dialogue);
        Assert.Contains("NamePlate: alpha 1\n      NameText: text \"Hana\"", Screen());
        Tap();
        // Append adds to the line on screen instead of replacing it.
        Assert.Equal("Second line. More.", Dialogue);
        Tap();
        Assert.Equal("Second line. More.", Dialogue);
        // This one tap runs on past the unknown Dance command, the unparsable line and the Goto,
        // skipping "Skipped.", and stops with the choice menu shown.
        Tap();
        Assert.Contains("[Exception] Exception: Command 'Dance' not found.", Logged());
        Assert.Contains("[Error] Parse error at no command on this line", Logged());
        Assert.Contains("ChoiceMenu\n", Screen());
        Assert.DoesNotContain("Skipped.", Logged());
    }

    [Fact]
    public void ParsingSkipsCommentsAndBlankLinesAndIndexesLabels()
    {
        MainGame(Tale);
        Assert.Equal(Tale.Where(l => l != "" && !l.StartsWith("//")), Find<StoryManager>().GetCurrentScriptLinesCache);
        Assert.Equal(new[] { ("start", 1), ("ask", 9), ("left", 16), ("right", 19), ("end", 21) },
            GameManager.instance.State.Labels.Select(p => (p.Key, p.Value)).OrderBy(p => p.Item2));
    }

    [Fact]
    public void AChoiceShowsOneButtonPerItemBlocksTapsAndJumps()
    {
        MainGame(Tale);
        // Skip runs ahead to the choice, where only a and b remain since c was removed before
        // DisplayChoice.
        Do("click SkipButton", "wait 1");
        var screen = Screen();
        Assert.Contains("ChoiceButtons\n      a: image none, button\n        Label: text \"Left\"\n      b: image none, button\n        Label: text \"Right\"\n  ChoiceSystem", screen);
        Tap();
        // Apart from the first line, copied over from the earlier capture, the screen must be
        // unchanged: taps do nothing while a choice is open.
        Assert.Equal(screen, Screen().Replace(Screen().Split('\n')[0], screen.Split('\n')[0]));
        Do("click b", "wait 1");
        Assert.Equal("Went right.", Dialogue);
        Assert.DoesNotContain("ChoiceMenu", Screen());
        // Picking a choice must leave input unblocked again.
        Assert.False(InputManager.instance.BlockNext);
    }

    [Fact]
    public void AGotoLandsOnTheLabelsFirstLineAndStepsNoFurther()
    {
        MainGame(Tale);
        Do("click SkipButton", "wait 1", "click a", "wait 1");
        Assert.Equal("Went left.", Dialogue);
        // This tap runs Goto and then the first line after end:, not the one after it.
        Tap();
        Assert.Equal("The end.", Dialogue);
        Tap();
        Assert.Equal("After the end.", Dialogue);
    }

    [Fact]
    public void AFirstTapWhileTypingHurriesAndTheNextCompletes()
    {
        MainGame("Say(\"\", \"" + new string('a', 400) + "\")");
        int before = Dialogue.Length;
        // While typing, each frame adds one character: two frames add two.
        Do("frames 2");
        Assert.Equal(before + 2, Dialogue.Length);
        // The first tap hurries typing: the tap and two frames add ten more characters.
        Do("click TapArea", "frames 2");
        Assert.Equal(before + 12, Dialogue.Length);
        // A second tap shows all 400 at once.
        Do("click TapArea");
        Assert.Equal(400, Dialogue.Length);
    }

    [Fact]
    public void BackgroundsAndCharactersFollowTheirCommands()
    {
        // Ghost and Attic are unknown and only log errors; Hana keeps the last move, scale and
        // size, and the Say pauses so the screen shows them before the tap runs HideCharacter.
        MainGame("SetBackground(\"Room\", \"night\")", "ShowCharacter(\"Hana\", \"sad\", -200, -100, 0.5)",
            "ShowCharacter(\"Ghost\", \"sad\", 0, 0, 0.5)", "SetBackground(\"Attic\", \"day\")",
            "MoveCharacterToPos(\"Hana\", 300, -50, 0.5)", "SetCharacterScale(\"Hana\", 1.5, 1.5)",
            "SetCharacterSize(\"Hana\", 500, 900)", "SetCharacterUIIndexToBottom(\"Hana\")", "Say(\"\", \"Look.\")",
            "HideCharacter(\"Hana\")", "Say(\"\", \"Gone.\")");
        Do("wait 1");
        var screen = Screen();
        Assert.Contains("Background_Room: render 1920x1080 [wall at (0,300) 1920x780, window at (700,200) 500x400, lamp at (1500,300) 200x500]", screen);
        Assert.Contains("Hana: at (300,-50) scale (1.5,1.5), render 400x800 [body at (50,150) 300x650, face_sad at (125,50) 150x150], alpha 1, size 500x900", screen);
        Assert.Contains("[Error] Character Ghost was not found.", Logged());
        Assert.Contains("[Error] Background Attic was not found.", Logged());
        Tap();
        Assert.DoesNotContain("Hana:", Screen());
    }

    [Fact]
    public void TheLastBackgroundIsRestoredOnReload()
    {
        // The script never calls SetBackground, so the Room render can only come from the saved
        // last background.
        File.WriteAllBytes(Path.Combine(Data, "save.dat"), MessagePackSerializer.Serialize(
            new GameState { CurrentScript = "startup", LastBackground = ("Room", "night") }));
        MainGame("Say(\"\", \"Back again.\")");
        Assert.Contains("Background_Room: render 1920x1080 [wall at (0,300) 1920x780, window at (700,200) 500x400, lamp at (1500,300) 200x500]", Screen());
    }

    [Fact]
    public void AnUnknownBackgroundStateAndTapsPastTheEndLeaveContinueWorking()
    {
        MainGame("SetBackground(\"Room\", \"dusk\")", "Say(\"\", \"Only line.\")");
        Assert.Contains("[Error] Background state dusk of Room was not found.", Logged());
        // Two taps past the only line must throw nothing, and Continue on the home screen must
        // still resume at that line.
        Tap();
        Tap();
        Assert.DoesNotContain("[Exception]", Logged());
        Do("click XButton");
        Until("Background: raw image HomeScreen_Ready");
        Do("click ContinueBtn");
        Until("DialogueText: text \"Only line.\"");
    }

    [Fact]
    public void AudioPlaysAndStops()
    {
        MainGame("PlayAudio(\"rain\")", "PlayAudio(\"thunder\")", "Say(\"\", \"Listen.\")", "StopAudio()", "Say(\"\", \"Quiet.\")");
        // Thunder's failure logs an error and leaves rain playing.
        Assert.Contains("AudioManager: playing rain", Screen());
        Assert.Contains("[Error] Could not find the requested audio clip thunder", Logged());
        Tap();
        Assert.Contains("AudioManager: audio stopped", Screen());
    }

    [Fact]
    public void TheDialogueBoxFadesAndTheHistoryShowsAndCloses()
    {
        MainGame("SetNameColorRgb(255, 128, 0)", "Say(\"Hana\", \"Hi.\")", "HideDialogueBox()", "WaitInput()",
            "UnHideDialogueBox()", "ClearDialogueHistory()", "Say(\"\", \"Fresh.\")");
        Do("wait 1", "click HistoryButton", "wait 0.6");
        // 255, 128, 0 becomes #FF8000 on the name text.
        Assert.Contains("NameText: text \"Hana\" #FF8000", Screen());
        Assert.Contains("HistoryText: text \"\\nHana: \"Hi.\"\"", Screen());
        Do("click HistoryCloseBtn", "wait 0.6");
        Assert.DoesNotContain("HistoryRoot", Screen());
        // HideDialogueBox fades the box to alpha 0 and WaitInput holds there; the next tap unhides
        // it, clears the history and says "Fresh.", its only entry.
        Tap();
        Assert.Contains("DialogueBox: alpha 0\n", Screen());
        Tap();
        Assert.Contains("DialogueBox: alpha 1\n", Screen());
        Do("click HistoryButton", "wait 0.6");
        Assert.Contains("HistoryText: text \"\\nFresh.\\n\"", Screen());
    }

    [Fact]
    public void XSavesWithTheLineSteppedBackAndReturnsHome()
    {
        MainGame(Tale);
        Tap();
        Assert.Equal("Second line.", Dialogue);
        int line = Line;
        Do("click XButton");
        Until("ContinueBtn: image none, button");
        var saved = MessagePackSerializer.Deserialize<GameState>(File.ReadAllBytes(Path.Combine(Data, "save.dat")));
        // The saved line is one less than the live CurrentLine.
        Assert.Equal(line - 1, saved.CurrentLine);
    }

    [Fact]
    public void AutoTapsUntilAManualTapAndTheKeysMoveAndReload()
    {
        MainGame(Enumerable.Range(1, 20).Select(i => $"Say(\"\", \"{i}\")").ToArray());
        Do("click AutoButton", "wait 0.5");
        Assert.Equal("4", Dialogue);
        // A manual tap stops auto play, so a further second reaches only 5.
        Do("click TapArea", "wait 1");
        Assert.Equal("5", Dialogue);
        // Two steps back and one forward leave the line counter at 4.
        Do("key LeftArrow", "key LeftArrow", "key RightArrow");
        Assert.Equal(4, Line);
        Do("key R");
        // R reloads the current line: its Running entry is logged a second time and the counter
        // ends at 5.
        Until(() => Log.Count(l => l == "[Log] Running: Say(\"\", \"5\")") == 2);
        Assert.Equal("5", Dialogue);
        Assert.Equal(5, Line);
    }

    [Fact]
    public void AnAlertShowsItsTextUntilItsTimeout()
    {
        MainGame("DisplayAlert(\"The phone is ringing.\", 1.5)", "Say(\"\", \"Ring.\")");
        Assert.Contains("PopupAlert(Clone): image none\n      AlertText: text \"The phone is ringing.\"", Screen());
        // The 1.5-second timeout has passed after 1.6 s, so the alert is gone.
        Do("wait 1.6");
        Assert.DoesNotContain("PopupAlert", Screen());
    }
}
