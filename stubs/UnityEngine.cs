// Stand-in for the Unity engine: the members of UnityEngine, UnityEngine.UI and
// UnityEngine.SceneManagement that the game's scripts call, and PlayerLoop, the engine's frame
// loop that loads the scenes and calls the scripts. It renders nothing and simulates no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static T FindObjectOfType<T>() where T : Object => PlayerLoop.Active.OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            PlayerLoop.Objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Unity runs a MonoBehaviour's Awake inside AddComponent on an active object, but this
        /// stub leaves Awake and Start to the next PlayerLoop.Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { name = name, gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => PlayerLoop.Objects.FirstOrDefault(o => o.activeSelf && o.tag == tag);

        /// <summary>
        /// A message with no receiver is dropped silently here, while Unity's default SendMessage
        /// logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var component in components.ToList())
            {
                PlayerLoop.Send(component, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((this, methodName, PlayerLoop.time + time));

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(routine);
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute)
            {
                Console.WriteLine("sound: " + clip.name);
            }
        }
    }

    public class AudioClip : Object { }
    public class AudioListener : Behaviour { }
    public class Collider : Component { }
    public class Sprite : Object { }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints { get; set; }
    }

    public enum RigidbodyConstraints { FreezeAll = 126 }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for this process, unlike Unity's PlayerPrefs, which are
        /// stored and kept between runs.
        /// </summary>
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static int GetInt(string key) => prefs.TryGetValue(key, out var value) && value is int i ? i : 0;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static float GetFloat(string key) => prefs.TryGetValue(key, out var value) && value is float f ? f : 0f;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
    }

    public static class Time
    {
        public static float timeScale = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host ends when it reads it.</summary>
        public static bool HasQuit;

        /// <summary>
        /// This stub only sets the flag, while Unity's Quit ends the player.
        /// </summary>
        public static void Quit() => HasQuit = true;
    }

    /// <summary>
    /// The player's frame loop over the build list of scenes. One frame loads the scene asked for
    /// since the last frame, calls Awake and Start once on each new enabled MonoBehaviour of an
    /// active object, calls Update on each, then advances scaled time and runs due Invokes and
    /// coroutines.
    /// </summary>
    public static class PlayerLoop
    {
        public const float FrameLength = 0.1f;
        public static List<(string name, Action build)> Scenes = new List<(string, Action)>();
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static int active, pending = -1;
        internal static double time;
        internal static readonly List<(MonoBehaviour target, string methodName, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(IEnumerator routine, double at)> routines = new List<(IEnumerator, double)>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        /// <summary>The components of the active objects, in scene order.</summary>
        public static IEnumerable<Component> Active => Objects.Where(o => o.activeSelf).SelectMany(o => o.components);

        public static void Frame()
        {
            if (pending >= 0)
            {
                Objects.Clear();
                invokes.Clear();
                routines.Clear();
                started.Clear();
                active = pending;
                pending = -1;
                Scenes[active].build();
            }
            var behaviours = Active.OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            var fresh = behaviours.Where(started.Add).ToList();
            fresh.ForEach(b => Send(b, "Awake"));
            fresh.ForEach(b => Send(b, "Start"));
            behaviours.ForEach(b => Send(b, "Update"));

            time += FrameLength * Time.timeScale;
            foreach (var invoke in invokes.Where(i => i.at <= time).ToList())
            {
                invokes.Remove(invoke);
                Send(invoke.target, invoke.methodName);
            }
            foreach (var routine in routines.Where(r => r.at <= time).ToList())
            {
                routines.Remove(routine);
                Resume(routine.routine);
            }
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
            }
        }

        /// <summary>Calls a message by name, private or public, where the target has it.</summary>
        internal static void Send(object target, string methodName, params object[] args) =>
            target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
    }

    public class Slider : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public readonly record struct Scene(string name, int buildIndex);

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(PlayerLoop.Scenes.FindIndex(s => s.name == sceneName));
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.pending = sceneBuildIndex;
        public static void LoadSceneAsync(string sceneName) => LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene(PlayerLoop.Scenes[PlayerLoop.active].name, PlayerLoop.active);
    }
}
