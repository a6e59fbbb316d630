// Stand-in for the engine's built-in components: no part of the game. They hold the state the
// scripts read and write; nothing is drawn.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
    }

    // Every sprite here is a blank 1x1 placeholder
    public class Sprite : Object
    {
        public Bounds bounds { get { return new Bounds { size = new Vector3(1, 1, 0) }; } }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        // The first live enabled camera
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class RenderTexture : Object
    {
    }
}
