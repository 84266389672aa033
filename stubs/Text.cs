// Stands in for TextMeshPro (TMPro) and Unity's Mesh, with a plain glyph layout: one fixed-size quad per
// visible character, all on one line centred on x = 0.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Color32[] colors32 { get; set; }
    }
}

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public char character;
        public bool isVisible;
        public int index, vertexIndex, materialReferenceIndex;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Color32[] colors32;
        public Mesh mesh;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0], colors32 = new Color32[0], mesh = new Mesh() } };
    }

    public class TMP_Text : Graphic
    {
        /// <summary>The side of each glyph's square quad, and the advance of every character.</summary>
        const float Glyph = 10;
        [SerializeField] string m_text = "";
        [SerializeField] int m_maxVisibleCharacters = 99999;
        readonly TMP_TextInfo m_TextInfo = new TMP_TextInfo();

        public string text { get => m_text; set { m_text = value; Undraw(); } }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }
        /// <summary>The same object for the text's life; ForceMeshUpdate refills it.</summary>
        public TMP_TextInfo textInfo => m_TextInfo;
        public Bounds bounds { get; private set; }
        public Mesh mesh => m_TextInfo.meshInfo[0].mesh;

        /// <summary>Stand-in only: the text as far as it is revealed.</summary>
        public string VisibleText => m_text?.Substring(0, Math.Clamp(m_maxVisibleCharacters, 0, m_text.Length));

        void Undraw()
        {
            var cr = GetComponent<CanvasRenderer>();
            if (cr != null) cr.mesh = null;
        }

        /// <summary>Rebuilds the plain layout from the current text; geometry a script pushed is dropped.</summary>
        public void ForceMeshUpdate()
        {
            string s = m_text ?? "";
            var chars = new TMP_CharacterInfo[s.Length];
            var verts = new List<Vector3>();
            for (int i = 0; i < s.Length; i++)
            {
                bool visible = !char.IsWhiteSpace(s[i]) && i < m_maxVisibleCharacters;
                chars[i] = new TMP_CharacterInfo { character = s[i], isVisible = visible, index = i, vertexIndex = verts.Count };
                if (!visible) continue;
                float l = (i - s.Length / 2f) * Glyph, h = Glyph / 2;
                verts.AddRange(new[] { new Vector3(l, -h), new Vector3(l, h), new Vector3(l + Glyph, h), new Vector3(l + Glyph, -h) });
            }
            var colors = Enumerable.Repeat((Color32)color, verts.Count).ToArray();
            m_TextInfo.characterCount = s.Length;
            m_TextInfo.characterInfo = chars;
            ref var mi = ref m_TextInfo.meshInfo[0];
            mi.vertices = verts.ToArray();
            mi.colors32 = colors;
            mi.mesh.vertices = verts.ToArray();
            mi.mesh.colors32 = (Color32[])colors.Clone();
            bounds = verts.Count == 0 ? default : new Bounds(
                new Vector3((verts.Min(v => v.x) + verts.Max(v => v.x)) / 2, 0), new Vector3(verts.Max(v => v.x) - verts.Min(v => v.x), Glyph));
            Undraw();
        }

        public void UpdateGeometry(Mesh mesh, int index) => canvasRenderer.SetMesh(mesh);

        /// <summary>Stand-in only: null unless a script pushed geometry since the last rebuild; otherwise each
        /// visible glyph with its offset from the plain layout and its colour, e.g. "H(+0.0,+10.0 #FF0000)".</summary>
        public string DrawnGlyphs()
        {
            var m = GetComponent<CanvasRenderer>()?.mesh;
            if (m == null) return null;
            var parts = new List<string>();
            for (int i = 0; i < m_TextInfo.characterCount; i++)
            {
                var c = m_TextInfo.characterInfo[i];
                if (!c.isVisible) continue;
                int v = c.vertexIndex;
                var d = (m.vertices[v] + m.vertices[v + 1] + m.vertices[v + 2] + m.vertices[v + 3]) / 4f
                    - new Vector3((i + 0.5f - m_TextInfo.characterCount / 2f) * Glyph, 0);
                var col = m.colors32[v];
                parts.Add(FormattableString.Invariant($"{c.character}({d.x:+0.0;-0.0;+0.0},{d.y:+0.0;-0.0;+0.0} #{col.r:X2}{col.g:X2}{col.b:X2})"));
            }
            return string.Join(" ", parts);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
