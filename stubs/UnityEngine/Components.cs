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
        private float mTime;
        private bool mPlaying;

        public bool loop;
        public bool isPlaying { get { return mPlaying; } }
        public MainModule main { get { return new MainModule(this); } }

        public void Play() { mPlaying = true; mTime = 0; }
        public void Stop() { mPlaying = false; }

        /// <summary>A system that does not loop stops when its duration and particle lifetime are over.</summary>
        internal override void OnEngineFrame()
        {
            if (!mPlaying || loop) return;
            mTime += Time.deltaTime;
            if (mTime >= mDuration + mStartLifetime.constantMax) mPlaying = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem mSystem;

            internal MainModule(ParticleSystem system) { mSystem = system; }

            public float duration { get { return mSystem.mDuration; } set { mSystem.mDuration = value; } }
            public MinMaxCurve startLifetime { get { return mSystem.mStartLifetime; } set { mSystem.mStartLifetime = value; } }
            public bool loop { get { return mSystem.loop; } set { mSystem.loop = value; } }
        }

        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant) { constantMin = constant; constantMax = constant; }

            public float constant { get { return constantMax; } set { constantMin = value; constantMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public float referencePixelsPerUnit = 100f;
        public float scaleFactor = 1f;
        public RenderMode renderMode;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool overrideSorting;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class AudioClip : Object
    {
        public float length;

        public AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool mute;
        private float mTime;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; mTime = 0; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        /// <summary>A clip that does not loop stops when its length has passed.</summary>
        internal override void OnEngineFrame()
        {
            if (!isPlaying || loop) return;
            mTime += Time.deltaTime;
            if (clip == null || mTime >= clip.length) isPlaying = false;
        }
    }
}
