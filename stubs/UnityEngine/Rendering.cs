// Stand-in for the Unity engine's rendering types (Renderer, SpriteRenderer, Sprite, Texture, Camera);
// not the real engine. Values are held, nothing is drawn.
using System;

namespace UnityEngine
{
    public enum SpriteDrawMode { Sliced = 1 }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";

        /// <summary>
        /// This is always a zero-size box at the transform position; in Unity, a renderer's bounds
        /// cover what it draws.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public Vector2 size = new Vector2(1, 1);
        public SpriteDrawMode drawMode;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height) { }

        /// <summary>Accepts any bytes; the texture stays blank.</summary>
        public bool LoadImage(byte[] data) { return true; }
    }

    public class Sprite : Object
    {
        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture, rect and pivot are ignored and a blank sprite is returned; Unity builds
            // the sprite from that region of the texture.
            return new Sprite();
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float aspect = (float)Screen.width / Screen.height;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>The first active enabled scene camera tagged "MainCamera", else the first active enabled one.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in EngineLoop.sObjects) {
                    Camera c = go.GetComponent<Camera>();
                    if (c == null || !c.isActiveAndEnabled) continue;
                    if (go.CompareTag("MainCamera")) return c;
                    // Unity gives null when no enabled camera is tagged MainCamera; this stub
                    // instead falls back to the first active enabled camera it meets.
                    if (first == null) first = c;
                }
                return first;
            }
        }

        /// <summary>Orthographic view centred on the camera; screen (0,0) is the bottom-left corner.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                c.x + (position.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (position.y / pixelHeight - 0.5f) * 2f * orthographicSize,
                c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                ((position.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth,
                ((position.y - c.y) / (2f * orthographicSize) + 0.5f) * pixelHeight,
                position.z - c.z);
        }
    }
}
