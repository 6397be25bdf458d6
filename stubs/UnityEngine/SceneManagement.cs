// Stand-in for the Unity engine: scenes, registered by the host with the code that creates their objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
        public bool isLoaded;

        public bool IsValid() { return name != null; }
    }

    public static class SceneManager
    {
        static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static List<string> loaded = new List<string>();
        static List<(string name, LoadSceneMode? mode, int frame)> pending = new List<(string, LoadSceneMode?, int)>();

        /// <summary>
        /// Unity has no such method and takes its scenes from the build settings. Here each name
        /// maps to code that creates the scene's objects, and registering a name again replaces
        /// that code.
        /// </summary>
        public static void Register(string name, Action build) { builders[name] = build; }

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }

        public static void LoadScene(string name, LoadSceneMode mode) { pending.Add((name, mode, Engine.frameCount)); }

        // An unload is done a frame later, as Unity's asynchronous unload
        public static void UnloadSceneAsync(string name) { pending.Add((name, null, Engine.frameCount)); }

        public static Scene GetSceneByName(string name)
        {
            return loaded.Contains(name) ? new Scene { name = name, isLoaded = true } : new Scene();
        }

        // Applies the loads and unloads asked for in the last frame, as Unity does at the end of a frame.
        internal static void Apply()
        {
            var asked = pending.FindAll(p => p.mode != null || p.frame < Engine.frameCount);
            pending.RemoveAll(asked.Contains);
            foreach (var (name, mode, frame) in asked)
            {
                if (mode != LoadSceneMode.Additive)
                    foreach (string scene in mode == null ? new[] { name } : loaded.ToArray())
                        Unload(scene);
                if (mode == null)
                    continue;
                if (!builders.ContainsKey(name))
                {
                    Engine.Print("no scene named " + name);
                    continue;
                }
                Engine.loading = name;
                builders[name]();
                Engine.loading = null;
                loaded.Add(name);
                Engine.Print("scene " + name + " loaded");
            }
        }

        static void Unload(string name)
        {
            if (!loaded.Remove(name))
                return;
            foreach (GameObject gone in Engine.objects.FindAll(o => o.sceneName == name))
                gone.destroyed = true;
            Engine.objects.RemoveAll(o => o.sceneName == name);
            Engine.Print("scene " + name + " unloaded");
        }
    }
}
