// Stand-in for the game engine's UnityEngine API: plain 2D physics (velocity, box triggers, point raycast),
// touch input, the camera.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal virtual bool Contains(Vector2 p) { return false; }
        internal virtual bool Overlaps(Collider2D other) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// Bounds come from position, offset and size only, unlike Unity, which scales the box by
        /// the transform's scale and turns it with its rotation.
        /// </summary>
        Vector2 Min { get { return (Vector2)transform.position + offset - size * 0.5f; } }
        Vector2 Max { get { return (Vector2)transform.position + offset + size * 0.5f; } }

        internal override bool Contains(Vector2 p)
        {
            Vector2 min = Min, max = Max;
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        }

        internal override bool Overlaps(Collider2D other)
        {
            BoxCollider2D b = other as BoxCollider2D;
            if (b == null)
            {
                return false;
            }
            Vector2 min = Min, max = Max, bMin = b.Min, bMax = b.Max;
            return min.x < bMax.x && bMin.x < max.x && min.y < bMax.y && bMin.y < max.y;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        // The engine's "Ignore Raycast" layer.
        const int IgnoreRaycastLayer = 2;
        static Dictionary<long, (Collider2D a, Collider2D b)> touching = new Dictionary<long, (Collider2D, Collider2D)>();
        static HashSet<long> ignored = new HashSet<long>();

        static long Key(Collider2D a, Collider2D b)
        {
            return a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            long key = Key(collider1, collider2);
            if (ignore)
            {
                ignored.Add(key);
                touching.Remove(key);
            }
            else
            {
                ignored.Remove(key);
            }
        }

        // Only point queries: the collider under origin (a zero direction, as the game asks).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (Collider2D c in Live())
            {
                if (c.gameObject.layer != IgnoreRaycastLayer && c.Contains(origin))
                {
                    return new RaycastHit2D { collider = c };
                }
            }
            return new RaycastHit2D();
        }

        static List<Collider2D> Live()
        {
            List<Collider2D> live = new List<Collider2D>();
            foreach (Component c in Host.components)
            {
                if (c is Collider2D && ((Collider2D)c).isActiveAndEnabled)
                {
                    live.Add((Collider2D)c);
                }
            }
            return live;
        }

        internal static void Step(float dt)
        {
            foreach (Component c in Host.components.ToArray())
            {
                Rigidbody2D rb = c as Rigidbody2D;
                if (rb != null && rb.gameObject.activeInHierarchy)
                {
                    // Velocity is applied as it is, with no gravity, mass or drag, unlike Unity,
                    // where a dynamic body falls under gravity by default.
                    rb.transform.position += (Vector3)(rb.velocity * dt);
                }
            }
            List<Collider2D> live = Live();
            Dictionary<long, (Collider2D a, Collider2D b)> now = new Dictionary<long, (Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    long key = Key(live[i], live[j]);
                    // Any overlapping pair of enabled colliders gets trigger messages here, with
                    // no isTrigger flag or Rigidbody2D needed, whereas Unity wants a trigger and a
                    // Rigidbody2D in the pair; OnTriggerStay2D is never sent.
                    if (!ignored.Contains(key) && live[i].Overlaps(live[j]))
                    {
                        now[key] = (live[i], live[j]);
                    }
                }
            }
            Dictionary<long, (Collider2D a, Collider2D b)> before = touching;
            touching = now;
            foreach (KeyValuePair<long, (Collider2D a, Collider2D b)> p in before)
            {
                if (!now.ContainsKey(p.Key))
                {
                    Tell(p.Value.a, "OnTriggerExit2D", p.Value.b);
                    Tell(p.Value.b, "OnTriggerExit2D", p.Value.a);
                }
            }
            foreach (KeyValuePair<long, (Collider2D a, Collider2D b)> p in now)
            {
                if (!before.ContainsKey(p.Key))
                {
                    Tell(p.Value.a, "OnTriggerEnter2D", p.Value.b);
                    Tell(p.Value.b, "OnTriggerEnter2D", p.Value.a);
                }
            }
        }

        static void Tell(Collider2D to, string message, Collider2D other)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in to.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Life.Send(c, message, other);
                }
            }
        }

        internal static void Clear()
        {
            touching.Clear();
            ignored.Clear();
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount { get { return Host.touches.Count; } }

        public static Touch GetTouch(int index)
        {
            return Host.touches[index];
        }
    }

    public enum KeyCode
    {
        None = 0,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// ScreenToWorldPoint below projects orthographically even when this is false, where Unity
        /// projects in perspective.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (Component c in Host.components)
                {
                    if (c is Camera && ((Camera)c).isActiveAndEnabled && c.tag == "MainCamera")
                    {
                        return (Camera)c;
                    }
                }
                return null;
            }
        }

        // Orthographic projection over the whole screen (pixels, origin bottom-left).
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 at = transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(at.x + (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
                at.y + (position.y / Screen.height * 2f - 1f) * orthographicSize, at.z + position.z);
        }
    }
}
