/*
 * Starts the game through the player and checks the start-up download screen, the home menu's
 * buttons, the version message fetched over HTTP, the gallery and the save list. Tests prepare
 * files in the data folder first, such as MessagePack saves or settings, or start a local HTTP
 * listener, so that each start takes a chosen path. Home waits for the home screen to be ready
 * before clicks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MessagePack;
using Player;
using UnityEngine;
using Xunit;

/// <summary>The start-up screen, the home menu, the version message, the gallery and the save list.</summary>
public class HomeTests : GameTest
{
    /// <summary>
    /// Writes a MessagePack state at the "startup" script and the given line, as a saved game would
    /// be.
    /// </summary>
    void SaveState(string file, int line) =>
        File.WriteAllBytes(Path.Combine(Data, file), MessagePackSerializer.Serialize(new GameState { CurrentScript = "startup", CurrentLine = line }));

    [Fact]
    public void StartUpDownloadsTheEssentialsWithProgressAndTakesACatalogChange()
    {
        var remote = Directory.CreateTempSubdirectory("vn-remote").FullName;
        Directory.CreateDirectory(Path.Combine(remote, "essentials"));
        File.WriteAllBytes(Path.Combine(remote, "essentials", "a.bundle"), new byte[300_000]);
        File.WriteAllText(Path.Combine(remote, "catalog.json"), "1");
        var options = Options();
        options.RemoteDir = remote;
        try
        {
            Start(options);
            var percents = new List<string>();
            Until(() =>
            {
                var screen = Screen();
                if (screen.Contains("Phase: text \"Downloading\""))
                {
                    // 300,000 bytes over 1,048,576 bytes per MB is 0.286, the total shown while
                    // downloading. Each percent seen is collected until the home screen shows.
                    Assert.Contains(" / 0.286 MB\"", screen);
                    percents.Add(screen.Split("Percent: text \"")[1].Split('"')[0]);
                }
                return screen.StartsWith("== HomeScreen");
            });
            // At least three distinct percents show that progress was reported in steps.
            Assert.True(percents.Distinct().Count() > 2, string.Join(" ", percents));
            Assert.Equal("1.00%", percents[0]);
            // The bundle and catalog are copied into the cache folder at full size.
            Assert.Equal(300_000, new FileInfo(Path.Combine(Data, "AddressablesCache", "essentials", "a.bundle")).Length);
            Assert.Equal("1", File.ReadAllText(Path.Combine(Data, "AddressablesCache", "catalog.json")));

            // The next start takes the changed catalog into the cache.
            File.WriteAllText(Path.Combine(remote, "catalog.json"), "2");
            Home(options);
            Assert.Equal("2", File.ReadAllText(Path.Combine(Data, "AddressablesCache", "catalog.json")));
        }
        finally { Directory.Delete(remote, true); }
    }

    [Fact]
    public void AnUnreadableSaveStopsTheStartUpWithAnError()
    {
        File.WriteAllText(Path.Combine(Data, "save.dat"), "broken");
        Start(Options());
        Until("LargeTitle: text \"Loading failed.\"");
        // A second later the error phase still shows and the scene is still Loading. The "scene"
        // command then opens the home screen by hand.
        Do("wait 1");
        Assert.Contains("Phase: text \"Error loading game data.\"", Screen());
        Assert.StartsWith("== Loading", Screen());
        Do("scene HomeScreen");
        Until("Background: raw image HomeScreen_Ready");
        Assert.Contains("StartBtn", Screen());
    }

    [Fact]
    public void WithNoGameInProgressStartOpensTheStoryAndExitQuits()
    {
        Home();
        Do("click StartBtn");
        Until("DialogueText: text \"The rain had not stopped for three days.\"");
        Assert.Equal("startup", GameManager.instance.State.CurrentScript);

        Home();
        Do("click ExitBtn");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void WithAGameInProgressContinueResumesAndNewGameStartsOver()
    {
        SaveState("save.dat", 5);
        Home();
        Assert.DoesNotContain("StartBtn", Screen());
        Do("click ContinueBtn");
        Until("DialogueText: text \"You finally came.\"");

        Home();
        Do("click NewGameBtn");
        Until("DialogueText: text \"The rain had not stopped for three days.\"");
    }

    /// <summary>Serves one text at the path the home screen asks for, on this machine.</summary>
    static HttpListener Serve(string text, out string baseUrl)
    {
        // Binding port 0 lets the system choose a free port, which the HttpListener then takes
        // once the probe is stopped.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        baseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/messages/";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(baseUrl);
        listener.Start();
        // Only one request is answered, since BeginGetContext is called once.
        listener.BeginGetContext(Answer, (listener, text));
        return listener;
    }

    static void Answer(IAsyncResult result)
    {
        var (listener, text) = ((HttpListener, string))result.AsyncState;
        try
        {
            var context = listener.EndGetContext(result);
            // Only a path ending in the version with dots turned to underscores, such as
            // "/1_2_0.txt" for "1.2.0", gets 200 and the text; any other path gets 404 with no
            // body.
            var found = context.Request.Url.AbsolutePath.EndsWith("/" + Boot.Version.Replace('.', '_') + ".txt");
            context.Response.StatusCode = found ? 200 : 404;
            context.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes(found ? text : ""));
            context.Response.Close();
        }
        catch (ObjectDisposedException) { }
    }

    [Fact]
    public void TheVersionMessageShowsUntilOkAndNoneOrAFailedFetchShowsNothing()
    {
        // A null text starts no server, so the default message URL on port 1 is refused.
        foreach (var (text, shown) in new[] { ("The rain chapter is out.\n", true), ("none", false), (null, false) })
        {
            var options = Options();
            using var server = text == null ? null : Serve(text, out options.MessageUrl);
            // The log is cleared for each case, so the closing assertion on "Connection refused"
            // can only match the last, serverless case.
            lock (Log) Log.Clear();
            Home(options);
            Until(() => Logged().Contains("etch"));
            Do("wait 0.6");
            Assert.Equal(shown, Screen().Contains("MessageBoxRoot: alpha 1\n    Message: text \"The rain chapter is out.\""));
            if (shown)
            {
                Do("click OKBtn", "wait 0.6");
                Assert.DoesNotContain("MessageBoxRoot", Screen());
            }
            else Assert.DoesNotContain("MessageBoxRoot", Screen());
        }
        Assert.Contains("[Error] Failed to fetch version: Connection refused", Logged());
    }

    [Fact]
    public void TheGalleryFadesInOneImagePerSpriteAndCloses()
    {
        Home();
        Do("click GalleryBtn", "frames 1");
        // One frame after opening, the gallery is partway through its fade, with one image per
        // sprite.
        Assert.Matches(@"Gallery: alpha 0\.\d+\n    GalleryContent\n      Image_0: image CG_Rain\n      Image_1: image CG_Window\n      Image_2: image CG_Lamp\n", Screen());
        Do("wait 0.6");
        Assert.Contains("Gallery: alpha 1\n", Screen());
        Do("click GalleryCloseBtn", "wait 0.6");
        Assert.DoesNotContain("Gallery:", Screen());
        var gallery = Find<GalleryManager>();
        // Removing the third sprite in edit mode runs OnValidate, after which the gallery shows
        // only two images.
        EditMode(gallery, () => Field<List<Sprite>>(gallery, "Images").RemoveAt(2));
        Do("click GalleryBtn", "wait 0.6");
        Assert.Contains("GalleryContent\n      Image_0: image CG_Rain\n      Image_1: image CG_Window\n    GalleryCloseBtn", Screen());
    }

    [Fact]
    public void TheSaveListShowsTheSettingsSavesAndAClickResumesOne()
    {
        Home();
        Do("click LoadBtn", "frames 1");
        // With no saved settings, the list has no rows.
        Assert.Contains("SaveScreen\n    Content\n  GalleryManager", Screen());

        SaveState("a1.dat", 5);
        var settings = new GameSettings();
        settings.SaveInfos.Add(new SaveInfo { SaveName = "Before the choice", SaveDateTime = new DateTime(2026, 12, 1, 21, 5, 9), GUID = "a1" });
        settings.SaveInfos.Add(new SaveInfo { SaveName = "Later", SaveDateTime = new DateTime(2026, 12, 2, 8, 30, 0), GUID = "b2" });
        File.WriteAllBytes(Path.Combine(Data, "settings.dat"), MessagePackSerializer.Serialize(settings));
        Home();
        Do("click LoadBtn", "frames 2");
        var screen = Screen();
        Assert.Contains("Name: text \"Before the choice\"\n        Date: text \"2026/12/01 21:05:09\"", screen);
        Assert.Contains("Name: text \"Later\"\n        Date: text \"2026/12/02 08:30:00\"", screen);
        Do("click SaveRow(Clone)");
        Until("DialogueText: text \"You finally came.\"");
        Assert.StartsWith("== MainGame", Screen());
    }
}
