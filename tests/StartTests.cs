/*
 * Checks the home menu buttons shown without a game in progress, and that the file test scene logs
 * its script asset line by line.
 */
using System.IO;
using Player;
using Xunit;

/// <summary>The game's start and the file test scene.</summary>
public class StartTests : GameTest
{
    [Fact]
    public void TheStartUpScreenOpensTheHomeMenuForNoGameInProgress()
    {
        Home();
        var screen = Screen();
        Assert.StartsWith("== HomeScreen", screen);
        foreach (var button in new[] { "StartBtn", "LoadBtn", "GalleryBtn", "SettingsBtn", "ExitBtn" })
            Assert.Contains(button + ": image none, button", screen);
        Assert.DoesNotContain("ContinueBtn", screen);
    }

    [Fact]
    public void TheFileTestSceneLogsEveryLineOfItsAsset()
    {
        Start(Options("FileTest"));
        Do("frames 2");
        var lines = File.ReadAllText(Path.Combine(Build.AssetsDir, "Scripts", "startup.txt")).Split('\n');
        // Substring(6) drops "[Log] "; Split keeps a trailing empty entry when the file ends in a
        // newline, which must be logged too.
        Assert.Equal(lines, Log.FindAll(l => l.StartsWith("[Log] ")).ConvertAll(l => l.Substring(6)));
    }
}
