// A stand-in for the Unity engine: the player's frame loop, scene loading and gravity, which the
// host (the example or a test) drives. Unity itself has no such class; its player does this work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float deltaTime = 1f / 60f;
        /// <summary>How far a falling body drops in one frame.</summary>
        const float fallPerFrame = 0.25f;

        /// <summary>The scene builders, by scene name: each puts that scene's objects into the scene.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<Object> kept = new HashSet<Object>();
        internal static readonly List<Object> destroyed = new List<Object>();
        internal static readonly List<(MonoBehaviour behaviour, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static double time;
        internal static string activeScene;
        internal static string sceneToLoad;

        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Starts a new run: everything is cleared and the named scene is built.</summary>
        public static void Open(string scene)
        {
            objects.Clear();
            kept.Clear();
            destroyed.Clear();
            invokes.Clear();
            keys.Clear();
            started.Clear();
            time = 0;
            sceneToLoad = scene;
            Load();
        }

        /// <summary>Takes an object out of the scene, to be used as a prefab by Instantiate.</summary>
        public static GameObject Prefab(GameObject obj)
        {
            objects.Remove(obj);
            return obj;
        }

        /// <summary>
        /// Runs one frame with the given mouse click (a world point), key press and UI button message
        /// (the name of the script method the button calls). Returns whether anything fell.
        /// </summary>
        public static bool Frame(Vector3? click = null, KeyCode? key = null, string button = null)
        {
            time += deltaTime;
            foreach (var behaviour in Behaviours())
            {
                if (started.Add(behaviour))
                    Call(behaviour, "Start");
            }
            if (click is Vector3 point)
            {
                var hit = Scene().FirstOrDefault(obj => obj.GetComponent<BoxCollider2D>() != null
                    && Math.Abs(obj.transform.position.x - point.x) <= 0.5f && Math.Abs(obj.transform.position.y - point.y) <= 0.5f);
                if (hit != null)
                {
                    foreach (var behaviour in hit.components.OfType<MonoBehaviour>().ToList())
                        Call(behaviour, "OnMouseDown");
                }
            }
            if (key is KeyCode pressed)
                keys.Add(pressed);
            if (button != null)
            {
                foreach (var behaviour in Behaviours())
                    Call(behaviour, button);
            }
            foreach (var behaviour in Behaviours().Where(started.Contains))
                Call(behaviour, "Update");
            keys.Clear();
            foreach (var due in invokes.Where(invoke => invoke.time <= time).ToList())
            {
                invokes.Remove(due);
                if (objects.Contains(due.behaviour.gameObject))
                    Call(due.behaviour, due.method);
            }
            foreach (var obj in destroyed)
                objects.Remove(obj as GameObject);
            destroyed.Clear();
            bool fell = Fall();
            if (sceneToLoad != null)
                Load();
            return fell;
        }

        internal static IEnumerable<GameObject> Scene()
        {
            return objects.Where(obj => obj.activeSelf);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Scene().SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>A script's exception is written out and the frame goes on, as in Unity.</summary>
        static void Call(MonoBehaviour behaviour, string name)
        {
            var key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        /// <summary>
        /// Every body drops, lowest first, until it rests on a one unit square collider below it in
        /// its column.
        /// </summary>
        static bool Fall()
        {
            bool fell = false;
            var colliders = Scene().Where(obj => obj.GetComponent<BoxCollider2D>() != null).Select(obj => obj.transform).ToList();
            var bodies = Scene().Where(obj => obj.GetComponent<Rigidbody2D>() != null).Select(obj => obj.transform).OrderBy(body => body.position.y).ToList();
            foreach (var body in bodies)
            {
                var position = body.position;
                float y = position.y - fallPerFrame;
                foreach (var collider in colliders)
                {
                    if (collider != body && Math.Abs(collider.position.x - position.x) < 1f && collider.position.y < position.y)
                        y = Math.Max(y, collider.position.y + 1f);
                }
                if (y < position.y)
                {
                    body.position = new Vector3(position.x, y, position.z);
                    fell = true;
                }
            }
            return fell;
        }

        /// <summary>Every object not kept goes, and the requested scene is built.</summary>
        static void Load()
        {
            objects.RemoveAll(obj => !kept.Contains(obj));
            activeScene = sceneToLoad;
            sceneToLoad = null;
            scenes[activeScene]();
        }
    }
}
