// Stand-in for the Unity engine: the player loop (lifecycle messages in Unity's order, coroutines, the
// destroy queue, queued host messages) and Time, driven by the start with a fixed frame time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// Seconds a frame advances Time by.
        public static float frameTime = 1f / 30f;

        internal static string sRoot = AppContext.BaseDirectory;
        static readonly List<GameObject> sObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<string[]> sMessages = new List<string[]>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// rootFolder holds Resources/ and StreamingAssets/ (it is also Application.dataPath).
        public static void Init(string rootFolder, string persistentDataPath)
        {
            sRoot = rootFolder;
            Application.SetPaths(rootFolder, Path.Combine(rootFolder, "StreamingAssets"), persistentDataPath);
            Resources.Clear();
        }

        /// Runs one frame: scene load, host messages, Start, Update, coroutines, animators, LateUpdate,
        /// 2D contacts, end-of-frame coroutines, then the objects destroyed this frame go.
        public static void Step()
        {
            Time.Advance(frameTime);
            SceneManagement.SceneManager.LoadPending();
            DeliverMessages();
            foreach (MonoBehaviour b in sBehaviours.ToArray())
            {
                if (b.mEnableCalled && !b.mStarted && !b.mDestroyed)
                {
                    b.mStarted = true;
                    if (Call(b, "Start", null) is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            MonoBehaviour[] behaviours = sBehaviours.ToArray();
            CallStarted(behaviours, "Update");
            RunCoroutines(false);
            Animator.TickAll();
            CallStarted(behaviours, "LateUpdate");
            // Here 2D contacts are updated once per frame, after LateUpdate, and this loop never
            // sends FixedUpdate. Unity runs FixedUpdate and its physics contact messages in the
            // fixed-step phase before Update.
            Collider2D.UpdateContacts();
            RunCoroutines(true);
            ProcessDestroyQueue();
            sBehaviours.RemoveAll(b => b.mDestroyed);
            sCoroutines.RemoveAll(c => c.mDone);
        }

        static void CallStarted(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.mStarted && b.mEnableCalled && !b.mDestroyed)
                {
                    Call(b, message, null);
                }
            }
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / frameTime - 0.001));
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// Destroys every object (with OnDisable / OnDestroy) and clears the engine's static state.
        public static void Reset()
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (!go.mDestroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            sObjects.Clear();
            sBehaviours.Clear();
            sCoroutines.Clear();
            sDestroyQueue.Clear();
            lock (sMessages)
            {
                sMessages.Clear();
            }
            Time.Reset();
            Debug.logger.logEnabled = true;
            SceneManagement.SceneManager.Clear();
            Collider2D.Clear();
            Resources.Clear();
        }

        /// Queues SendMessage(method, text) to the active object with that name, delivered at the start of
        /// the next frame. Thread-safe (the host calls it).
        public static void UnitySendMessage(string objectName, string method, string text)
        {
            lock (sMessages)
            {
                sMessages.Add(new[] { objectName, method, text });
            }
        }

        static void DeliverMessages()
        {
            string[][] messages;
            lock (sMessages)
            {
                messages = sMessages.ToArray();
                sMessages.Clear();
            }
            foreach (string[] m in messages)
            {
                GameObject go = GameObject.Find(m[0]);
                if (go == null)
                {
                    Debug.LogWarning("UnitySendMessage: no active object named " + m[0]);
                }
                else
                {
                    go.SendMessage(m[1], m[2]);
                }
            }
        }

        // ---- objects and lifecycle

        internal static void Register(GameObject go)
        {
            sObjects.Add(go);
        }

        /// Stand-in extra: every live object (the start lists the roots from it).
        public static List<GameObject> AllObjects()
        {
            sObjects.RemoveAll(go => go.mDestroyed);
            return sObjects;
        }

        /// A clone finished building: it joins the scene and wakes up if active.
        internal static void GoLive(GameObject root)
        {
            MarkLive(root);
            if (root.activeInHierarchy)
            {
                Activate(root);
            }
        }

        static void MarkLive(GameObject go)
        {
            go.mIsAsset = false;
            Register(go);
            foreach (Component c in go.mComponents)
            {
                if (c is MonoBehaviour mb)
                {
                    sBehaviours.Add(mb);
                }
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                MarkLive(go.transform.GetChild(i).gameObject);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                sBehaviours.Add(mb);
                if (mb.gameObject.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
        }

        /// Awake once, then OnEnable when enabled, while the object stays active.
        static void Wake(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (!mb.mAwoken && go.activeInHierarchy)
            {
                mb.mAwoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && mb.mAwoken && !mb.mEnableCalled && !mb.mDestroyed && go.activeInHierarchy)
            {
                mb.mEnableCalled = true;
                Call(mb, "OnEnable", null);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (enabled)
            {
                Wake(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.mEnableCalled)
            {
                mb.mEnableCalled = false;
                Call(mb, "OnDisable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy != wasActive)
            {
                if (wasActive)
                {
                    Deactivate(go);
                }
                else
                {
                    Activate(go);
                }
            }
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (c is MonoBehaviour mb && !mb.mDestroyed)
                {
                    Wake(mb);
                }
                else if (c is Animator animator)
                {
                    animator.Rebind();
                }
            }
            Transform t = go.transform;
            for (int i = 0; i < t.childCount && go.activeInHierarchy; i++)
            {
                if (t.GetChild(i).gameObject.activeInHierarchy)
                {
                    Activate(t.GetChild(i).gameObject);
                }
            }
        }

        /// OnDisable for the object and its children; their coroutines stop.
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                Deactivate(t.GetChild(i).gameObject);
            }
        }

        internal static void QueueDestroy(Object obj, float time)
        {
            sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
        }

        static void ProcessDestroyQueue()
        {
            while (true)
            {
                List<KeyValuePair<Object, float>> due = sDestroyQueue.FindAll(e => e.Value <= Time.time);
                if (due.Count == 0)
                {
                    return;
                }
                sDestroyQueue.RemoveAll(e => e.Value <= Time.time);
                foreach (KeyValuePair<Object, float> e in due)
                {
                    DestroyNow(e.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                DestroyTree(go);
                go.transform.Unlink();
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    Destroying(mb);
                }
                c.mDestroyed = true;
                c.gameObject.mComponents.Remove(c);
            }
            else
            {
                obj.mDestroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.mDestroyed)
                {
                    Destroying(mb);
                }
            }
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                DestroyTree(t.GetChild(i).gameObject);
            }
            foreach (Component c in go.mComponents)
            {
                c.mDestroyed = true;
            }
            go.mDestroyed = true;
        }

        static void Destroying(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            if (mb.mAwoken)
            {
                Call(mb, "OnDestroy", null);
            }
        }

        // ---- messages by name

        /// The instance method with that name and at most one parameter, private ones and base classes'
        /// included (the engine's own classes excepted); null when there is none.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> methods;
            if (!sMethods.TryGetValue(type, out methods))
            {
                sMethods[type] = methods = new Dictionary<string, MethodInfo>();
            }
            MethodInfo found;
            if (!methods.TryGetValue(name, out found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters);
                }
                methods[name] = found;
            }
            return found;
        }

        /// Calls the message if the behaviour has it; true when it has. Exceptions are logged, as Unity does.
        internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m != null)
            {
                Invoke(mb, m, arg);
            }
            return m != null;
        }

        static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            return m == null ? null : Invoke(mb, m, arg);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
            return null;
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner);
            co.mStack.Push(routine);
            sCoroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in sCoroutines)
            {
                if (co.mOwner == owner)
                {
                    co.mDone = true;
                }
            }
        }

        /// Resumes the routine until it yields something to wait for; a yielded IEnumerator runs nested.
        static void Advance(Coroutine co)
        {
            while (!co.mDone)
            {
                IEnumerator top = co.mStack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.mDone = true;
                    return;
                }
                if (!more)
                {
                    co.mStack.Pop();
                    if (co.mStack.Count == 0)
                    {
                        co.mDone = true;
                        // A routine waiting on this one goes on in the same frame.
                        Coroutine waiting = sCoroutines.Find(w => w.mWait == co && !w.mDone);
                        if (waiting != null && waiting.mFrame < Time.frameCount)
                        {
                            Advance(waiting);
                        }
                    }
                    continue;
                }
                object wait = top.Current;
                if (wait is IEnumerator nested && !(wait is CustomYieldInstruction))
                {
                    co.mStack.Push(nested);
                    continue;
                }
                co.mWait = wait;
                co.mFrame = Time.frameCount;
                co.mResumeAt = wait is WaitForSeconds w ? Time.time + w.mSeconds : 0f;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (co.mDone)
                {
                    continue;
                }
                if (Object.IsNull(co.mOwner) || !co.mOwner.gameObject.activeInHierarchy)
                {
                    co.mDone = true;
                }
                else if (Ready(co, endOfFrame))
                {
                    Advance(co);
                }
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object wait = co.mWait;
            // Nothing is drawn here, so end of frame comes right after LateUpdate and the 2D
            // contacts. Unity resumes WaitForEndOfFrame only after the frame is rendered.
            if (wait is WaitForEndOfFrame || endOfFrame)
            {
                return wait is WaitForEndOfFrame && endOfFrame;
            }
            return co.mFrame < Time.frameCount && (wait is WaitForSeconds ? Time.time >= co.mResumeAt
                : wait is Coroutine other ? other.mDone
                : wait is CustomYieldInstruction custom ? !custom.keepWaiting
                : !(wait is AsyncOperation op) || op.isDone);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        /// <summary>
        /// Each Step adds the fixed frameTime, not measured wall time. Unlike Unity's
        /// maximumDeltaTime cap, nothing limits deltaTime when frameTime is set large.
        /// </summary>
        internal static void Advance(float frameTime)
        {
            frameCount++;
            deltaTime = frameTime * timeScale;
            time += deltaTime;
            // This is the sum of the unscaled frame steps, not wall-clock time as in Unity. Like
            // Unity's, it ignores timeScale.
            realtimeSinceStartup += frameTime;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// Yielding one waits while keepWaiting is true.
    public abstract class CustomYieldInstruction
    {
        /// <summary>
        /// Unity's CustomYieldInstruction also implements IEnumerator, with MoveNext returning
        /// keepWaiting. This one does not, so the engine loop polls keepWaiting directly.
        /// </summary>
        public abstract bool keepWaiting { get; }
    }

    /// Yielding one waits until isDone. Subclasses that finish by themselves override isDone.
    public class AsyncOperation : YieldInstruction
    {
        internal bool mDone;

        public virtual bool isDone { get { return mDone; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWait;
        internal int mFrame;
        internal float mResumeAt;
        internal bool mDone;

        internal Coroutine(MonoBehaviour owner)
        {
            mOwner = owner;
        }
    }
}
