// Stand-in for Unity: AudioSource, AudioClip, AudioListener. They keep what plays and for how long; nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }

        /// <summary>Seconds: samples over frequency.</summary>
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioListener : Behaviour { }

    /// <summary>
    /// Playback runs in unscaled time at the pitch's speed: a clip that does not loop stops after its length.
    /// A disabled source does not play and is not playing, as in Unity.
    /// </summary>
    public class AudioSource : Behaviour
    {
        readonly Playback run = new Playback();

        sealed class Playback
        {
            public bool playing, paused;
            public float time;
        }

        static AudioSource()
        {
            Engine.FrameEnd += () =>
            {
                foreach (var s in Engine.Live<AudioSource>())
                    if (s.enabled) s.Advance(Time.unscaledDeltaTime);
            };
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        /// <summary>Seconds into the clip.</summary>
        public float time { get { return run.time; } set { run.time = value; } }

        public bool isPlaying
        {
            get { return isActiveAndEnabled && !run.paused && run.playing; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip == null) return;
            run.playing = true;
            run.paused = false;
            run.time = 0f;
        }

        public void Stop()
        {
            run.playing = run.paused = false;
            run.time = 0f;
        }

        public void Pause() { run.paused = true; }

        public void UnPause() { run.paused = false; }

        void Advance(float dt)
        {
            if (run.paused) return;
            float step = dt * Math.Abs(pitch);
            if (!run.playing) return;
            if (clip == null)
            {
                Stop();
                return;
            }
            run.time += step;
            if (run.time < clip.length) return;
            if (loop) run.time = clip.length > 0f ? run.time % clip.length : 0f;
            else
            {
                run.playing = false;
                run.time = 0f;
            }
        }
    }
}
