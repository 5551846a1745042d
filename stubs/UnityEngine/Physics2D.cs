// Stand-in for the Unity engine: 2D colliders as axis-aligned boxes. Each frame the overlaps between
// enabled colliders on active objects become contacts: OnCollisionEnter2D / OnCollisionExit2D go to both
// objects' behaviours (by name, as Unity sends them). No rigidbody simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// UpdateContacts builds contacts each frame from world boxes given by GetBox. Overlapping
    /// pairs from different objects are keyed by both instance ids, and pairs that are new or gone
    /// since the last frame's sContacts get Enter or Exit messages.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        static Dictionary<long, Collider2D[]> sContacts = new Dictionary<long, Collider2D[]>();

        /// World-space box (center, half size); rotation is ignored.
        internal virtual void GetBox(out Vector2 center, out Vector2 extents)
        {
            center = transform.TransformPoint(offset);
            extents = Vector2.zero;
        }

        internal static void Clear()
        {
            sContacts.Clear();
        }

        internal static void UpdateContacts()
        {
            var colliders = new List<Collider2D>();
            foreach (GameObject go in EngineLoop.AllObjects().ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Collider2D c in go.GetComponents<Collider2D>())
                    {
                        if (c.enabled)
                        {
                            colliders.Add(c);
                        }
                    }
                }
            }
            var centers = new Vector2[colliders.Count];
            var extents = new Vector2[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                colliders[i].GetBox(out centers[i], out extents[i]);
            }
            var now = new Dictionary<long, Collider2D[]>();
            var entered = new List<Collider2D[]>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // Unlike Unity, no Rigidbody2D is needed for a contact, and pairs that stay in
                    // contact get no OnCollisionStay2D.
                    if (colliders[i].gameObject != colliders[j].gameObject
                        && Math.Abs(centers[i].x - centers[j].x) < extents[i].x + extents[j].x
                        && Math.Abs(centers[i].y - centers[j].y) < extents[i].y + extents[j].y)
                    {
                        var pair = new[] { colliders[i], colliders[j] };
                        long key = Key(pair[0], pair[1]);
                        now[key] = pair;
                        if (!sContacts.ContainsKey(key))
                        {
                            entered.Add(pair);
                        }
                    }
                }
            }
            var exited = new List<Collider2D[]>();
            foreach (KeyValuePair<long, Collider2D[]> e in sContacts)
            {
                if (!now.ContainsKey(e.Key))
                {
                    exited.Add(e.Value);
                }
            }
            sContacts = now;
            foreach (Collider2D[] pair in entered)
            {
                Send(pair[0], pair[1], "OnCollisionEnter2D");
                Send(pair[1], pair[0], "OnCollisionEnter2D");
            }
            foreach (Collider2D[] pair in exited)
            {
                Send(pair[0], pair[1], "OnCollisionExit2D");
                Send(pair[1], pair[0], "OnCollisionExit2D");
            }
        }

        static long Key(Collider2D a, Collider2D b)
        {
            return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
        }

        static void Send(Collider2D self, Collider2D other, string message)
        {
            if (IsNull(self) || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            var collision = new Collision2D(other, self);
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
            {
                EngineLoop.CallMessage(mb, message, collision);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void GetBox(out Vector2 center, out Vector2 extents)
        {
            center = transform.TransformPoint(offset);
            Vector3 scale = transform.lossyScale;
            extents = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) * 0.5f;
        }
    }

    /// A contact as one object sees it: collider is the other one.
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Collider2D otherCollider)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }

        public GameObject gameObject { get { return collider.mGameObject; } }
    }
}
