using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InUnitySpritePart : SpritePartBase
{
    public Sprite sprite;
    public override Sprite GetSprite()
    {
        return sprite;
    }
}

[Serializable]
public abstract class SpritePartBase
{
    /// <summary>
    /// key is never assigned in the code shown, so Key returns null; partInfo.Key is what the
    /// dictionaries use.
    /// </summary>
    private string key;
    public SpritePartInfo partInfo = null;

    public string Key => key;

    /// <summary>
    /// Subclasses must override this method, because the base version throws.
    /// </summary>
    public virtual Sprite GetSprite()
    {
        throw new NotImplementedException();
    }

    protected SpritePartBase() { }
}

[Serializable]
public class SpritePartInfo
{
    public string LogicalName;
    public string Key;
    public int Left;
    public int Top;
    public int ZIndex;
    public int Width;
    public int Height;
}

[Serializable]
public class SpritePartInfoList
{
    public int CanvasWidth;
    public int CanvasHeight;
    public List<SpritePartInfo> Parts;
}

/// <summary>
/// Where the parts of a partial sprite come from: the canvas they are laid out on and each part by its key.
/// </summary>
public interface ISpritePartsSource
{
    int GetCanvasHeight();
    int GetCanvasWidth();
    SpritePartBase GetPart(string key);
    IEnumerable<string> Keys();
}
