// Stand-in for the Unity engine (not Unity's code): objects, components, coroutines and the frame
// loop that the game's scripts use, played by the host through Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // 生きているオブジェクトは true (if (!this) のため)
        public static implicit operator bool(Object o) => o is not null;
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Player.Objects.Add(this); // 現在のシーンに入れる
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        /// <summary>
        /// Finds an active object of the current scene by name.
        /// </summary>
        public static GameObject Find(string name) => Player.Objects.Find(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
    }

    /// <summary>
    /// A parent and its children; foreach walks the children, inactive ones too.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 position { get; set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        public Transform Find(string childName) => children.Find(c => c.name == childName);

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine };
            coroutine.Step(); // 最初の yield まではすぐに実行
            Player.Coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.done = true;
            }
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal bool done;
        internal int frame;       // 最後に yield したフレーム
        internal double resumeAt; // 再開する Time.time

        internal bool Due => !done && frame < Player.FrameCount && Player.Now >= resumeAt - 1e-6;

        internal void Step()
        {
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            frame = Player.FrameCount;
            resumeAt = Player.Now + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The host's side of the stand-in: the scenes it can build, the current scene's objects, the keys
    /// that go down in the next frame, and one frame at a time.
    /// </summary>
    public static class Player
    {
        public const float FrameTime = 0.02f; // 1フレームの時間 (50fps)

        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>(); // 次のフレームで押されるキー
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;

        public static string SceneName { get; private set; }
        internal static int FrameCount { get; private set; }
        internal static double Now { get; private set; }

        public static void AddScene(string sceneName, Action build) => scenes[sceneName] = build;

        internal static bool HasScene(string sceneName) => scenes.ContainsKey(sceneName);

        /// <summary>
        /// Drops the current scene's objects and coroutines and builds the named scene.
        /// </summary>
        public static void Load(string sceneName)
        {
            Objects.Clear();
            Coroutines.Clear();
            pendingScene = null;
            SceneName = sceneName;
            scenes[sceneName]();
        }

        /// <summary>
        /// One frame: Start for new active behaviours, Update for active ones, then the coroutines that
        /// are due; the keys are cleared and a requested scene is loaded at the end.
        /// </summary>
        public static void Frame()
        {
            FrameCount++;
            UnityEngine.Time.deltaTime = FrameTime * UnityEngine.Time.timeScale;
            Now += UnityEngine.Time.deltaTime;
            EachActive(b => { if (!b.started) { b.started = true; Call(b, "Start"); } });
            EachActive(b => { if (b.started) Call(b, "Update"); });
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (coroutine.Due)
                {
                    coroutine.Step();
                }
            }
            Coroutines.RemoveAll(c => c.done);
            Keys.Clear();
            if (pendingScene != null)
            {
                Load(pendingScene);
            }
        }

        private static void EachActive(Action<MonoBehaviour> action)
        {
            foreach (GameObject o in Objects.ToArray())
            {
                foreach (MonoBehaviour behaviour in o.GetComponents<MonoBehaviour>())
                {
                    if (o.activeInHierarchy)
                    {
                        action(behaviour);
                    }
                }
            }
        }

        private static void Call(MonoBehaviour behaviour, string method) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
