// Stand-in for the Unity engine: renderers, assets, audio, particles and animation. Nothing is drawn or
// heard; they keep the values the game sets. Animator and Animation play the clips that a scene declares
// and, after a clip's length, call the animation events declared on it (methods of the object's scripts).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, isAsset = true };
    }
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal Texture2D() { }
    }
    public class Material : Object { }
    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public float scaleFactor = 1;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectOfType<Camera>();
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void UnPause() => playing = clip != null;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMax;
        }
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emitting; set => system.emitting = value; }
            public MinMaxCurve rate { get => system.rate; set => system.rate = value; }
        }
        MinMaxCurve rate;
        bool playing, emitting = true;
        public Color startColor = Color.white;
        public int maxParticles = 1000;
        public bool loop = true;
        public EmissionModule emission => new EmissionModule { system = this };
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public bool IsAlive() => playing;
    }

    /// <summary>A clip of a scene: its length and the animation events that it fires at its end.</summary>
    public class Clip
    {
        public float length;
        public string[] events;
    }

    public class Animator : Behaviour
    {
        /// <summary>Clips by state name, declared by the scene.</summary>
        public Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        /// <summary>The state played when the animator is enabled.</summary>
        public string defaultState;
        [NonSerialized] internal string current;
        [NonSerialized] internal float endAt = -1;

        /// <summary>Stand-in control: declares a clip and the events it fires at its end.</summary>
        public Animator Declare(string state, float length, params string[] events)
        {
            clips[state] = new Clip { length = length, events = events };
            return this;
        }

        public void Play(string stateName) => Play(stateName, 0, 0);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            current = stateName;
            endAt = clips.TryGetValue(stateName, out var c) ? Engine.time + c.length * (1 - normalizedTime) : -1;
            Animations.Watch(this);
        }

        internal override void Enabled()
        {
            if (defaultState != null) Play(defaultState);
        }

        internal void Step()
        {
            if (endAt < 0 || Engine.time < endAt || !isActiveAndEnabled) return;
            endAt = -1;
            foreach (var e in clips[current].events) Engine.SendMessage(gameObject, e);
        }
    }

    public class Animation : Behaviour
    {
        public Clip clip = new Clip { length = 0, events = new string[0] };
        [NonSerialized] internal float endAt = -1;
        public bool isPlaying => endAt >= 0;
        public void Play()
        {
            endAt = Engine.time + clip.length;
            Animations.Watch(this);
        }
        public void Stop() => endAt = -1;

        internal void Step()
        {
            if (endAt < 0 || Engine.time < endAt || !isActiveAndEnabled) return;
            endAt = -1;
            foreach (var e in clip.events) Engine.SendMessage(gameObject, e);
        }
    }

    static class Animations
    {
        static readonly List<Behaviour> playing = new List<Behaviour>();
        static Animations()
        {
            Engine.Tick += () =>
            {
                foreach (var b in playing.ToList())
                {
                    if (b.destroyed) { playing.Remove(b); continue; }
                    if (b is Animator a) a.Step(); else ((Animation)b).Step();
                }
            };
            Engine.Resetting += () => playing.Clear();
        }
        public static void Watch(Behaviour b)
        {
            if (!playing.Contains(b)) playing.Add(b);
        }
    }

    public class ScriptableObject : Object { }

    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public FontStyle fontStyle;
        public int fontSize;
        public TextAnchor alignment;
    }
}
