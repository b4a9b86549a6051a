// Stand-in for the Unity engine's built-in components: sound (silent), animation (records the clip
// played), and 2D trigger colliders tested by Engine's physics step.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public enum AudioRolloffMode { Logarithmic }

    /// <summary>Plays nothing; keeps the settings and whether it is playing.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Has no animation data: Play records the clip's name.</summary>
    public sealed class Animation : Behaviour
    {
        public string played;
        public bool Play(string animation)
        {
            played = animation;
            return true;
        }
    }

    public sealed class Rigidbody2D : Component { }

    public abstract class Collider2D : Behaviour
    {
        /// <summary>Where the collider is in world space: a circle when r is above zero, else a box of
        /// half sizes w and h.</summary>
        internal struct Shape { internal float x, y, w, h, r; }

        internal abstract Shape Measure();

        internal static bool Overlap(Shape a, Shape b)
        {
            if (a.r <= 0f && b.r > 0f) return Overlap(b, a);
            float dx = Math.Abs(a.x - b.x), dy = Math.Abs(a.y - b.y);
            if (a.r > 0f && b.r > 0f) return dx * dx + dy * dy < (a.r + b.r) * (a.r + b.r);
            if (a.r <= 0f) return dx < a.w + b.w && dy < a.h + b.h;
            dx = Math.Max(dx - b.w, 0f);
            dy = Math.Max(dy - b.h, 0f);
            return dx * dx + dy * dy < a.r * a.r;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Shape Measure()
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            return new Shape { x = p.x, y = p.y, w = Math.Abs(size.x * s.x) / 2, h = Math.Abs(size.y * s.y) / 2 };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape Measure()
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            return new Shape { x = p.x, y = p.y, r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
        }
    }

    /// <summary>The 3D box that NGUI buttons carry; nothing tests it.</summary>
    public sealed class BoxCollider : Behaviour { }
}
