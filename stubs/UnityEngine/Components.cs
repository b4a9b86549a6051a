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

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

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
        internal Vector3 Center => transform.position;
        internal Vector3 Scale => transform.lossyScale;

        internal bool Overlaps(Collider2D other)
        {
            if (this is CircleCollider2D c) return c.Touches(other);
            if (other is CircleCollider2D oc) return oc.Touches(this);
            var a = (BoxCollider2D)this;
            var b = (BoxCollider2D)other;
            return Math.Abs(a.Center.x - b.Center.x) * 2 < a.Width + b.Width && Math.Abs(a.Center.y - b.Center.y) * 2 < a.Height + b.Height;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        internal float Width => Math.Abs(size.x * Scale.x);
        internal float Height => Math.Abs(size.y * Scale.y);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        float Radius => radius * Math.Max(Math.Abs(Scale.x), Math.Abs(Scale.y));

        internal bool Touches(Collider2D other)
        {
            Vector3 d = other.Center - Center;
            if (other is CircleCollider2D c) return d.magnitude < Radius + c.Radius;
            var box = (BoxCollider2D)other;
            float dx = Math.Max(Math.Abs(d.x) - box.Width / 2, 0f), dy = Math.Max(Math.Abs(d.y) - box.Height / 2, 0f);
            return dx * dx + dy * dy < Radius * Radius;
        }
    }

    /// <summary>The 3D box that NGUI buttons carry; nothing tests it.</summary>
    public sealed class BoxCollider : Behaviour { }
}
