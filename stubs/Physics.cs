// Stand-in for Unity's 2D physics: box colliders, rigid bodies that move at once, and Linecast
// against enabled solid colliders on the mask's layers.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 size = Vector2.one;

        internal Vector2 center => transform.position;

        internal bool Overlaps(Collider2D other) =>
            Math.Abs(center.x - other.center.x) < (size.x + other.size.x) / 2 &&
            Math.Abs(center.y - other.center.y) < (size.y + other.size.y) / 2;
    }

    public class BoxCollider2D : Collider2D { }

    public class Rigidbody2D : Component
    {
        public Vector2 position => transform.position;

        public void MovePosition(Vector2 position) => transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Transform transform => collider?.transform;
        public float fraction;
    }

    public static class Physics2D
    {
        /// <summary>The nearest enabled solid collider on the mask's layers whose inside the segment crosses.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            var hit = new RaycastHit2D { fraction = float.MaxValue };
            // Skips trigger colliders, where Unity's Linecast hits them too while
            // Physics2D.queriesHitTriggers keeps its default of true.
            foreach (var c in Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
                         .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && !c.isTrigger).ToList())
            {
                float? t = Cross(start, end, c.center - c.size * 0.5f, c.center + c.size * 0.5f);
                if (t.HasValue && t.Value < hit.fraction) hit = new RaycastHit2D { collider = c, fraction = t.Value };
            }
            if (hit.collider == null) hit.fraction = 0;
            return hit;
        }

        static float? Cross(Vector2 p, Vector2 q, Vector2 min, Vector2 max)
        {
            float enter = 0, exit = 1;
            float[] from = { p.x, p.y }, delta = { q.x - p.x, q.y - p.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (delta[axis] == 0)
                {
                    if (from[axis] <= lo[axis] || from[axis] >= hi[axis]) return null;
                    continue;
                }
                float t1 = (lo[axis] - from[axis]) / delta[axis], t2 = (hi[axis] - from[axis]) / delta[axis];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter < exit ? enter : (float?)null;
        }
    }
}
