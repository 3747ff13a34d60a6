// Stand-in for the Unity engine: the player loop (messages, frames, coroutines), Time and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // What the engine does on its own: the start program and the tests drive it.
    public static class Host
    {
        private static readonly List<GameObject> _roots = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static float _time;
        private static int _frame;

        // Set by Application.Quit; the start program ends when it sees it.
        public static bool QuitRequested;

        // The root objects, in creation order.
        public static IReadOnlyList<GameObject> Roots
        {
            get { return _roots.AsReadOnly(); }
        }

        // One frame: Start and Update of the active behaviours, then coroutines
        // (a finished web request lets the coroutine that waits for it go on).
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            _time += deltaTime;
            _frame++;
            // Only Start and Update are sent here, with no FixedUpdate or LateUpdate as in Unity's
            // frame.
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.Started && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.Started = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in live)
            {
                if (mb.Started && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, "Update");
                }
            }
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (!co.Done && co.Owner.gameObject.activeInHierarchy && Ready(co))
                {
                    Advance(co);
                }
            }
            _coroutines.RemoveAll(co => co.Done);
        }

        // Forgets every object and pending work; PlayerPrefs load again from the current persistentDataPath.
        public static void Reset()
        {
            _roots.Clear();
            _coroutines.Clear();
            _time = 0;
            _frame = 0;
            Time.deltaTime = 0;
            QuitRequested = false;
            PlayerPrefs.Unload();
        }

        internal static void AddRoot(GameObject o)
        {
            _roots.Add(o);
        }

        internal static void RemoveRoot(GameObject o)
        {
            _roots.Remove(o);
        }

        // Every object in hierarchy order (only the active ones if asked).
        internal static List<GameObject> Objects(bool activeOnly)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject o in _roots.ToArray())
            {
                Collect(o, activeOnly, list);
            }
            return list;
        }

        private static void Collect(GameObject o, bool activeOnly, List<GameObject> list)
        {
            if (activeOnly && !o.activeSelf)
            {
                return;
            }
            list.Add(o);
            foreach (Transform c in o.transform)
            {
                Collect(c.gameObject, activeOnly, list);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject o in Objects(true))
            {
                list.AddRange(o.GetComponents<MonoBehaviour>());
            }
            return list;
        }

        // The object's active-in-hierarchy state may have changed: wake, enable or disable its behaviours.
        internal static void Activated(GameObject o, bool was)
        {
            bool now = o.activeInHierarchy;
            if (now == was)
            {
                return;
            }
            List<GameObject> list = new List<GameObject> { o };
            foreach (Transform c in o.transform)
            {
                Collect(c.gameObject, true, list);
            }
            foreach (GameObject x in list)
            {
                foreach (MonoBehaviour mb in x.GetComponents<MonoBehaviour>())
                {
                    if (now)
                    {
                        Wake(mb);
                    }
                    else if (mb.enabled)
                    {
                        Send(mb, "OnDisable");
                    }
                }
            }
            // A deactivated object's coroutines stop.
            foreach (Coroutine co in _coroutines)
            {
                co.Done |= !now && list.Contains(co.Owner.gameObject);
            }
        }

        // Awake the first time the object is active, then OnEnable.
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.Awoken)
            {
                mb.Awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy)
            {
                Send(mb, "OnEnable");
            }
        }

        // Calls a message method (public or private, also one declared in a base class), as the engine
        // does: an exception is logged and play goes on.
        internal static void Send(MonoBehaviour mb, string message)
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                    | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    // A Start or other message declared to return IEnumerator is only invoked
                    // here: the iterator it returns is dropped, so none of its body runs, whereas
                    // Unity runs such a Start as a coroutine.
                    Run(() => m.Invoke(mb, null));
                    return;
                }
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.Owner = owner;
            co.Stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static bool Ready(Coroutine co)
        {
            object wait = co.Wait;
            if (wait == null)
            {
                return _frame > co.Frame;
            }
            if (wait is WaitForSeconds)
            {
                return _time >= co.ResumeAt;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).Done;
            }
            if (wait is WWW)
            {
                return ((WWW)wait).isDone;
            }
            return true;
        }

        // Runs the coroutine to its next yield.
        private static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool more = false;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    co.Done = true;
                    return;
                }
                if (!more)
                {
                    co.Stack.Pop();
                    co.Done = co.Stack.Count == 0;
                    continue;
                }
                object wait = top.Current;
                if (wait is IEnumerator)
                {
                    co.Stack.Push((IEnumerator)wait);
                    continue;
                }
                co.Wait = wait;
                co.Frame = _frame;
                if (wait is WaitForSeconds)
                {
                    co.ResumeAt = _time + ((WaitForSeconds)wait).Seconds;
                }
                return;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal int Frame;
        internal float ResumeAt;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Settable here, and Host.Step sets it to the step it is given, while in Unity it is
        /// read-only and measured from real frame time.
        /// </summary>
        public static float deltaTime { get; set; }
    }

    public static class Application
    {
        private static string _persistent_data_path =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "HeadMaster");

        /// <summary>
        /// Setting it changes nothing here, because frames come only when Host.Step is called,
        /// while Unity paces its frames by this value.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        public static string version
        {
            // A fixed value here, while Unity returns the version set in the project's player
            // settings.
            get { return "1.0.0"; }
        }

        // The folder exists, as on a device; tests point it at a fresh folder.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistent_data_path);
                return _persistent_data_path;
            }
            set
            {
                // Unity's property has no setter; here setting it also drops the cached prefs, so
                // they are read again from the new folder.
                _persistent_data_path = value;
                PlayerPrefs.Unload();
            }
        }

        public static void OpenURL(string url)
        {
            // Only prints the address, where Unity opens it in the browser or the app that handles
            // it.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            // Only sets the flag and returns, so frames go on until the start program checks it,
            // whereas Unity closes the running player.
            Host.QuitRequested = true;
        }
    }
}
