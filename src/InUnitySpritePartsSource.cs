using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

[CreateAssetMenu(fileName = "InUnitySpriteSource", menuName = "Scriptable Objects/InUnitySpriteSource")]
public class InUnitySpritePartsSource : ScriptableObject, ISpritePartsSource
{
    [SerializeField] private List<Sprite> Sprites;
    [SerializeField] private TextAsset Metadata;
    [SerializeField] private List<InUnitySpritePart> Parts;
    [SerializeField] private Dictionary<string, InUnitySpritePart> PartsDict;
    [SerializeField] private int CanvasHeight;
    [SerializeField] private int CanvasWidth;

    public int GetCanvasHeight()
    {
        return CanvasHeight;
    }

    public int GetCanvasWidth()
    {
        return CanvasWidth;
    }

    public void RebuildDictionary()
    {
        if (Parts != null)
            PartsDict = Parts.ToDictionary(
                    x => x.partInfo.Key,
                    x => x
                );
    }

    private void OnEnable()
    {
        // The dictionary is rebuilt only when missing or empty, so edits to Parts after a rebuild
        // are not picked up here.
        if (Parts != null && (PartsDict == null || PartsDict.Count == 0))
            RebuildDictionary();
    }

#if UNITY_EDITOR
    /// <summary>
    /// After each editor domain reload, every asset of this type is found and its lookup is
    /// rebuilt.
    /// </summary>
    [InitializeOnLoadMethod]
    private static void OnDomainReload()
    {
        var guids = AssetDatabase.FindAssets("t:InUnitySpritePartsSource");
        foreach (var guid in guids)
        {
            var obj = AssetDatabase.LoadAssetAtPath<InUnitySpritePartsSource>(
                AssetDatabase.GUIDToAssetPath(guid));
            if (obj != null)
                obj.RebuildDictionary();
        }
    }

    [ContextMenu("Auto-Populate Sprites from Folder")]
    public void AutoPopulateSprites()
    {
        // Get the folder containing this asset
        string assetPath = AssetDatabase.GetAssetPath(this);
        string folder = System.IO.Path.GetDirectoryName(assetPath);

        // Find all sprites in that folder (any subfolders included)
        string[] guids = AssetDatabase.FindAssets("t:Sprite", new[] { folder });

        // Convert GUIDs to assets
        Sprites = guids
            .Select(AssetDatabase.GUIDToAssetPath)
            .Select(AssetDatabase.LoadAssetAtPath<Sprite>)
            .Where(s => s != null)
            .ToList();

        Debug.Log($"[InUnitySpritePartsSource] Found {Sprites.Count} sprites in {folder}");
        EditorUtility.SetDirty(this); // ensures Unity saves the updated asset
        AssetDatabase.SaveAssets();
    }
#endif

    [ContextMenu("Re-Enumerate Parts")]
    public void ReEnumerateParts()
    {
        EnumerateParts();
        Debug.Log($"[InUnitySpritePartsSource] Enumerated {Parts.Count} parts from metadata.");
#if UNITY_EDITOR
        EditorUtility.SetDirty(this); // ensures Unity saves the updated asset
        AssetDatabase.SaveAssets();
#endif
    }

    private void OnValidate()
    {
    }

    private void Awake()
    {
        if (Metadata != null) EnumerateParts();
    }

    private void EnumerateParts()
    {
        // Parts must already exist and Metadata must be set here, since both are dereferenced
        // without a check.
        Parts.Clear();

        var Json = JsonUtility.FromJson<SpritePartInfoList>(Metadata.text);
        CanvasWidth = Json.CanvasWidth;
        CanvasHeight = Json.CanvasHeight;

        // Parts are sorted by ZIndex and then reversed, so the highest ZIndex comes first in the
        // list.
        Parts = Json.Parts
            .Select(
                x => new InUnitySpritePart
                {
                    partInfo = x,
                    sprite = Sprites.FirstOrDefault(t => t.name == Path.GetFileNameWithoutExtension(x.Key))
                }
            ).OrderBy(x => x.partInfo.ZIndex).Reverse().ToList();
        // ToDictionary throws on a duplicate Key, so every metadata key has to be unique.
        PartsDict = Parts.ToDictionary(
                x => x.partInfo.Key,
                x => x
            );
    }

    public IEnumerable<SpritePartBase> GetAllParts()
    {
        return Parts.Select(x => (SpritePartBase)x);
    }

    public SpritePartBase GetPart(string key)
    {
        // Throws KeyNotFoundException for an unknown key.
        return PartsDict[key];
    }

    public IEnumerable<string> Keys()
    {
        return PartsDict.Keys;
    }
}
