// Stand-in for UnityEngine.Collider2D and BoxCollider2D (Unity's 2D physics module): the collider's world
// bounds; there is no physics simulation here.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        public bool isTrigger { get; set; }

        // The shape in the collider's local space (a point at the offset for a bare collider).
        internal virtual Rect LocalShape => new Rect(offset, Vector2.zero);

        // The world-space box around the shape, at the transform's depth.
        public Bounds bounds
        {
            get
            {
                Rect shape = LocalShape;
                Vector3 first = transform.TransformPoint(new Vector3(shape.xMin, shape.yMin, 0f));
                var world = new Bounds(first, Vector3.zero);
                world.Encapsulate(transform.TransformPoint(new Vector3(shape.xMax, shape.yMin, 0f)));
                world.Encapsulate(transform.TransformPoint(new Vector3(shape.xMin, shape.yMax, 0f)));
                world.Encapsulate(transform.TransformPoint(new Vector3(shape.xMax, shape.yMax, 0f)));
                return world;
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Rect LocalShape => new Rect(offset - size * 0.5f, size);
    }
}
