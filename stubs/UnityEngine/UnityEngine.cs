// Stand-in for the Unity engine, which can't run here: only the members called here, plus the
// engine's part (Engine.Frame, scene loads, Awake/Start/Update called by name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// This removes the object at once, unlike Unity, which destroys objects after the current
        /// Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            else
            {
                GameObject.live.Remove((GameObject)obj);
            }
        }

        /// <summary>
        /// This casts to GameObject, so passing a component throws, unlike Unity, which also keeps
        /// a component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => GameObject.kept.Add((GameObject)target);
    }

    public class GameObject : Object
    {
        public static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string name;
        public string tag;
        public Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name, string tag = "Untagged")
        {
            this.name = name;
            this.tag = tag;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Engine.Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 position;
        /// <summary>
        /// This only subtracts the position and ignores rotation and scale, unlike Unity's
        /// Transform.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 p) => p - position;
    }

    public struct Vector2
    {
        public float x;
        public float y;
        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public Vector3(float x, float y) => (this.x, this.y) = (x, y);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y);
    }

    public enum ForceMode2D
    {
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public Vector2 velocity;
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity = velocity + force * (1 / mass);
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public Collision2D(GameObject other) => gameObject = other;
    }

    public class Collider2D : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
    }

    public static class Input
    {
        internal static string key;
        public static bool GetKeyDown(string name) => name == key;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static bool quitting;
        /// <summary>
        /// This only sets a flag, unlike Unity, which closes the running player.
        /// </summary>
        public static void Quit() => quitting = true;
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => rng.Next(min, max);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Engine
    {
        public static void Frame(float seconds, string key = null)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Input.key = key;
            foreach (GameObject go in GameObject.live.ToList())
            {
                foreach (Component c in go.components.ToList())
                {
                    if (go.activeSelf && GameObject.live.Contains(go) && go.components.Contains(c))
                    {
                        if (!c.started)
                        {
                            c.started = true;
                            Call(c, "Start");
                        }
                        Call(c, "Update");
                    }
                }
            }
            Input.key = null;
        }

        internal static void Call(Component c, string method) =>
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene active;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string name)
        {
            // The load happens at once here, while Unity completes LoadScene on the next frame.
            GameObject.live.RemoveAll(go => !GameObject.kept.Contains(go));
            Scene previous = active;
            active = new Scene { name = name };
            activeSceneChanged?.Invoke(previous, active);
        }
    }
}
