// Stand-in for the Unity engine's colliders, particle systems, canvases and audio components;
// not the real engine. Values are held; nothing collides, draws or sounds.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        protected virtual Vector2 localSize { get { return Vector2.zero; } }

        /// <summary>Centre: position + offset; size: the shape's size times the absolute lossy scale, z 0.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = localSize;
                // The offset is added without scale or rotation, and rotation is ignored for the
                // size, unlike Unity, which places the offset through the transform and bounds the
                // rotated shape.
                return new Bounds(transform.position + new Vector3(offset.x, offset.y, 0),
                    new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        protected override Vector2 localSize { get { return size; } }
    }

    public class ParticleSystem : Component
    {
        private float mDuration = 1f;
        private MinMaxCurve mStartLifetime = 1f;

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            private readonly ParticleSystem mSystem;

            internal MainModule(ParticleSystem system) { mSystem = system; }

            public float duration { get { return mSystem.mDuration; } set { mSystem.mDuration = value; } }
            public MinMaxCurve startLifetime { get { return mSystem.mStartLifetime; } set { mSystem.mStartLifetime = value; } }
        }

        public struct MinMaxCurve
        {
            public float constantMax;

            public MinMaxCurve(float constant) { constantMax = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    public class Canvas : Behaviour
    {
        public float referencePixelsPerUnit = 100f;
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        /// <summary>
        /// Play and Stop do nothing in this stub, unlike Unity, where they start and halt playback
        /// of the clip.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }
}
