using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PartialSpriteManager : MonoBehaviour
{
    /// <summary>
    /// Add an instance of this script to a gameobject with a RectTransform, and assign it this object.
    /// </summary>
    [SerializeField] public PartialSpriteScrObj PartialSpriteSource;
    /// <summary>
    /// The RawImage that will be shown as this object's representation.
    /// </summary>
    [SerializeField] public RawImage previewImage;

    private RenderTexture _rt;
    private RectTransform _rectT;

    public PartialSpriteScrObj SpriteObject => PartialSpriteSource;

    /// <summary>
    /// Initializes the object, and tags the object's RectTransform
    /// </summary>
    private void Awake()
    {
        _rectT = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Releases the RenderTexture when the object is disabled
    /// </summary>
    private void OnDisable()
    {
        ReleaseRT();
    }

    /// <summary>
    /// Releases the RenderTexture before this object is destroyed
    /// </summary>
    private void OnDestroy()
    {
        ReleaseRT();
    }

    /// <summary>
    /// Releases the RenderTexture
    /// </summary>
    private void ReleaseRT()
    {
        // Releases and destroys the RenderTexture
        if (_rt != null)
        {
            // If assigned to previewImage, unassign it
            if (previewImage && previewImage.texture == _rt)
                previewImage.texture = null;

            _rt.Release();
            Destroy(_rt);
            _rt = null;
        }
    }

    /// <summary>
    /// Starts a RenderTexture of the specified size to display quality pixel graphics
    /// </summary>
    /// <param name="w">RenderTexture width in pixels</param>
    /// <param name="h">RenderTexture height in pixels</param>
    private void EnsureRT(int w, int h)
    {
        // The texture is recreated only when the size changes; otherwise the old one is reused and
        // redrawn.
        if (_rt == null || _rt.width != w || _rt.height != h)
        {
            ReleaseRT();
            _rt = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32)
            {
                useMipMap = false,
                autoGenerateMips = false
            };

            _rt.wrapMode = TextureWrapMode.Clamp;
            _rt.filterMode = FilterMode.Bilinear;
            _rt.Create();

            if (previewImage)
                previewImage.texture = _rt;
        }
    }

    /// <summary>
    /// Get an IEnumerable of this' PartialSpritePartsSource's part keys
    /// </summary>
    public IEnumerable<string> GetAllPartsKeys()
    {
        return PartialSpriteSource.PartsSource.Keys();
    }

    /// <summary>
    /// Render to the RenderTexture
    /// </summary>
    /// <param name="activeSprites">Element keys for the elements that are to be rendered</param>
    public void RenderPreview(params string[] activeSprites)
    {
        if (_rectT == null) _rectT = GetComponent<RectTransform>();

        // Ensure correct size (resolution setup)
        float pixwidth = Mathf.Max(1, Mathf.Ceil(_rectT.GetPixelWidth()));
        float pixheight = Mathf.Max(1, Mathf.Ceil(_rectT.GetPixelHeight()));

        // Pixel sizes are rounded up and held at 1 or more so the RenderTexture never gets a zero
        // dimension.
        EnsureRT((int)pixwidth, (int)pixheight);

        List<SpritePartBase> sprites = new List<SpritePartBase>(activeSprites.Length);
        foreach (var s in activeSprites)
        {
            // The parts are drawn in the order the keys are given, so later keys are painted over
            // earlier ones.
            sprites.Add(PartialSpriteSource.PartsSource.GetPart(s));
        }

        // The active target is saved here and restored at the end, so the GL drawing does not leak
        // onto another target.
        var previousRT = RenderTexture.active;
        RenderTexture.active = _rt;

        // Pixel-space UV/rect blitting (Graphics.DrawTexture uses RT-space pixel coords)
        GL.PushMatrix();
        // Passing the height as bottom and 0 as top gives a top-left origin, which matches the
        // Left and Top values in metadata.
        GL.LoadPixelMatrix(0, pixwidth, pixheight, 0);

        // Clear to transparent
        GL.Clear(true, true, Color.clear);

        // Final on-screen placement computation
        var cw = PartialSpriteSource.PartsSource.GetCanvasWidth();
        var ch = PartialSpriteSource.PartsSource.GetCanvasHeight();
        // One scale for both axes keeps the aspect ratio; a 1000x2000 canvas in a 500x500 texture
        // gets 0.25 and leaves side margins.
        float uniform = Mathf.Min(
            pixwidth / cw,
            pixheight / ch
        );


        foreach (var item in sprites)
        {
            if (item == null) continue;

            var spr = item.GetSprite();
            if (spr == null) continue;

            var tex = spr.texture;
            if (tex == null) continue;

            // Source rect in UV space
            var r = spr.rect;
            // Sprite rects are in atlas pixels, so they are divided by the texture size to get UVs
            // from 0 to 1.
            var uv = new Rect(
                r.x / tex.width,
                r.y / tex.height,
                r.width / tex.width,
                r.height / tex.height
            );

            // Destination rect in RT pixel space (top-left origin)
            var pi = item.partInfo;
            var x = pi.Left * uniform;
            var y = pi.Top * uniform;
            var w = pi.Width * uniform;
            var h = pi.Height * uniform;
            var dest = new Rect(x, y, w, h);

            // Draw (no rotation/border args; keep default)
            Graphics.DrawTexture(dest, tex, uv, 0, 0, 0, 0);
        }

        GL.PopMatrix();
        RenderTexture.active = previousRT;
    }
}
