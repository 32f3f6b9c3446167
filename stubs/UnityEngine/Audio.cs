// Stand-in for the Unity engine (AudioSource, AudioClip, UnityEngine.Audio mixer types): holds values, no sound.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float volume { get; set; } = 1f;
        public AudioClip LastOneShot { get; private set; }

        /// <summary>
        /// isPlaying stays true until Pause or Stop because no clip ever ends here; in Unity it
        /// turns false when a non-looping clip finishes.
        /// </summary>
        public void Play() => isPlaying = true;
        public void PlayDelayed(float delay) => isPlaying = true;
        public void PlayOneShot(AudioClip clip) => LastOneShot = clip;
        public void PlayOneShot(AudioClip clip, float volumeScale) => LastOneShot = clip;
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>
        /// Always returns true and stores any name; Unity returns false for a name that is not an
        /// exposed mixer parameter.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public static AudioMixerSnapshot Current { get; internal set; }

        public void TransitionTo(float timeToReach) => Current = this;
    }
}
