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

        /// <summary>The assets whose path ends in the name, then the components of the scene objects so named.</summary>
        static IEnumerable<object> Targets(string name) =>
            AssetDatabase.FindAssets("t:Object").Select(AssetDatabase.GUIDToAssetPath)
                .Where(p => p == name || p.EndsWith("/" + name)).Select(p => (object)AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(p))
                .Concat(AllObjects().Where(g => Named(g, name)).OrderBy(g => g.activeInHierarchy ? 0 : 1)
                    .SelectMany(g => g.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == g)));

        static object Target(string name, string typeName) =>
            Targets(name).FirstOrDefault(t => t.GetType().Name == typeName) ?? throw new ArgumentException($"No {typeName} on '{name}'.");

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

        /// <summary>An array parameter other than bytes takes a comma-separated list.</summary>
        static object ArgumentFor(string word, Type type)
        {
            if (!type.IsArray || word.StartsWith("@")) return Convert(word, type);
            var items = Unquote(word).Split(',');
            var array = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], type.GetElementType()), i);
            return array;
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
            foreach (var target in Targets(objectName))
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

        /// <summary>Where an object was moved or scaled to, if it was.</summary>
        static string Placement(Transform t)
        {
            var parts = new List<string>();
            if (t.localPosition != Vector3.zero) parts.Add($"at ({t.localPosition.x:0.#},{t.localPosition.y:0.#})");
            if (t.localScale != Vector3.one) parts.Add($"scale ({t.localScale.x:0.##},{t.localScale.y:0.##})");
            return parts.Count == 0 ? null : string.Join(" ", parts);
        }

        static string Hex(Color c)
        {
            Color32 c32 = c;
            return $"#{c32.r:X2}{c32.g:X2}{c32.b:X2}" + (c32.a < 255 ? $"{c32.a:X2}" : "");
        }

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
            Transform t => Placement(t),
            _ => null,
        };
    }
}
