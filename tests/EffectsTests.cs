/*
 * Drives the game through the player's text commands and checks its log and screen dump for
 * sprite-part assets, decoding image bytes into sprites, animated text, the post-processing volume
 * and message boxes. Most tests first open the main scene or the home screen with the GameTest
 * helpers. They then run "menu", "call", "click", "frames" and "wait" commands through Do and
 * match exact lines of Screen() or Logged(). A few call game code directly, such as
 * Engine.LoadAsset with a setup callback or ByteArrayToSprite, and check the returned values as
 * well as the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Partial sprites, bytes to sprite, text effects, post-processing and message boxes.</summary>
public class EffectsTests : GameTest
{
    /// <summary>
    /// The "menu" and "call" commands take these asset paths as their target. Room takes the
    /// PartialSpriteScrObj commands and RoomParts the InUnitySpritePartsSource ones.
    /// </summary>
    const string Room = "Assets/Art/Room/Room.asset", RoomParts = "Assets/Art/Room/RoomParts.asset";

    /// <summary>
    /// The three menus run in order: gathering finds 4 sprites, enumeration makes 4 parts from the
    /// metadata, and the rebuild counts 2 states. GetAllParts lists the parts from the highest z
    /// down, lamp at 3 to sky at 0.
    /// </summary>
    [Fact]
    public void TheContextMenusRebuildTheAssetsWithPartsOrderedByZIndex()
    {
        MainGame();
        Do($"menu {RoomParts} \"Auto-Populate Sprites from Folder\"", $"menu {RoomParts} \"Re-Enumerate Parts\"", $"menu {Room} \"Force Rebuild Dictionary\"");
        Assert.Contains("[Log] [InUnitySpritePartsSource] Found 4 sprites in Assets/Art/Room", Logged());
        Assert.Contains("[Log] [InUnitySpritePartsSource] Enumerated 4 parts from metadata.", Logged());
        Assert.Contains("[Log] Rebuilt dictionary from AllStates. Number of states: 2", Logged());
        Assert.Equal("=> [Room/lamp.png z3 sprite lamp, Room/window.png z2 sprite window, Room/wall.png z1 sprite wall, Room/sky.png z0 sprite sky]\n",
            Do($"call {RoomParts} InUnitySpritePartsSource.GetAllParts"));
    }

    [Fact]
    public void ADuplicatePartKeyFailsTheEnumeration()
    {
        // The setup callback gives empty sprite and part lists and metadata naming a.png twice.
        // The load does not throw into the test; the failure shows only in the log, as the message
        // Dictionary.Add gives for a repeated key.
        Engine.LoadAsset<InUnitySpritePartsSource>("Twice", s =>
        {
            Player.Build.Set(s, "Sprites", new List<Sprite>());
            Player.Build.Set(s, "Parts", new List<InUnitySpritePart>());
            Player.Build.Set(s, "Metadata", new TextAsset("{\"CanvasWidth\":10,\"CanvasHeight\":10,\"Parts\":[{\"Key\":\"a.png\"},{\"Key\":\"a.png\"}]}"));
        });
        Assert.Contains("[Exception] ArgumentException: An item with the same key has already been added. Key: a.png", Logged());
    }

    [Fact]
    public void StatesSharingANameOrWithoutOneLeaveTheFirstOfEachName()
    {
        // Only the first "day", with a.png, is kept, and the nameless state adds no key.
        var states = Engine.LoadAsset<PartialSpriteScrObj>("Shared", s => Player.Build.Set(s, "AllStates", new List<PartialSpriteState>
        {
            new() { StateName = "day", ActiveSpriteKeys = new[] { "a.png" } },
            new() { StateName = "day", ActiveSpriteKeys = new[] { "b.png" } },
            new() { ActiveSpriteKeys = new string[0] },
        }));
        Assert.Equal(new[] { "day" }, states.GetAllkeys());
        Assert.Equal(new[] { "a.png" }, states.GetState("day").ActiveSpriteKeys);
    }

    [Fact]
    public void StatesAreAddedUpdatedQueriedAndRendered()
    {
        MainGame();
        // TryAddState refuses a name already present, so the second call returns False.
        // AddOrUpdateState then replaces the keys of "dusk" with wall and lamp, and GetAllkeys
        // lists "dusk" after the two existing states.
        Assert.Equal("=> True\n=> False\n=> True\n", Do($"call {Room} PartialSpriteScrObj.TryAddState \"dusk\" \"Room/sky.png\"",
            $"call {Room} PartialSpriteScrObj.TryAddState \"dusk\" \"Room/wall.png\"",
            $"call {Room} PartialSpriteScrObj.AddOrUpdateState \"dusk\" \"Room/wall.png,Room/lamp.png\""));
        Assert.Equal("=> dusk [Room/wall.png, Room/lamp.png]\n=> [\"day\", \"night\", \"dusk\"]\n",
            Do($"call {Room} PartialSpriteScrObj.GetState \"dusk\"", $"call {Room} PartialSpriteScrObj.GetAllkeys"));
        // Only the listed parts are drawn on the 1920x1080 canvas; sky and window are left out.
        Do("call Background_Room PartialSpriteManager.RenderPreview \"Room/wall.png,Room/lamp.png\"");
        Assert.Contains("Background_Room: render 1920x1080 [wall at (0,300) 1920x780, lamp at (1500,300) 200x500]", Screen());
    }

    [Fact]
    public void AnUnknownStateIsNotFound()
    {
        MainGame();
        Assert.Equal("=> False\n", Do($"call {Room} PartialSpriteScrObj.HasState \"dawn\""));
        Assert.Contains("'dawn' was not present", Do($"call {Room} PartialSpriteScrObj.GetPartsForState \"dawn\""));
        Assert.Contains("'dawn' was not present", Do($"call {Room} PartialSpriteScrObj.GetState \"dawn\""));
    }

    [Fact]
    public void RenderPreviewScalesTheCanvasToFitThePixelSize()
    {
        MainGame();
        Do("call Characters CharacterSystem.FadeInCharacterWithStateAt \"Hana\" \"sad\" 0 0 0", "frames 1");
        Assert.Contains("render 400x800 [body at (50,150) 300x650, face_sad at (125,50) 150x150]", Screen());
        // While the CanvasScaler is present, halving the screen halves every rendered number:
        // 400x800 becomes 200x400, and (50,150) 300x650 becomes (25,75) 150x325. Once the scaler
        // is destroyed, the full-size numbers come back.
        UnityEngine.Screen.width = 960;
        UnityEngine.Screen.height = 540;
        // Screen size is static and shared with later tests, so the finally block restores
        // 1920x1080 even when an assertion fails.
        try
        {
            Do("call Hana PartialSpriteManager.RenderPreview \"Hana/body.png\"");
            Assert.Contains("render 200x400 [body at (25,75) 150x325]", Screen());
            // Without a CanvasScaler the canvas units are screen pixels.
            UnityEngine.Object.DestroyImmediate(Find<UnityEngine.UI.CanvasScaler>());
            Do("call Hana PartialSpriteManager.RenderPreview \"Hana/body.png\"");
            Assert.Contains("render 400x800 [body at (50,150) 300x650]", Screen());
        }
        finally { UnityEngine.Screen.width = 1920; UnityEngine.Screen.height = 1080; }
    }

    [Fact]
    public void ImageBytesGiveASpriteOfTheirSizeAndOtherBytesNone()
    {
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==");
        var jpeg = Convert.FromBase64String("/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAYEBQYFBAYGBQYHBwYIChAKCgkJChQODwwQFxQYGBcUFhYaHSUfGhsjHBYWICwgIyYnKSopGR8tMC0oMCUoKSj/2wBDAQcHBwoIChMKChMoGhYaKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCj/wAARCAAKABQDASIAAhEBAxEB/8QAFQABAQAAAAAAAAAAAAAAAAAAAAb/xAAUEAEAAAAAAAAAAAAAAAAAAAAA/8QAFQEBAQAAAAAAAAAAAAAAAAAAAAf/xAAUEQEAAAAAAAAAAAAAAAAAAAAA/9oADAMBAAIRAxEAPwC8AQ9QgAH/2Q==");
        Assert.Equal((3f, 2f), (ByteArrayToSprite.ConvertToSprite(png).rect.width, ByteArrayToSprite.ConvertToSprite(png).rect.height));
        Assert.Equal(20, ByteArrayToSprite.ConvertToSprite(jpeg).texture.width);
        // Empty bytes and non-image bytes both give null, and each logs its own error, in that
        // order.
        Assert.Null(ByteArrayToSprite.ConvertToSprite(new byte[0]));
        Assert.Null(ByteArrayToSprite.ConvertToSprite(System.Text.Encoding.UTF8.GetBytes("not an image")));
        Assert.Contains("[Error] Image data is null or empty.\n[Error] Failed to load image from byte array.", Logged());
    }

    /// <summary>
    /// Takes the second number of each "(x,y " pair, where both numbers carry a sign and one
    /// decimal; "(+1.0,-2.5 " gives -2.5.
    /// </summary>
    static float[] Heights(string glyphs) =>
        Regex.Matches(glyphs, @"\(([-+]\d+\.\d),([-+]\d+\.\d) ").Select(m => float.Parse(m.Groups[2].Value)).ToArray();

    [Fact]
    public void TheLogoBendsWithItsMiddleGlyphHighest()
    {
        Home();
        // The title has 12 letters without its spaces. Index 6 is highest, both ends are lowest,
        // and the first seven heights never fall.
        var heights = Heights(Screen().Split("LogoText: text \"After the Rain\" glyphs ")[1].Split('\n')[0]);
        Assert.Equal(12, heights.Length);
        Assert.Equal(heights.Max(), heights[6]);
        Assert.Equal(heights.Min(), heights[0]);
        Assert.Equal(heights.Min(), heights[11]);
        Assert.Equal(heights.Take(7).OrderBy(h => h), heights.Take(7));
    }

    [Fact]
    public void TheLoadingTextGlitchesItsGlyphsAndLetters()
    {
        Start(Options("MainGame"));
        Until("LoadingDialogue: text");
        // The first snapshot is taken as soon as the dialogue text appears, before the interval is
        // shortened.
        var first = Screen().Split("LoadingDialogue: ")[1].Split('\n')[0];
        // A short interval lets the letters change while the overlay is still up.
        Do("set LoadingDialogue TextGlitchScript.glitchInterval 0.001", "frames 15");
        var second = Screen().Split("LoadingDialogue: ")[1].Split('\n')[0];
        // After 15 frames the line must differ, must not read as the plain sentence, use only the
        // four listed colours, and have at least one glyph moved off height 0.
        Assert.NotEqual(first, second);
        Assert.DoesNotContain("text \"Nobody wants something defective.\"", second);
        Assert.All(Regex.Matches(second, @"#([0-9A-F]{6})\)"), m => Assert.Contains(m.Groups[1].Value, "FF0000 000000 FFFFFF 808080"));
        Assert.Contains(Heights(second), h => h != 0);
    }

    [Fact]
    public void ThePostProcessingVolumeIsOnWithFullChromaticAberration()
    {
        MainGame();
        Assert.Contains("PostProcessing: volume on chromatic aberration on 1", Screen());
    }

    [Fact]
    public void MessageBoxesShowTheirLabelsAndReportTheirResultAfterTheFade()
    {
        // The unreadable save stops the start-up in the loading scene, whose MessageBox object the
        // first half drives.
        File.WriteAllText(Path.Combine(Data, "save.dat"), "broken");
        Start(Options());
        Until("Loading failed.");
        Do("call MessageBox MessageBox.DisplayMessage \"Update?\" \"Yes\" \"Later\"");
        Assert.Contains("MessageBoxRoot\n      Message: text \"Update?\"\n      OKBtn: image none, button\n        Label: text \"Yes\"\n      CancelBtn: image none, button\n        Label: text \"Later\"", Screen());
        Do("call MessageBox MessageBox.Hide");
        Assert.DoesNotContain("MessageBoxRoot", Screen());

        // With the save gone, the home screen loads. Find also searches inactive objects, so the
        // box is switched on before use.
        File.Delete(Path.Combine(Data, "save.dat"));
        Home();
        var box = Find<MessageBoxSpriteController>();
        box.gameObject.SetActive(true);
        var results = new List<MessageBoxResult>();
        box.OnResultCallback = results.Add;
        Do("call MessageBoxRoot MessageBoxSpriteController.SetMessage \"Quit?\" false");
        Assert.DoesNotContain("CancelBtn", Screen());
        // Two frames after the Cancel click nothing is recorded; only after the 0.6-second wait
        // does Cancel arrive. After the OK click, the box stays in the tree at alpha 0 with its
        // message.
        Do("call MessageBoxRoot MessageBoxSpriteController.SetMessage \"Quit?\" true", "click CancelBtn", "frames 2");
        Assert.Empty(results);
        Do("wait 0.6", "click OKBtn", "wait 0.6");
        Assert.Equal(new[] { MessageBoxResult.Cancel, MessageBoxResult.OK }, results);
        Assert.Contains("MessageBoxRoot: alpha 0\n    Message: text \"Quit?\"", Screen());
    }
}
