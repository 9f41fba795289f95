// A stand-in for Unity's engine, not Unity: 2D box colliders, layers and the three queries the
// game makes. Only colliders of active, living objects count.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        internal abstract void GetBox(out Vector2 min, out Vector2 max);

        internal bool Contains(Vector2 point)
        {
            GetBox(out Vector2 min, out Vector2 max);
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector3 scale = transform.lossyScale, position = transform.position;
            var half = new Vector2(Math.Abs(size.x * scale.x) / 2, Math.Abs(size.y * scale.y) / 2);
            var center = new Vector2(position.x + offset.x * scale.x, position.y + offset.y * scale.y);
            min = center - half;
            max = center + half;
        }
    }

    /// <summary>
    /// The hit holds only point and collider; Unity's RaycastHit2D also gives normal, distance and
    /// fraction.
    /// </summary>
    public struct RaycastHit2D
    {
        public Vector2 point;
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        /// <summary>Stand-in only: the layers' names, as a project's tag manager holds them; the host names the user layers.</summary>
        public static readonly string[] Names = new string[32];

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        /// <summary>
        /// Built-in layers have no names here, so NameToLayer("Default") gives -1, where Unity
        /// gives 0.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);
    }

    public static class Physics2D
    {
        static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0);

        /// <summary>
        /// Every layer is searched here, while Unity's OverlapPointAll without a mask skips the
        /// Ignore Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapPointAll(Vector2 point) => Colliders(~0).Where(c => c.Contains(point)).ToArray();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => Colliders(layerMask).FirstOrDefault(c => c.Contains(point));

        /// <summary>The first collider that the segment from start to end enters, and where.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (Collider2D c in Colliders(layerMask))
            {
                c.GetBox(out Vector2 min, out Vector2 max);
                float enter = 0, exit = 1;
                if (Clip(start.x, end.x - start.x, min.x, max.x, ref enter, ref exit) && Clip(start.y, end.y - start.y, min.y, max.y, ref enter, ref exit) && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                    hit.point = start + (end - start) * enter;
                }
            }
            return hit;
        }

        static bool Clip(float from, float delta, float min, float max, ref float enter, ref float exit)
        {
            if (delta == 0)
                return from >= min && from <= max;
            float a = (min - from) / delta, b = (max - from) / delta;
            enter = Math.Max(enter, Math.Min(a, b));
            exit = Math.Min(exit, Math.Max(a, b));
            return enter <= exit;
        }
    }
}
