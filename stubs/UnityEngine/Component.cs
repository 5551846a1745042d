// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (lifecycle state, coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Component forwards name, tag, transform, component lookup and SendMessage to the GameObject
    /// held in mGameObject; in this stub, Behaviour and MonoBehaviour pass enable changes and
    /// coroutines on to EngineLoop rather than to a native engine loop.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }

        public Transform transform { get { return mGameObject.transform; } }

        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            return mGameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            mGameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled != value)
                {
                    mEnabled = value;
                    if (this is MonoBehaviour mb && mGameObject != null && mGameObject.activeInHierarchy)
                    {
                        EngineLoop.EnabledChanged(mb, value);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mEnableCalled;
        [NonSerialized] internal bool mStarted;

        /// Runs the routine up to its first yield now, then once per frame as its yields allow. Returns null
        /// (and logs an error) when the object is inactive, as Unity does.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.mDone = true;
            }
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
