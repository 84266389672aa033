// The commands a player types: wait, frames, click, key, swipe, set, call, menu, scene and screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEditor;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Runs one command line and returns what it prints.</summary>
        public static string Execute(string line)
        {
            var words = Tokens(line);
            if (words.Count == 0) return "";
            try
            {
                switch (words[0])
                {
                    case "wait": Runner.Seconds(float.Parse(words[1], CultureInfo.InvariantCulture)); return "";
                    case "frames": Runner.Frames(int.Parse(words[1])); return "";
                    case "click": return Click(words[1]);
                    case "key":
                        Input.KeysDown.Add(Enum.Parse<KeyCode>(words[1], true));
                        Runner.Frame();
                        return "";
                    case "swipe": return Swipe(words[1]);
                    case "set": return SetMember(words[1], words[2], words[3]);
                    case "call": return Call(words[1], words[2], words.Skip(3).ToList());
                    case "menu": return Menu(words[1], words[2]);
                    case "scene": Addressables.LoadSceneAsync(words[1]); return "";
                    case "screen": return Screen();
                    default: return $"Unknown command '{words[0]}'.\n";
                }
            }
            catch (Exception e)
            {
                return $"Command failed: {(e is TargetInvocationException t ? t.InnerException : e).Message}\n";
            }
        }

        static List<string> Tokens(string line) =>
            Regex.Matches(line, "\"((?:\\\\.|[^\"\\\\])*)\"|(\\S+)").Select(m => m.Groups[1].Success
                ? "\"" + Regex.Unescape(m.Groups[1].Value) : m.Groups[2].Value).ToList();

        static string Unquote(string word) => word.StartsWith("\"") ? word.Substring(1) : word;

        static IEnumerable<GameObject> AllObjects() =>
            Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject);

        static string PathOf(GameObject go) =>
            go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        static bool Named(GameObject go, string name) => go.name == name || PathOf(go).EndsWith("/" + name);

        static string Click(string name)
        {
            var button = AllObjects().Where(g => g.activeInHierarchy && Named(g, name))
                .Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.interactable);
            if (button == null) return $"No active button '{name}'.\n";
            button.onClick.Invoke();
            return "";
        }

        static string Swipe(string direction)
        {
            float y = UnityEngine.Screen.height / 2f, left = UnityEngine.Screen.width * 0.25f, right = UnityEngine.Screen.width * 0.75f;
            bool toLeft = direction == "left";
            Input.MouseDown[0] = true;
            Input.mousePosition = new Vector3(toLeft ? right : left, y);
            Runner.Frame();
            Input.MouseUp[0] = true;
            Input.mousePosition = new Vector3(toLeft ? left : right, y);
            Runner.Frame();
            return "";
        }

        /// <summary>The components of a scene object, or the asset itself, whose type is named.</summary>
        static object Target(string objectName, string typeName)
        {
            var asset = AssetDatabase.FindAssets("t:Object").Select(AssetDatabase.GUIDToAssetPath)
                .Where(p => p == objectName || p.EndsWith("/" + objectName)).Select(p => AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(p))
                .FirstOrDefault(a => a != null && a.GetType().Name == typeName);
            if (asset != null) return asset;
            return AllObjects().Where(g => Named(g, objectName)).OrderBy(g => g.activeInHierarchy ? 0 : 1)
                .SelectMany(g => g.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == g))
                .FirstOrDefault(c => c.GetType().Name == typeName)
                ?? throw new ArgumentException($"No {typeName} on '{objectName}'.");
        }

        static Type TypeNamed(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? throw new ArgumentException($"No type '{name}'.");

        static object Convert(string word, Type type)
        {
            if (word.StartsWith("@")) return File.ReadAllBytes(word.Substring(1));
            word = Unquote(word);
            if (type == typeof(string)) return word;
            if (type.IsEnum) return Enum.Parse(type, word, true);
            if (type.IsPrimitive) return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
            var n = word.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        static string SetMember(string objectName, string member, string value)
        {
            var parts = member.Split('.');
            var target = Target(objectName, parts[0]);
            var property = target.GetType().GetProperty(parts[1], Members);
            if (property != null && property.CanWrite)
                property.SetValue(target, Convert(value, property.PropertyType));
            else
            {
                FieldInfo field = null;
                for (var t = target.GetType(); field == null && t != null; t = t.BaseType)
                    field = t.GetField(parts[1], Members | BindingFlags.DeclaredOnly);
                if (field == null) return $"No member '{member}'.\n";
                field.SetValue(target, Convert(value, field.FieldType));
                target.GetType().GetMethod("OnValidate", Members, Type.EmptyTypes)?.Invoke(target, null);
            }
            return "";
        }

        static string Call(string objectName, string member, List<string> args)
        {
            var parts = member.Split('.');
            var methods = TypeNamed(parts[0]).GetMethods(Members).Where(m => m.Name == parts[1]
                && args.Count <= m.GetParameters().Length && args.Count >= m.GetParameters().Count(p => !p.IsOptional)).ToList();
            if (methods.Count == 0) return $"No method '{member}' taking {args.Count} arguments.\n";
            var method = methods[0];
            var ps = method.GetParameters();
            var values = ps.Select((p, i) => i < args.Count ? ArgumentFor(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            var result = method.Invoke(method.IsStatic ? null : Target(objectName, parts[0]), values);
            return method.ReturnType == typeof(void) ? "" : "=> " + Show(result) + "\n";
        }

        static object ArgumentFor(string word, Type type)
        {
            if (type.IsArray && !word.StartsWith("@"))
                return Unquote(word).Split(',').Select(w => Convert(w, type.GetElementType())).ToArray() is var items
                    ? ToArray(items, type.GetElementType()) : null;
            return Convert(word, type);
        }

        static Array ToArray(object[] items, Type element)
        {
            var a = Array.CreateInstance(element, items.Length);
            items.CopyTo(a, 0);
            return a;
        }

        static string Show(object value) => value switch
        {
            null => "null",
            Sprite s => $"Sprite {s.name} {s.rect.width}x{s.rect.height}",
            string s => $"\"{s}\"",
            PartialSpriteState s => $"{s.StateName} [{string.Join(", ", s.ActiveSpriteKeys)}]",
            SpritePartBase p => $"{p.partInfo.Key} z{p.partInfo.ZIndex} sprite {p.GetSprite()?.name ?? "none"}",
            IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]",
            _ => value.ToString(),
        };

        static string Menu(string objectName, string text)
        {
            text = Unquote(text);
            var asset = AssetDatabase.FindAssets("t:Object").Select(AssetDatabase.GUIDToAssetPath)
                .Where(p => p == objectName || p.EndsWith("/" + objectName)).Select(p => (object)AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(p));
            var targets = asset.Concat(AllObjects().Where(g => Named(g, objectName))
                .SelectMany(g => g.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == g)));
            foreach (var target in targets)
            {
                var method = target.GetType().GetMethods(Members).FirstOrDefault(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == text);
                if (method != null) { method.Invoke(target, null); return ""; }
            }
            return $"No context menu '{text}' on '{objectName}'.\n";
        }

        public static string Screen()
        {
            var sb = new StringBuilder($"== {Engine.ActiveScene} (t={Time.time:0.00}s)\n");
            foreach (var root in Engine.Roots) Print(root, 0, sb);
            return sb.ToString();
        }

        static void Print(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            var parts = go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go).Select(Describe).Where(d => d != null).ToList();
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            if (parts.Count > 0) sb.Append(": ").Append(string.Join(", ", parts));
            sb.Append('\n');
            foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, sb);
        }

        static string Hex(Color c) => $"#{(Color32)c:X}" is var _ ? $"#{((Color32)c).r:X2}{((Color32)c).g:X2}{((Color32)c).b:X2}{(c.a < 1 ? ((Color32)c).a.ToString("X2") : "")}" : "";

        static string Describe(Component c) => c switch
        {
            TMP_Text t => $"text \"{t.VisibleText?.Replace("\n", "\\n")}\"" + (t.color != Color.white ? " " + Hex(t.color) : "") + (t.DrawnGlyphs() is string g ? " glyphs " + g : ""),
            Image i => $"image {(i.sprite == null ? "none" : i.sprite.name)}" + (i.color != Color.white ? " " + Hex(i.color) : ""),
            RawImage r when r.texture is RenderTexture rt =>
                $"render {rt.width}x{rt.height} [" + string.Join(", ", rt.Draws.Select(d => $"{d.texture.name} at ({d.dest.x + 0f:0.#},{d.dest.y + 0f:0.#}) {d.dest.width:0.#}x{d.dest.height:0.#}")) + "]",
            RawImage r => $"raw image {(r.texture == null ? "none" : r.texture.name)}",
            Slider s => $"slider {s.value:0.##}",
            CanvasGroup g => $"alpha {g.alpha:0.##}",
            Button b => b.interactable ? "button" : "button (off)",
            AudioSource a => a.isPlaying ? $"playing {a.clip.name}" : "audio stopped",
            Animator a => $"state {a.CurrentStateName}",
            Volume v => $"volume {(v.enabled ? "on" : "off")}" + (v.profile != null && v.profile.TryGet<ChromaticAberration>(out var ca)
                ? $" chromatic aberration {(ca.active ? "on" : "off")} {ca.intensity.value:0.##}" : ""),
            PartialSpriteManager p => $"size {p.GetComponent<RectTransform>().sizeDelta.x:0.#}x{p.GetComponent<RectTransform>().sizeDelta.y:0.#}",
            Transform t => (t.localPosition == Vector3.zero ? "" : $"at ({t.localPosition.x:0.#},{t.localPosition.y:0.#})")
                + (t.localScale == Vector3.one ? "" : $" scale ({t.localScale.x:0.##},{t.localScale.y:0.##})") is var s && s != "" ? s.Trim() : null,
            _ => null,
        };
    }
}
