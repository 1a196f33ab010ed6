// Stand-in for Unity: Animator (keeps its parameters), legacy Animation (keeps which clip plays and for how long), AnimationCurve. Nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    /// <summary>Parameters are kept by name; a trigger is a bool that stays set until ResetTrigger, as no state machine consumes it.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>Unity initializes an Animator while its object is active and the component enabled.</summary>
        public bool isInitialized { get { return isActiveAndEnabled; } }

        /// <summary>
        /// Any name is stored here, and a bool, a float and an int may share one name. Unity's
        /// Animator knows only the parameters of its controller, each with one type, and logs a
        /// warning for a name it does not have.
        /// </summary>
        public void SetTrigger(string name) { bools[name] = true; }
        public void ResetTrigger(string name) { bools[name] = false; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetInteger(string name, int value) { ints[name] = value; }

        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }

        /// <summary>A stable hash of the name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; settable here because no curves are imported to give it.</summary>
        public float length { get; set; }
    }

    public class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    /// <summary>
    /// The legacy Animation: one clip plays at a time, for its length divided by its speed (scaled time);
    /// CrossFadeQueued clips play after it, in order. Fades are instant.
    /// </summary>
    public class Animation : Behaviour
    {
        AnimationClip defaultClip;
        List<AnimationClip> clips = new List<AnimationClip>();
        List<string> clipNames = new List<string>();
        readonly Playback run = new Playback();

        sealed class Playback
        {
            public readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
            public readonly Queue<AnimationState> queue = new Queue<AnimationState>();
            public AnimationState current;
        }

        static Animation()
        {
            Engine.FrameEnd += () =>
            {
                foreach (var a in Engine.Live<Animation>())
                    if (a.enabled) a.Advance(Time.deltaTime);
            };
        }

        /// <summary>The default clip.</summary>
        public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; } }

        public AnimationState this[string name]
        {
            get
            {
                if (name == null) return null;
                if (run.states.TryGetValue(name, out var s)) return s;
                int i = clipNames.IndexOf(name);
                AnimationClip c = i >= 0 ? clips[i] : defaultClip != null && defaultClip.name == name ? defaultClip : null;
                if (c == null) return null;
                s = new AnimationState(name, c);
                run.states[name] = s;
                return s;
            }
        }

        public bool IsPlaying(string name) { return run.current != null && run.current.name == name; }

        public void CrossFade(string animation, float fadeLength)
        {
            var s = Find(animation);
            if (s == null || s == run.current) return;
            Begin(s);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength)
        {
            var s = Find(animation);
            if (s == null) return null;
            if (run.current == null) Begin(s);
            else run.queue.Enqueue(s);
            return s;
        }

        AnimationState Find(string animation)
        {
            var s = this[animation];
            if (s == null) Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
            return s;
        }

        void Begin(AnimationState s)
        {
            if (run.current != null) run.current.time = 0f;
            s.time = 0f;
            run.current = s;
        }

        void Advance(float dt)
        {
            while (run.current != null)
            {
                var s = run.current;
                if (s.speed == 0f) return;
                float end = s.speed > 0f ? s.length : 0f;
                float need = Math.Max(0f, (end - s.time) / s.speed);
                if (dt < need)
                {
                    s.time += dt * s.speed;
                    return;
                }
                dt -= need;
                s.time = 0f;
                run.current = null;
                if (run.queue.Count > 0) Begin(run.queue.Dequeue());
            }
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }
        public float value { get; set; }
    }

    /// <summary>Evaluate interpolates linearly between the keys and holds the end values outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] sorted = new Keyframe[0];

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])sorted.Clone(); }
            set
            {
                sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(sorted, (a, b) => a.time.CompareTo(b.time));
            }
        }

        /// <summary>
        /// Unity evaluates between keys along each key's tangents rather than a straight line, so
        /// values between keys here can differ from Unity's.
        /// </summary>
        public float Evaluate(float time)
        {
            if (sorted.Length == 0) return 0f;
            if (time <= sorted[0].time) return sorted[0].value;
            var last = sorted[sorted.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (sorted[i].time < time) i++;
            Keyframe a = sorted[i - 1], b = sorted[i];
            float span = b.time - a.time;
            return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
        }
    }
}
