// Starts the game as the Unity player would: the data folder, the Addressables remote folder, the
// assets, the scenes, the editor's [InitializeOnLoadMethod] hooks, the [RuntimeInitializeOnLoadMethod]
// hooks in play mode, then the first scene. Runner advances frames, in real time or at a fixed step.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEditor;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Player
{
    public class Options
    {
        public string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".vn-game");
        public string RemoteDir;
        public string MessageUrl;
        public string ScriptsDir = Path.Combine(Build.AssetsDir, "Scripts");
        public string FirstScene = "Loading";

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": o.DataDir = args[i + 1]; break;
                    case "--remote": o.RemoteDir = args[i + 1]; break;
                    case "--message-url": o.MessageUrl = args[i + 1]; break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }
            return o;
        }
    }

    public static class Boot
    {
        public const string Version = "1.0.0";

        public static void Start(Options options)
        {
            Engine.Reset();
            Application.persistentDataPath = options.DataDir;
            Application.version = Version;
            Addressables.RemotePath = options.RemoteDir;
            GameAssets.Load();
            Scenes.Register(options);

            var methods = typeof(GameManager).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).ToList();
            foreach (var m in methods.Where(m => m.IsDefined(typeof(InitializeOnLoadMethodAttribute))))
                m.Invoke(null, null);
            Engine.Play();
            foreach (var m in methods.Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
                m.Invoke(null, null);
            Addressables.LoadSceneAsync(options.FirstScene);
        }
    }

    public static class Runner
    {
        /// <summary>Real time runs about 60 frames a second; otherwise each frame is a fixed 1/60 s step.</summary>
        public static bool RealTime = true;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double last;

        public static void Frame()
        {
            float dt = 1 / 60f;
            if (RealTime)
            {
                var wait = last + 1 / 60.0 - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                var now = clock.Elapsed.TotalSeconds;
                dt = (float)Math.Min(now - last, 0.1);
                last = now;
            }
            else Thread.Sleep(1);
            Engine.Frame(dt);
        }

        public static void Seconds(float seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end && !Engine.QuitRequested) Frame();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !Engine.QuitRequested; i++) Frame();
        }
    }
}
