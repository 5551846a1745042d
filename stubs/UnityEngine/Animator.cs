// Stand-in for the Unity engine: Animator without curves. Play records the state; a state's length, end
// event and next state come from the prefab description (Animator.states).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// Stand-in extra: one animation state. When length seconds have played, endEvent (a method name) is sent
        /// with SendMessage and the animator moves on to next (next == name loops; none stays at the end).
        /// interactable, when 0 or 1, is what the state's clip sets on the object's Selectables (-1: untouched).
        [Serializable]
        public class State
        {
            public string name;
            public float length;
            public string endEvent;
            public string next;
            public int interactable = -1;
        }

        /// Stand-in extra: the states; the first is the default state, entered when the object is activated.
        public List<State> states = new List<State>();
        public float speed = 1f;
        [NonSerialized] State mCurrent;
        [NonSerialized] float mTime;
        [NonSerialized] bool mEnded;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        /// normalizedTime sets the time into the state; left out, a state already playing goes on.
        public void Play(string stateName, int layer, float normalizedTime = float.NegativeInfinity)
        {
            State state = states.Find(s => s.name == stateName) ?? new State { name = stateName };
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (mCurrent != null && mCurrent.name == stateName)
                {
                    return;
                }
                normalizedTime = 0f;
            }
            Enter(state, normalizedTime * state.length);
        }

        void Enter(State state, float time)
        {
            mCurrent = state;
            mTime = time;
            mEnded = false;
            if (state.interactable >= 0)
            {
                foreach (UI.Selectable selectable in gameObject.GetComponents<UI.Selectable>())
                {
                    selectable.interactable = state.interactable == 1;
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = mCurrent ?? new State { name = string.Empty };
            return new AnimatorStateInfo(s.name, s.length > 0 ? mTime / s.length : 0f, s.length);
        }

        /// Back to the default state, as on activation.
        internal void Rebind()
        {
            if (states.Count > 0)
            {
                Enter(states[0], 0f);
            }
        }

        internal static void TickAll()
        {
            foreach (GameObject go in EngineLoop.AllObjects().ToArray())
            {
                foreach (Animator a in go.GetComponents<Animator>())
                {
                    if (a.enabled && go.activeInHierarchy)
                    {
                        a.Tick(Time.deltaTime * a.speed);
                    }
                }
            }
        }

        void Tick(float dt)
        {
            if (mCurrent == null || mEnded || mCurrent.length <= 0)
            {
                return;
            }
            mTime += dt;
            if (mTime < mCurrent.length)
            {
                return;
            }
            State ended = mCurrent;
            mEnded = true;
            if (!string.IsNullOrEmpty(ended.next))
            {
                Enter(states.Find(s => s.name == ended.next) ?? new State { name = ended.next }, 0f);
            }
            if (!string.IsNullOrEmpty(ended.endEvent))
            {
                gameObject.SendMessage(ended.endEvent);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string mName;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            mName = name;
            shortNameHash = Animator.StringToHash(name);
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public int shortNameHash { get; }
        public float normalizedTime { get; }
        public float length { get; }

        public bool IsName(string name)
        {
            return name == mName;
        }
    }
}
