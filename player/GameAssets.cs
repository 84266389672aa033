// The game's assets as the editor's asset database holds them: the partial-sprite assets made from
// the metadata in assets/Sprites, with blank placeholder sprites of the sizes the metadata gives.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    static class GameAssets
    {
        public static PartialSpriteScrObj Room, Hana;

        public static void Load()
        {
            Room = PartialSprite("Room",
                ("day", new[] { "Room/sky.png", "Room/wall.png", "Room/window.png" }),
                ("night", new[] { "Room/wall.png", "Room/window.png", "Room/lamp.png" }));
            Hana = PartialSprite("Hana",
                ("smile", new[] { "Hana/body.png", "Hana/face_smile.png" }),
                ("sad", new[] { "Hana/body.png", "Hana/face_sad.png" }));
        }

        static PartialSpriteScrObj PartialSprite(string name, params (string name, string[] keys)[] states)
        {
            var folder = "Assets/Art/" + name;
            var metadata = Build.TextFile($"Sprites/{name}.json");
            var parts = JsonUtility.FromJson<SpritePartInfoList>(metadata.text).Parts;
            var sprites = parts.Select(p => Build.Asset($"{folder}/{Path.GetFileName(p.Key)}",
                Build.Blank(Path.GetFileNameWithoutExtension(p.Key), p.Width, p.Height))).ToList();
            var source = Build.Asset($"{folder}/{name}Parts.asset", Engine.LoadAsset<InUnitySpritePartsSource>(name + "Parts", s =>
            {
                Build.Set(s, "Sprites", sprites);
                Build.Set(s, "Metadata", metadata);
                Build.Set(s, "Parts", new List<InUnitySpritePart>());
            }));
            return Build.Asset($"{folder}/{name}.asset", Engine.LoadAsset<PartialSpriteScrObj>(name, p =>
            {
                Build.Set(p, "SpritePartsSource", source);
                Build.Set(p, "AllStates", states.Select(s => new PartialSpriteState { StateName = s.name, ActiveSpriteKeys = s.keys }).ToList());
            }));
        }
    }
}
