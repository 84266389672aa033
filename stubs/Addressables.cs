// Stands in for Unity's Addressables: operation handles, scene loading by key and label content that is
// downloaded from a remote folder into a cache folder, with a catalog that can be checked and updated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct DownloadStatus
    {
        public long TotalBytes;
        public long DownloadedBytes;
    }

    public class AsyncOperationHandle
    {
        readonly TaskCompletionSource tcs = new(TaskCreationOptions.RunContinuationsAsynchronously);
        Action<AsyncOperationHandle> completed;
        internal long totalBytes, downloadedBytes;

        public bool IsDone { get; private set; }
        public AsyncOperationStatus Status { get; private set; }
        public Exception OperationException { get; private set; }
        /// <summary>Completes with the result, failed or not, as Unity's does; the error is in OperationException.</summary>
        public Task Task => TaskCore;
        private protected virtual Task TaskCore => tcs.Task;

        public DownloadStatus GetDownloadStatus() =>
            new DownloadStatus { TotalBytes = totalBytes, DownloadedBytes = downloadedBytes };

        /// <summary>A handler added after completion runs at once.</summary>
        public event Action<AsyncOperationHandle> Completed
        {
            add { if (IsDone) Engine.Guard(() => value(this)); else completed += value; }
            remove => completed -= value;
        }

        /// <summary>The task is finished first, so handlers can read it; awaiting code resumes on a later frame.</summary>
        internal void Complete(Exception error)
        {
            IsDone = true;
            Status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            OperationException = error;
            Finish();
            Fire();
        }

        private protected virtual void Finish() => tcs.SetResult();

        private protected virtual void Fire() => Engine.Guard(() => completed?.Invoke(this));
    }

    public class AsyncOperationHandle<T> : AsyncOperationHandle
    {
        readonly TaskCompletionSource<T> tcs = new(TaskCreationOptions.RunContinuationsAsynchronously);
        Action<AsyncOperationHandle<T>> completed;

        public T Result { get; internal set; }
        public new Task<T> Task => tcs.Task;
        private protected override Task TaskCore => tcs.Task;

        public new event Action<AsyncOperationHandle<T>> Completed
        {
            add { if (IsDone) Engine.Guard(() => value(this)); else completed += value; }
            remove => completed -= value;
        }

        private protected override void Finish() => tcs.SetResult(Result);

        private protected override void Fire()
        {
            base.Fire();
            Engine.Guard(() => completed?.Invoke(this));
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
}

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID;
        public AssetReference() : this("") { }
        public AssetReference(string guid) { m_AssetGUID = guid; }
        /// <summary>The guid, which is the key of the scene registered with Engine.RegisterScene.</summary>
        public virtual object RuntimeKey => m_AssetGUID;
    }

    [Serializable]
    public class AssetLabelReference
    {
        public string labelString;
        public object RuntimeKey => labelString;
    }

    public static class Addressables
    {
        public enum MergeMode { None, UseFirst, Union, Intersection }

        const string Catalog = "catalog.json";
        const int ChunkBytes = 64 * 1024;
        static readonly List<(AsyncOperationHandle handle, int frame, Func<bool> step)> pending = new();

        /// <summary>Stand-in only, set by the player: one sub-folder per label and the catalog file at its root;
        /// null means there is no remote content.</summary>
        public static string RemotePath { get; set; }
        static string CacheRoot => Path.Combine(Application.persistentDataPath, "AddressablesCache");

        /// <summary>The step runs once a frame from the frame after this one until it returns true; an
        /// exception fails the handle.</summary>
        static H Start<H>(H handle, Func<bool> step) where H : AsyncOperationHandle
        {
            pending.Add((handle, Time.frameCount, step));
            return handle;
        }

        internal static void Tick()
        {
            foreach (var p in pending.Where(p => p.frame < Time.frameCount).ToList())
            {
                Exception error = null;
                try { if (!p.step()) continue; }
                catch (Exception e) { error = e; }
                pending.Remove(p);
                p.handle.Complete(error);
            }
        }

        internal static void Reset() => pending.Clear();

        /// <summary>Nothing is held between frames here, so a release only ends the handle's use.</summary>
        public static void Release(AsyncOperationHandle handle) { }

        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            bool loaded = false;
            Exception error = null;
            Engine.LoadScene((key is AssetReference r ? r.RuntimeKey : key)?.ToString(), loadMode == LoadSceneMode.Additive,
                e => { loaded = true; error = e; });
            return Start(new AsyncOperationHandle<SceneInstance>(), () => error == null ? loaded : throw error);
        }

        public static AsyncOperationHandle ClearDependencyCacheAsync(object key, bool autoReleaseHandle) =>
            Start(new AsyncOperationHandle(), () =>
            {
                var dir = Path.Combine(CacheRoot, key.ToString());
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                return true;
            });

        public static AsyncOperationHandle InitializeAsync() => Start(new AsyncOperationHandle(), () => true);

        /// <summary>The remote catalog when it differs from the cached copy or none is cached.</summary>
        static List<string> ChangedCatalogs()
        {
            var remote = RemotePath == null ? null : Path.Combine(RemotePath, Catalog);
            var cached = Path.Combine(CacheRoot, Catalog);
            bool changed = remote != null && File.Exists(remote)
                && !(File.Exists(cached) && File.ReadAllBytes(cached).AsSpan().SequenceEqual(File.ReadAllBytes(remote)));
            return changed ? new List<string> { Catalog } : new List<string>();
        }

        public static AsyncOperationHandle<List<string>> CheckForCatalogUpdates(bool autoReleaseHandle = true)
        {
            var h = new AsyncOperationHandle<List<string>>();
            return Start(h, () => { h.Result = ChangedCatalogs(); return true; });
        }

        public static AsyncOperationHandle UpdateCatalogs(IEnumerable<string> catalogs = null, bool autoReleaseHandle = true) =>
            Start(new AsyncOperationHandle(), () =>
            {
                Directory.CreateDirectory(CacheRoot);
                foreach (var c in catalogs ?? ChangedCatalogs())
                    File.Copy(Path.Combine(RemotePath, c), Path.Combine(CacheRoot, c), true);
                return true;
            });

        /// <summary>The label's remote files that the cache lacks (same relative name and size).</summary>
        static List<(string src, string dst, long size)> Missing(object key)
        {
            var dir = RemotePath == null ? null : Path.Combine(RemotePath, key.ToString());
            if (dir == null || !Directory.Exists(dir)) return new();
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => (src: f, dst: Path.Combine(CacheRoot, key.ToString(), Path.GetRelativePath(dir, f)), size: new FileInfo(f).Length))
                .Where(x => !File.Exists(x.dst) || new FileInfo(x.dst).Length != x.size)
                .ToList();
        }

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            var h = new AsyncOperationHandle<long>();
            return Start(h, () => { h.Result = Missing(key).Sum(f => f.size); return true; });
        }

        /// <summary>Copies the union of the keys' missing files, a fixed chunk of bytes a frame.</summary>
        public static AsyncOperationHandle DownloadDependenciesAsync(IEnumerable keys, MergeMode mode, bool autoReleaseHandle = false)
        {
            var files = keys.Cast<object>().SelectMany(Missing).DistinctBy(f => f.dst).ToList();
            var h = new AsyncOperationHandle { totalBytes = files.Sum(f => f.size) };
            int i = 0;
            long offset = 0;
            return Start(h, () =>
            {
                for (long budget = ChunkBytes; budget > 0 && i < files.Count;)
                {
                    var (src, dst, size) = files[i];
                    var buffer = new byte[Math.Min(budget, size - offset)];
                    using (var input = File.OpenRead(src)) { input.Position = offset; input.ReadExactly(buffer); }
                    if (offset == 0) Directory.CreateDirectory(Path.GetDirectoryName(dst));
                    using (var output = new FileStream(dst, offset == 0 ? FileMode.Create : FileMode.Append)) output.Write(buffer);
                    offset += buffer.Length; budget -= buffer.Length; h.downloadedBytes += buffer.Length;
                    if (offset == size) { i++; offset = 0; }
                }
                return i == files.Count;
            });
        }
    }
}
