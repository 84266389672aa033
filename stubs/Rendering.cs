// Stands in for Unity's textures, sprites and immediate-mode drawing (Texture, Texture2D, Sprite,
// RenderTexture, GL, Graphics) with a plain renderer that records what is drawn where.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Decodes PNG or JPEG bytes and takes the image's size; false when they can't be decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = image.Width;
            height = image.Height;
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>Nothing here draws around a pivot, so only the texture and rect are kept.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect };
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        /// <summary>Stand-in only: what was drawn, dest in this texture's pixels with a top-left origin.</summary>
        public readonly List<(Rect dest, Texture texture, Rect source)> Draws = new();

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        /// <summary>A newly created or released texture holds nothing drawn.</summary>
        public bool Create() { Draws.Clear(); return true; }
        public void Release() => Draws.Clear();
    }

    public static class GL
    {
        internal static (float l, float r, float b, float t)? matrix;
        static readonly Stack<(float, float, float, float)?> stack = new();

        public static void PushMatrix() => stack.Push(matrix);
        public static void PopMatrix() => matrix = stack.Pop();
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) => matrix = (left, right, bottom, top);
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor) RenderTexture.active?.Draws.Clear();
        }
    }

    public static class Graphics
    {
        /// <summary>Records the draw on the active render texture, the rect mapped through GL's pixel matrix
        /// to the texture's pixels (top-left origin); borders are not modelled.</summary>
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;
            var (l, r, b, t) = GL.matrix ?? (0, rt.width, rt.height, 0);
            float X(float x) => (x - l) / (r - l) * rt.width;
            float Y(float y) => (t - y) / (t - b) * rt.height;
            float x1 = X(screenRect.x), x2 = X(screenRect.x + screenRect.width), y1 = Y(screenRect.y), y2 = Y(screenRect.y + screenRect.height);
            rt.Draws.Add((new Rect(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1)), texture, sourceRect));
        }
    }
}
