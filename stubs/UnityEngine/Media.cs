// Stand-in for the Unity engine: Animator, AudioSource, audio filters and VideoPlayer (they keep their state; nothing is drawn or played).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the set triggers, floats and the last played state for the host and tests to read.</summary>
    public class Animator : Behaviour
    {
        /// <summary>Triggers set and not reset, in the order they were set.</summary>
        public List<string> triggers { get; } = new List<string>();
        public Dictionary<string, float> floats { get; } = new Dictionary<string, float>();
        public string lastTrigger { get; private set; }
        public string playedState { get; private set; }

        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); lastTrigger = name; }
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void Play(string stateName) => playedState = stateName;
    }

    /// <summary>Keeps clip, volume and whether it plays; one-shots are counted and kept, the last one apart.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        bool playing;

        public bool isPlaying => playing;
        public int oneShotCount { get; private set; }
        public AudioClip lastOneShotClip { get; private set; }
        /// <summary>The one-shot clips played, till the host empties the list.</summary>
        public List<AudioClip> oneShots { get; } = new List<AudioClip>();

        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShotCount++; lastOneShotClip = clip; oneShots.Add(clip); }
    }

    public class AudioLowPassFilter : Behaviour { }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
    }
}
