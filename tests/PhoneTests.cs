/*
 * Drives the main scene's phone with simulated clicks, swipes, keys and waits, then checks the
 * text dump from Screen(). The tests cover opening and closing, a restricted phone, paging and its
 * dots, page and icon counts changed in edit mode, paging while closed or animating, and the
 * status bar. The helper properties cut single fields out of that dump so assertions compare short
 * strings.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The in-game phone in the main scene.</summary>
public class PhoneTests : GameTest
{
    /// <summary>
    /// Dump text of a popup alert up to the opening quote of its message; tests append the expected
    /// message and closing quote, while the bare prefix checks that no alert is shown at all.
    /// </summary>
    const string Alert = "PopupAlert(Clone): image none\n      AlertText: text \"";

    /// <summary>
    /// First line under the Pager node, trimmed: the Pages container and its offset, e.g. "Pages:
    /// at (-400,0)" after one swipe.
    /// </summary>
    string Pages => Screen().Split("        Pager\n")[1].Split("\n")[0].Trim();

    /// <summary>
    /// Non-empty lines between the Dots node and BottomApps, trimmed and joined by spaces, so three
    /// dots read as one line with dot_big on the current page.
    /// </summary>
    string Dots => string.Join(" ", Screen().Split("Dots\n")[1].Split("BottomApps")[0].Split('\n', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries));

    [Fact]
    public void ThePhoneOpensWithItsUnderlayAndAnOutsideClickClosesIt()
    {
        MainGame();
        Do("click Items/AppIcon(Clone)", "frames 1");
        Assert.DoesNotContain(Alert, Screen());
        Do("click PhoneButton", "wait 1.2");
        Assert.Contains("PhoneUnderlay: alpha 1, image none, button\n    PAnimationManager: state OpenAnimation", Screen());
        Do("click Items/AppIcon(Clone)", "frames 1");
        Assert.Contains(Alert + "I don't need to use this right now.\"", Screen());
        Do("click PhoneUnderlay", "wait 1.2");
        Assert.Contains("PAnimationManager: state CloseAnimation", Screen());
        Assert.DoesNotContain("PhoneUnderlay", Screen());
    }

    [Fact]
    public void ARestrictedPhoneShowsItsMessageAndTheCommandsOpenAndClose()
    {
        // RestrictPhone applies before the first Say pauses the script; each tap on TapArea then
        // runs to the next pause, first UnrestrictPhone and OpenPhone up to WaitInput, then
        // ClosePhone up to the last Say.
        MainGame("RestrictPhone(\"Not now, I'm driving.\")", "Say(\"\", \"Driving.\")", "UnrestrictPhone()", "OpenPhone()",
            "WaitInput()", "ClosePhone()", "Say(\"\", \"Closed.\")");
        Do("click PhoneButton", "wait 1.2");
        Assert.Contains(Alert + "Not now, I'm driving.\"", Screen());
        Assert.DoesNotContain("PhoneUnderlay", Screen());
        Do("click TapArea", "wait 1.2");
        Assert.Contains("PhoneUnderlay: alpha 1", Screen());
        Do("click TapArea", "wait 1.2");
        Assert.DoesNotContain("PhoneUnderlay", Screen());
    }

    [Fact]
    public void SwipesKeysAndTheNavBarMoveOnePageAndTheBigDot()
    {
        MainGame();
        // Pages sit 400 units apart: one left swipe moves the container to -400 and makes the
        // middle of three dots big.
        Do("click PhoneButton", "wait 1.2", "swipe left", "wait 0.5");
        Assert.Equal("Pages: at (-400,0)", Pages);
        Assert.Equal("Dot(Clone): image dot_small Dot(Clone): image dot_big Dot(Clone): image dot_small", Dots);
        Do("swipe left", "wait 0.5", "swipe left", "wait 0.5");
        Assert.Equal("Pages: at (-800,0)", Pages);
        // Swipe right returns to -400, the first L goes to -800 like a left swipe, and the second
        // L is held at the last page.
        Do("swipe right", "wait 0.5", "key L", "wait 0.5", "key L", "wait 0.5");
        Assert.Equal("Pages: at (-800,0)", Pages);
        Do("key R", "wait 0.5");
        Assert.Equal("Pages: at (-400,0)", Pages);
        Do("click HomeButton", "wait 0.5");
        Assert.Equal("Pages", Pages);
        Assert.StartsWith("Dot(Clone): image dot_big ", Dots);
        Do("click BackButton", "wait 1.2");
        Assert.Contains("state CloseAnimation", Screen());
    }

    [Fact]
    public void PagesDotsAndIconsFollowAChangedCountInTheEditorAndAtPlayStart()
    {
        MainGame();
        Do("click PhoneButton", "wait 1.2");
        var pager = Find<PPageManager>();
        var pages = Field<PagesObj>(pager, "PagesContainer").PagesItems;
        EditMode(pager, () =>
        {
            pages.RemoveAt(2);
            Field<PageItemsObj>(pager, "AppPageStaticBottomAppsObj").Apps.RemoveAt(1);
        });
        var screen = Screen().Split("        Pager\n")[1].Split("NavBar")[0];
        Assert.Equal(2, Regex.Matches(screen, "Page\\(Clone\\)").Count);
        Assert.Equal("Dot(Clone): image dot_big Dot(Clone): image dot_small", Dots);
        Assert.EndsWith("BottomApps\n            AppIcon(Clone): image icon_Phone, button\n        ", screen);

        // A pager whose saved dots no longer match its pages rebuilds them when it wakes.
        pages.RemoveAt(1);
        var copy = Object.Instantiate(pager.gameObject, pager.transform.parent);
        Do("frames 1");
        // The copy is cloned with the two dots built for two pages while one page remains, so a
        // single big dot after one frame shows the rebuild.
        Assert.Equal("dot_big", Assert.Single(copy.GetComponentsInChildren<PPageDotPrefabMgr>()).GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void NoPagingWhileClosedOrAnimating()
    {
        MainGame();
        Do("swipe left", "wait 0.5");
        Assert.Equal("Pages", Pages);
        // Only two frames after the click the phone is still opening, so this swipe must leave the
        // pages unmoved too.
        Do("click PhoneButton", "frames 2", "swipe left", "wait 0.5");
        Assert.Equal("Pages", Pages);
    }

    [Fact]
    public void TheStatusBarShowsBatteryBandsSignalClockAndDate()
    {
        MainGame();
        // Each pair straddles a band edge: 0.27 and 0.26 give different fills, as do 0.17 and
        // 0.16.
        foreach (var (level, colour) in new[] { ("0.27", "#71A155"), ("0.26", "#E0993D"), ("0.17", "#E0993D"), ("0.16", "#BF3F3E") })
        {
            Do($"set Battery InGamePhoneBatteryMgr.BatteryLevel {level}");
            Assert.Contains($"BatterySlider: slider {level}\n              BatteryFill: image none {colour}", Screen());
        }
        // Strength 0 swaps the signal root for a NoSignal image; 1 to 4 pick signal_1 to signal_4.
        Do("set Signal PSignalManager.m_signalStrength 0");
        Assert.Contains("Signal\n            NoSignal: image none\n          Date", Screen());
        for (int bars = 1; bars <= 4; bars++)
        {
            Do($"set Signal PSignalManager.SignalStrength {bars}");
            Assert.Contains($"SignalRoot\n              SignalImage: image signal_{bars}\n          Date", Screen());
        }
        // 90000 s is 25 h and shows as 01:00, so the clock wraps each day; 3725 s is 1 h 2 min 5 s
        // and shows as 01:02 on both clocks.
        Do("set Clock PClockManager.CurrentTimeInSeconds 90000");
        Assert.Contains("TopClockText: text \"01:00\"", Screen());
        Do("call Clock PClockManager.set_CurrentTimeInSeconds 3725", "set Date PDateManager.TimeInHours 480000");
        Assert.Contains("TopClockText: text \"01:02\"", Screen());
        Assert.Contains("LockScreenClockText: text \"01:02\"", Screen());
        Assert.Contains("DateText: text \"Fri 04 Oct\"", Screen());
        Do("set Date PDateManager.TimeInHours 70000005");
        Assert.Contains("DateText: text \"Mon 25 Jul\"", Screen());
    }
}
