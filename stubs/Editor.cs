// Stands in for Unity's editor API (UnityEditor): the asset database, EditorUtility, [InitializeOnLoadMethod]
// and UnityEventTools.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        static readonly Dictionary<string, Object> assets = new();
        static readonly Dictionary<string, string> paths = new();
        internal static readonly HashSet<Object> dirty = new(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// GUIDs here are hex MD5 hashes of the path, so they change with the path; Unity keeps an
        /// asset's GUID in its .meta file.
        /// </summary>
        static string Guid(string path) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(path))).ToLowerInvariant();

        /// <summary>Stand-in only: the player registers the project's assets by path.</summary>
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            paths[Guid(path)] = path;
        }

        /// <summary>Supports "t:TypeName" (the type or a base type) and folders, searched with their sub-folders.</summary>
        public static string[] FindAssets(string filter, string[] searchInFolders = null)
        {
            // A filter without the t: prefix matches every asset here; Unity also searches by name
            // and label.
            var typeName = filter.StartsWith("t:") ? filter.Substring(2) : null;
            return assets
                .Where(a => typeName == null || IsOfType(a.Value.GetType(), typeName))
                .Where(a => searchInFolders == null || searchInFolders.Any(f => a.Key.StartsWith(f.TrimEnd('/') + "/")))
                .Select(a => a.Key).OrderBy(p => p, StringComparer.Ordinal).Select(Guid).ToArray();
        }

        static bool IsOfType(Type type, string name) => type != null && (type.Name == name || IsOfType(type.BaseType, name));

        public static string GUIDToAssetPath(string guid) => paths.GetValueOrDefault(guid, "");
        public static T LoadAssetAtPath<T>(string path) where T : Object => LoadAssetAtPath(path, typeof(T)) as T;
        public static Object LoadAssetAtPath(string path, Type type) =>
            assets.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset) ? asset : null;
        public static string GetAssetPath(Object asset) => assets.FirstOrDefault(a => ReferenceEquals(a.Value, asset)).Key ?? "";

        /// <summary>The stand-in keeps assets in memory, so saving only clears the dirty marks.</summary>
        public static void SaveAssets() => dirty.Clear();
    }

    public static class EditorUtility
    {
        public static void SetDirty(Object target) => AssetDatabase.dirty.Add(target);
    }

    [AttributeUsage(AttributeTargets.Method)] public sealed class InitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEventBase unityEvent, UnityAction call) =>
            ((UnityEvent)unityEvent).AddPersistentListener(call);
    }
}
