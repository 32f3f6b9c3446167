/*
 * Plays the game's music and sound effects from one component that registers itself as Instance.
 * Awake finds the "Music" and "Effects" children, clones them into two looping music layers and a
 * pool of ten effect sources, and takes the mixer from the music source's output group. The two
 * music layers play together from the start, and switching between them only crossfades their
 * volumes with coroutines. Each effect is found by matching an item's name to a tag's enum name,
 * gets a random clip, and plays on the first idle pooled source. Volume settings map an index to
 * mixer decibels, and the snapshot methods toggle IsPlayingIngame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class AudioController : MonoBehaviour
{
    public List<AudioItem> MusicItems;
    public List<AudioItem> AudioItems;

    public static AudioController Instance { get; private set; }

    private AudioMixer audioMixer;

    public AudioMixerGroup SFXMixerGroup;
    public AudioMixerSnapshot AdsSnapshot;
    public AudioMixerSnapshot NormalSnapshot;
    public bool IsPlayingIngame;
    bool Disabled = false;

    AudioSource musicSource;
    AudioSource effectSource;
    AudioSource[] effectSources;
    AudioSource[] musicSources;

    /// <summary>
    /// Index 0 to 5 picks a level in decibels, so index 2 gives -15 dB for music and -9 dB for
    /// effects; any other index throws IndexOutOfRangeException.
    /// </summary>
    private readonly int[] _musicVolumes = new int[]{ -80, -20, -15, -10, -3, 0 };
    private readonly int[] _effectVolumes = new int[] { -80, -12, -9, -6, -3, 0 };
    private AudioTag.AudioTagMusic currentMusic = AudioTag.AudioTagMusic.None;
    private float _musicDefaultVolume;

    [System.Serializable]
    public class AudioItem
    {
        public AudioClip[] clips;
        public string name;
        [Range(0, 1)]
        public float volume = 1;
        [Range(-3, 3)]
        public float pitch = 1;

    }

    private void Awake()
    {
        Instance = this;
        ConnectAudioSource();
        // The "Music" child must be routed to a mixer group, or this line throws.
        audioMixer = musicSource.outputAudioMixerGroup.audioMixer;
        IsPlayingIngame = true;
    }

    public void SetMusicVolume(int vol)
    {
        audioMixer.SetFloat("MusicVolume", _musicVolumes[vol]);
    }

    public void SetSFXVolume(int vol)
    {
        audioMixer.SetFloat("EffectsVolume", _effectVolumes[vol]);
        

    }
    public float GetMusicVolume()
    {
        float value = 1f;
        // Returns mixer decibels, not the index that SetMusicVolume takes.
        audioMixer.GetFloat("MusicVolume",out value);

        return value;
    }

    private void ConnectAudioSource()
    {
        musicSource = transform.Find("Music").GetComponent<AudioSource>();
        musicSource.loop = true;

        // music sources
        var count = 2;
        // MusicItems needs at least two entries, each with a clip. Both layers start at once,
        // layer 0 at 0.5 and layer 1 silent, so a switch only changes volumes and the layers stay
        // in step.
        musicSources = new AudioSource[count];
        musicSources[0] = musicSource;
        musicSources[0].clip = MusicItems[0].clips[0];
        musicSources[0].volume = 0.5f;
        musicSources[0].Play();
        

        for (var i = 1; i < musicSources.Length; i++)
        {
            // The clone keeps the loop flag and mixer routing already set on the original.
            GameObject newSource = Instantiate(musicSource.gameObject, transform);
            newSource.name = "Music" + (i + 1);
            musicSources[i] = newSource.GetComponent<AudioSource>();
            musicSources[i].clip = MusicItems[i].clips[0];
            musicSources[i].volume = 0f;
            musicSources[i].Play();
        }

        // effect sources
        effectSource = transform.Find("Effects").GetComponent<AudioSource>();
        // Slot 0 is the scene's own child, and slots 1 to 9 are clones of it.
        effectSources = new AudioSource[10];
        effectSources[0] = effectSource;

        for (var i = 1; i < effectSources.Length; i++)
        {
            GameObject newSource = Instantiate(effectSource.gameObject, transform);
            newSource.name = "Effects" + (i + 1);
            effectSources[i] = newSource.GetComponent<AudioSource>();
        }
    }

    public void SetAudioOn(bool enable)
    {
        Disabled = !enable;
    }

    public void SwitchMusics(bool toMenu)
    {
        // Cancels any fade still running, so two coroutines don't fight over one source's volume.
        StopAllCoroutines();
        // toMenu true fades layer 0 to 0.5 and layer 1 to 0; false fades layer 0 to 0 and layer 1
        // to 0.6.
        StartCoroutine(ChangeVolume(musicSources[0], !toMenu ? 0 : 0.5f));
        StartCoroutine(ChangeVolume(musicSources[1], toMenu ? 0 : 0.6f));
    }

    private static IEnumerator ChangeVolume(AudioSource volAudio, float target)
    {
        var progress = 0f;
        while (!Mathf.Approximately(progress, 1f))
        {
            // Each step adds one frame's unscaled delta, then waits about 0.1 s. At 60 fps that is
            // about 0.017 per 0.117 s, so the fade lasts roughly seven seconds. Lerp starts from
            // the current volume, so the change is fastest early. Unscaled time keeps fades
            // running while timeScale is 0.
            progress = Mathf.Clamp01(progress + Time.unscaledDeltaTime);
            volAudio.volume = Mathf.Lerp(volAudio.volume, target, progress);
            var time = 0f;
            while (time <= 0.1f)
            {
                time += Time.unscaledDeltaTime;
                yield return null;
            }
        }
    }

    public AudioClip GetClip(AudioItem effect)
    {
        return effect.clips[UnityEngine.Random.Range(0, effect.clips.Length)];
    }

    public void Play(AudioTag.AudioTagEffect effectTag, float overrideVolume = -1)
    {
        // Disabled silences only effects; music keeps playing.
        if (Disabled || effectTag == AudioTag.AudioTagEffect.None)
            return;

        var audioItem = GetAudioByTag(effectTag);

        if (audioItem == null || audioItem.clips == null)
            return;

        // Reconnecting also rebuilds and restarts both music layers.
        if (effectSource == null)
            ConnectAudioSource();

        var effect = GetFreeSource();
        effect.spatialBlend = 0f;
        effect.pitch = audioItem.pitch;
        var clipIndex = UnityEngine.Random.Range(0, audioItem.clips.Length);
        // -1 means use the item's own volume. PlayOneShot layers the clip over anything already on
        // that source.
        effect.PlayOneShot(audioItem.clips[clipIndex], overrideVolume != -1 ? overrideVolume : audioItem.volume);
    }

    public void PlayDelayed(AudioTag.AudioTagEffect effectTag, float delay, float overrideVolume = -1)
    {
        if (Disabled || effectTag == AudioTag.AudioTagEffect.None)
            return;

        var audioItem = GetAudioByTag(effectTag);

        if (audioItem == null || audioItem.clips == null)
            return;

        if (effectSource == null)
            ConnectAudioSource();

        var effect = GetFreeSource();
        effect.spatialBlend = 0f;
        effect.pitch = audioItem.pitch;
        var clipIndex = UnityEngine.Random.Range(0, audioItem.clips.Length);
        // Unlike Play, this sets clip and volume on the source itself, so a later call that picks
        // the same source replaces the clip.
        effect.clip = audioItem.clips[clipIndex];
        effect.volume = overrideVolume != -1 ? overrideVolume : audioItem.volume;
        effect.PlayDelayed(delay);
    }

    public void PlayWithSource(AudioTag.AudioTagEffect effectTag, AudioSource aSource)
    {
        if (Disabled || effectTag == AudioTag.AudioTagEffect.None)
            return;

        var audioItem = GetAudioByTag(effectTag);

        if (audioItem != null && audioItem.clips != null)
        {
            aSource.pitch = audioItem.pitch;
            var clipIndex = UnityEngine.Random.Range(0, audioItem.clips.Length);
            // No volume scale is passed, so the item's volume is not applied.
            aSource.PlayOneShot(audioItem.clips[clipIndex]);
        }
    }

    AudioSource GetFreeSource()
    {
        // Slot 0 is used when idle, otherwise the first idle clone. If all ten are busy, it falls
        // back to slot 0, where PlayOneShot overlaps.
        var source = effectSource;
        if (source.isPlaying)
        {
            for (var i = 1; i < effectSources.Length; i++)
            {
                if (!effectSources[i].isPlaying)
                    return effectSources[i];
            }
        }

        return source;
    }

    public AudioItem GetAudioByTag(AudioTag.AudioTagEffect effectTag)
    {
        // Compares the item name with the enum member name case-sensitively. The first match wins,
        // and it returns null if nothing matches.
        return AudioItems.FirstOrDefault(item => item.name == effectTag.ToString());
    }

    private AudioItem GetMusicByTag(AudioTag.AudioTagMusic musicTag)
    {
        return MusicItems.FirstOrDefault(item => item.name == musicTag.ToString());
    }

    public void FadeToAdsMusic()
    {
        // Blends the mixer to the ads snapshot over half a second.
        AdsSnapshot.TransitionTo(.5f);
        IsPlayingIngame = false;
    }

    public void FadeToNormalMusic()
    {
        NormalSnapshot.TransitionTo(.5f);
        IsPlayingIngame = true;
        // Reapplies the user's volume indices from SettingsController after the transition starts.
        SetMusicVolume(SettingsController.Instance.MusicVolume);
        SetSFXVolume(SettingsController.Instance.EffectsVolume);
    }
}
