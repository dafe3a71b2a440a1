// A stand-in for the Unity engine: its objects and the components that the game's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>Carried out at the end of the frame; until then the object is still found.</summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyed.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Engine.kept.Add(target);
        }

        /// <summary>Puts a copy of the original, with copies of its components, into the scene.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            for (int i = 1; i < original.components.Count; i++)
            {
                copy.components.Add(original.components[i].CopyTo(copy));
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        /// <summary>A new object is put into the active scene.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found)
                    return found;
            }
            return default;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>Sees only active objects in the scene.</summary>
        public static GameObject Find(string name)
        {
            foreach (var obj in Engine.Scene())
            {
                if (obj.name == name)
                    return obj;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            foreach (var obj in Engine.Scene())
            {
                if (obj.tag == tag)
                    found.Add(obj);
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component CopyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Calls the named method, private or not, once that much frame time has passed.</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Engine.time + time));
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    /// <summary>Writes what it plays on standard output, in place of a speaker.</summary>
    public class AudioSource : Component
    {
        public void Play()
        {
            Console.WriteLine("sound: " + gameObject.name);
        }
    }

    /// <summary>A one unit square that stops falling bodies and takes mouse clicks.</summary>
    public class BoxCollider2D : Component
    {
    }

    /// <summary>Makes its object fall until it rests on a collider below it.</summary>
    public class Rigidbody2D : Component
    {
    }
}
