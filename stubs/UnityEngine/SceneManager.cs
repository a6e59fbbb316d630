// Stand-in for the engine's scene management: no part of the game. The host adds each scene by
// name with the code that builds it, as the engine's build list holds the scene files.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;

        public GameObject[] GetRootGameObjects()
        {
            return Engine.objects.Where(go => go.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static string active;
        private static string pending;

        // Host side: puts a scene in the build list
        public static void AddScene(string sceneName, Action build)
        {
            scenes[sceneName] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = active };
        }

        // At the end of the frame, or at once outside a frame; an unknown name changes nothing
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !scenes.ContainsKey(sceneName))
            {
                Console.Error.WriteLine("Scene '" + sceneName + "' is not in the build list");
                return;
            }
            pending = sceneName;
            if (!Engine.inFrame)
            {
                LoadPending();
            }
        }

        // Every object is destroyed, then the scene is built
        internal static void LoadPending()
        {
            if (pending != null)
            {
                active = pending;
                pending = null;
                Engine.Clear();
                scenes[active]();
            }
        }
    }
}

namespace UnityEngine.Events
{
    // GameManager names this namespace in its usings and uses nothing of it
    public class UnityEvent
    {
    }
}
