// Stand-in for the engine's 2D physics queries: no part of the game. Box and ray casts over the
// enabled BoxCollider2D of live objects; the angle is always 0 here. No simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point;
        public float distance;
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // Every collider on a layer in layerMask that the box touches while it moves from origin
        // along direction for distance, nearest first; touching counts
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            var step = direction.normalized;
            var half = size * 0.5f;
            var hits = new List<RaycastHit2D>();
            foreach (var go in Engine.objects)
            {
                var box = go.GetComponent<BoxCollider2D>();
                if (box == null || !box.enabled || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                var centre = (Vector2)go.transform.position + box.offset;
                var boxHalf = box.size * 0.5f;
                // The travel while the moving box overlaps the collider on both axes
                float enter = 0;
                float exit = distance;
                if (!Overlap(origin.x, step.x, centre.x, half.x + boxHalf.x, ref enter, ref exit)
                    || !Overlap(origin.y, step.y, centre.y, half.y + boxHalf.y, ref enter, ref exit))
                {
                    continue;
                }
                // The point is the centre of where the moved box meets the collider
                var moved = origin + step * enter;
                var point = new Vector2(Middle(moved.x, half.x, centre.x, boxHalf.x), Middle(moved.y, half.y, centre.y, boxHalf.y));
                hits.Add(new RaycastHit2D { point = point, distance = enter, collider = box });
            }
            return hits.OrderBy(hit => hit.distance).ToArray();
        }

        // A box cast of size zero
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return BoxCastAll(origin, Vector2.zero, 0, direction, distance, layerMask);
        }

        // The nearest hit, or one whose collider is null
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        // Narrows [enter, exit] to the travel at which the two spans overlap on one axis
        private static bool Overlap(float origin, float step, float centre, float reach, ref float enter, ref float exit)
        {
            if (step == 0)
            {
                return Math.Abs(origin - centre) <= reach;
            }
            var t1 = (centre - reach - origin) / step;
            var t2 = (centre + reach - origin) / step;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        private static float Middle(float a, float aHalf, float b, float bHalf)
        {
            return (Math.Max(a - aHalf, b - bHalf) + Math.Min(a + aHalf, b + bHalf)) * 0.5f;
        }
    }
}
