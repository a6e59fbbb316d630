// Stand-in for the engine's frame loop, input, layers and application state: no part of the
// game. Engine.Step and Input.Hold are the host's side of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroys = new List<Object>();
        internal static HashSet<Behaviour> started = new HashSet<Behaviour>();
        internal static bool inFrame;

        // Host side: one frame of every live enabled behaviour
        public static void Step()
        {
            inFrame = true;
            var behaviours = objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
            // Start once before the first Update
            foreach (var behaviour in behaviours)
            {
                if (behaviour.isActiveAndEnabled && started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
            }
            foreach (var name in new[] { "Update", "LateUpdate" })
            {
                foreach (var behaviour in behaviours)
                {
                    if (behaviour.isActiveAndEnabled && started.Contains(behaviour))
                    {
                        Call(behaviour, name);
                    }
                }
            }
            // Deferred destroys, then a pending scene load
            foreach (var obj in destroys.ToArray())
            {
                if (obj)
                {
                    DestroyNow(obj);
                }
            }
            destroys.Clear();
            Input.previous = Input.held;
            inFrame = false;
            SceneManager.LoadPending();
        }

        // Finds Awake, Start, Update or LateUpdate by name, private or public
        internal static void Call(Component component, string name)
        {
            var method = component.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        // A component alone, or an object with its components and children
        internal static void DestroyNow(Object obj)
        {
            obj.destroyed = true;
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            var go = (GameObject)obj;
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyNow(child.gameObject);
            }
            foreach (var each in go.components)
            {
                each.destroyed = true;
            }
            go.transform.parent = null;
            objects.Remove(go);
        }

        // Every object goes, as when a scene is loaded
        internal static void Clear()
        {
            foreach (var go in objects.ToArray())
            {
                if (go)
                {
                    DestroyNow(go);
                }
            }
            destroys.Clear();
            started.Clear();
        }
    }

    public static class Time
    {
        // One frame at the target frame rate; 60 while that is not set
        public static float deltaTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60); } }
    }

    public enum KeyCode
    {
        A, D, O, W, Z, Space, Comma, Escape, UpArrow, LeftArrow, RightArrow
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> previous = new HashSet<KeyCode>();

        // Host side: the keys held from the next frame on
        public static void Hold(params KeyCode[] keys)
        {
            held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        // Held now and not in the frame before
        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && !previous.Contains(key);
        }
    }

    public struct LayerMask
    {
        private static List<string> layers;

        // The layer names of ProjectSettings/TagManager.asset, index = layer number
        private static List<string> Layers
        {
            get
            {
                if (layers == null)
                {
                    var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
                    layers = lines.SkipWhile(line => line.Trim() != "layers:").Skip(1)
                        .TakeWhile(line => line.TrimStart().StartsWith("-"))
                        .Select(line => line.Trim().Substring(1).Trim()).ToList();
                }
                return layers;
            }
        }

        // -1 for a name that no layer has
        public static int NameToLayer(string layerName)
        {
            return Layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var layerName in layerNames)
            {
                var layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        // Host side: the frame loop runs while this holds
        public static bool isPlaying = true;

        public static void Quit()
        {
            isPlaying = false;
        }
    }

    // The window size the host sets
    public static class Screen
    {
        public static int width;
        public static int height;
    }

    public enum CursorLockMode
    {
        None, Locked
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
