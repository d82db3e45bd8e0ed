// A plain stand-in for the Unity engine, not Unity: the frame loop that calls the scripts' messages,
// their coroutines and invokes, Time, Input and the scene manager. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene in frames of 1/60 s, each with the fixed steps of 0.02 s that it owes.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public object wait;
            public int frame;
            public float until;
        }

        internal class Invoke
        {
            public MonoBehaviour owner;
            public string method;
            public float next, rate;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Invoke> invokes = new List<Invoke>();
        internal static readonly List<Object> doomed = new List<Object>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        const float frameTime = 1f / 60;
        static int frames, steps;

        /// <summary>
        /// The objects of the running scene that are active in the hierarchy.
        /// </summary>
        internal static List<GameObject> Active()
        {
            var found = new List<GameObject>();
            void Visit(GameObject o)
            {
                if (o.activeSelf)
                {
                    found.Add(o);
                    o.transform.children.ForEach(child => Visit(child.gameObject));
                }
            }
            roots.ToList().ForEach(Visit);
            return found;
        }

        internal static List<T> All<T>() => Active().SelectMany(o => o.components.OfType<T>()).ToList();

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / frameTime - 0.001); n > 0; n--)
            {
                Frame();
            }
        }

        static void Frame()
        {
            Input.NextFrame();
            frames++;
            Wake();
            while ((steps + 1) * Time.fixedDeltaTime <= frames * frameTime + 0.0001f)
            {
                steps++;
                Time.time = steps * Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                All<Rigidbody2D>().ForEach(body => body.Step(Time.fixedDeltaTime));
                Triggers();
                Resume(r => r.wait is WaitForFixedUpdate);
            }
            Time.time = frames * frameTime;
            Time.deltaTime = frameTime;
            Call("Update");
            Resume(r => !(r.wait is WaitForFixedUpdate));
            foreach (Invoke invoke in invokes.ToList())
            {
                if (invoke.owner.gameObject.activeInHierarchy && Time.time >= invoke.next - 0.0001f)
                {
                    invoke.next += invoke.rate;
                    invoke.owner.Send(invoke.method);
                }
            }
            doomed.ForEach(Remove);
            doomed.Clear();
        }

        // Awake once an object is in the running scene, then Start before the first update.
        static void Wake()
        {
            List<MonoBehaviour> behaviours = All<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour behaviour in All<MonoBehaviour>().Where(b => b.enabled && b.started))
            {
                behaviour.Send(message);
            }
        }

        /// <summary>
        /// OnTriggerEnter2D goes to both objects once, when a trigger collider starts to touch another.
        /// </summary>
        static void Triggers()
        {
            List<Collider2D> colliders = All<Collider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Unity also needs a Rigidbody2D on one of the two objects before it sends
                    // trigger messages, and it sends OnTriggerStay2D and OnTriggerExit2D as well.
                    // This stub checks for no body, and it sends only OnTriggerEnter2D, for any
                    // touching pair in which one collider is a trigger.
                    if ((a.isTrigger || b.isTrigger) && a.Touches(b) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send("OnTriggerEnter2D", b));
                        b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send("OnTriggerEnter2D", a));
                    }
                }
            }
            touching = now;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var started = new Routine { owner = owner, routine = routine };
            routines.Add(started);
            Advance(started);
        }

        static void Resume(Func<Routine, bool> which)
        {
            foreach (Routine r in routines.Where(which).ToList())
            {
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                }
                else if (routines.Contains(r) && (r.wait is WaitForSeconds ? Time.time >= r.until - 0.0001f : r.wait is WaitForFixedUpdate || frames > r.frame))
                {
                    Advance(r);
                }
            }
        }

        // Runs a routine up to its next yield; a number or null waits for the next frame.
        static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.wait = r.routine.Current;
            r.frame = frames;
            r.until = Time.time + ((r.wait as WaitForSeconds)?.seconds ?? 0);
        }

        static void Remove(Object obj)
        {
            if (obj is GameObject o)
            {
                o.transform.children.ToList().ForEach(child => Remove(child.gameObject));
                o.components.ForEach(c => c.destroyed = true);
                roots.Remove(o);
                o.transform.parent?.children.Remove(o.transform);
            }
            obj.destroyed = true;
        }

        internal static void Clear()
        {
            roots.ToList().ForEach(Remove);
            routines.Clear();
            invokes.Clear();
            touching.Clear();
        }

        /// <summary>
        /// Unity logs an uncaught exception with its stack trace. This stub writes only the type's
        /// name and the message.
        /// </summary>
        internal static void Report(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);

        /// <summary>
        /// Calls every behaviour's OnDrawGizmosSelected, as the editor does for selected objects.
        /// </summary>
        public static void DrawGizmos() => All<MonoBehaviour>().ForEach(b => b.Send("OnDrawGizmosSelected"));
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // One clock serves both waits.
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public class WaitForFixedUpdate { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Here the fixed step is always 0.02 s and has no setter. In Unity, 0.02 s is only the
        /// default, and scripts may set fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode { Space, A, D, E, M, N, Q, R, S, W, Alpha1, Alpha2, UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0 }

    /// <summary>
    /// Keys are pressed and the mouse is moved by the host; a key is down in the first frame it is held.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
                before.Remove(key);
            }
        }

        internal static void NextFrame()
        {
            down = new HashSet<KeyCode>(held.Except(before));
            before.UnionWith(held);
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // The axes of Unity's defaults: A/D and the arrows, S/W and the arrows.
        public static float GetAxisRaw(string axisName) => axisName == "Horizontal"
            ? Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow)
            : Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);

        static float Axis(KeyCode key, KeyCode arrow) => held.Contains(key) || held.Contains(arrow) ? 1 : 0;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    /// <summary>
    /// The scenes of the build list are built by the host's code, index by index.
    /// </summary>
    public static class SceneManager
    {
        public static readonly List<Action> scenesInBuild = new List<Action>();
        static int active;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        public static void LoadScene(int sceneBuildIndex)
        {
            // Unity's LoadScene finishes loading in the next frame. This stub clears the scene and
            // builds the new one at once, within the call.
            Engine.Clear();
            active = sceneBuildIndex;
            scenesInBuild[sceneBuildIndex]();
        }
    }
}
