// Stand-in for the Unity engine: UnityEvent with persistent (serialized) calls and runtime listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// A call wired in a scene or prefab: a method on target called by name. argument (string, bool,
    /// float or int text) is passed to a one-parameter method; null means no fixed argument, so the
    /// event's own argument is passed when the method takes it.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;

        public PersistentCall()
        {
        }

        public PersistentCall(Object target, string methodName, string argument)
        {
            this.target = target;
            this.methodName = methodName;
            this.argument = argument;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> mListeners;

        public void AddPersistentListener(Object target, string methodName, string argument)
        {
            persistentCalls.Add(new PersistentCall(target, methodName, argument));
        }

        /// Removes the runtime listeners only; persistent calls stay, as in Unity.
        public void RemoveAllListeners()
        {
            mListeners = null;
        }

        protected void AddDelegate(Delegate call)
        {
            if (mListeners == null)
            {
                mListeners = new List<Delegate>();
            }
            mListeners.Add(call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            if (mListeners != null)
            {
                mListeners.RemoveAll(d => d.Equals(call));
            }
        }

        /// Persistent calls first, then a snapshot of the runtime listeners.
        protected Delegate[] InvokePersistent(object[] args)
        {
            if (persistentCalls != null)
            {
                foreach (PersistentCall call in persistentCalls.ToArray())
                {
                    Call(call, args);
                }
            }
            return mListeners == null ? new Delegate[0] : mListeners.ToArray();
        }

        /// <summary>
        /// Each call's method is looked up by name and reflection every time it is invoked, and
        /// which overload runs follows the runtime argument and whether fixed text is present.
        /// Unity does it differently: it keeps each persistent call's listener mode (void,
        /// event-defined, or a fixed argument type) as it was serialized and resolves the method by
        /// that mode.
        /// </summary>
        static void Call(PersistentCall call, object[] args)
        {
            if (call.target == null || string.IsNullOrEmpty(call.methodName))
            {
                return;
            }
            MethodInfo none = null, dynamic = null, fixedArg = null;
            for (Type t = call.target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != call.methodName)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && none == null)
                    {
                        none = m;
                    }
                    else if (ps.Length == 1 && args.Length == 1 && dynamic == null && ps[0].ParameterType.IsInstanceOfType(args[0]))
                    {
                        dynamic = m;
                    }
                    else if (ps.Length == 1 && fixedArg == null && (ps[0].ParameterType == typeof(string) || ps[0].ParameterType == typeof(bool)
                        || ps[0].ParameterType == typeof(float) || ps[0].ParameterType == typeof(int)))
                    {
                        fixedArg = m;
                    }
                }
            }
            MethodInfo method;
            object[] values;
            if (call.argument != null && fixedArg != null)
            {
                method = fixedArg;
                // The fixed argument is stored as text and converted with the invariant culture on
                // every call, so text that does not parse throws FormatException. Unity instead
                // stores the fixed argument already typed, in an argument cache.
                values = new object[] { Convert.ChangeType(call.argument, fixedArg.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            }
            else if (call.argument == null && dynamic != null)
            {
                method = dynamic;
                values = args;
            }
            else
            {
                method = none;
                values = new object[0];
            }
            if (method == null)
            {
                Debug.Log("UnityEvent: no method " + call.methodName + " on " + call.target.GetType().Name);
                return;
            }
            try
            {
                method.Invoke(call.target, values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in InvokePersistent(new object[0]))
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in InvokePersistent(new object[] { arg0 }))
            {
                call(arg0);
            }
        }
    }
}
