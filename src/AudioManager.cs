/*
 * Plays one-shot effects and fades the looping map music, gating everything on the user's SoundOn
 * setting. Start begins the music and bird loops. Mute and Unmute calls change only a target
 * volume. Update then moves the music toward that target each frame and copies the same value to
 * the bird source, capped at the bird maximum. So the birds rise and fall with the music rather
 * than on their own.
 */
using UnityEngine;

/// <summary>
/// Controls the bg music with some nice fade effects.
/// </summary>

public class AudioManager : GenericSingletonClass<AudioManager>
{
    public AudioSource SFXAudioSource;
    public AudioSource MusicAudioSource;
    public AudioSource BirdsAudioSource;


    public AudioClip MapMusic;
    public float MapMusicMaxVolume = 1.0f;
    public float MapMusicTargetVolume = 0.0f;

    public AudioClip ShirpingBirds;
    public float ShirpingBirdsMaxVolume = 0.15f;
    public float ShirpingBirdsTargetVolume = 0.0f;

    public AudioClip Target;
    public float TargetVolume = 1.0f;

    public AudioClip PageTurn;
    public float PageTurnVolume = 1.0f;

    public AudioClip FlipSwitch;
    public float FlipSwitchVolume = 1.0f;

    float timer = 0;

    /// <summary>
    /// Each one-shot is skipped while SoundOn is off; PlayOneShot lets clips overlap on the shared
    /// SFX source.
    /// </summary>
    public void PlayTarget()
    {
        if (soundOn())
            SFXAudioSource.PlayOneShot(Target, TargetVolume);
    }

    public void PlayPageTurn()
    {
        if (soundOn())
            SFXAudioSource.PlayOneShot(PageTurn, PageTurnVolume);
    }

    public void PlayFlipSwitch()
    {
        if (soundOn())
            SFXAudioSource.PlayOneShot(FlipSwitch, FlipSwitchVolume);
    }

    /// <summary>
    /// Only the target moves here; the audible change happens gradually in Update.
    /// </summary>
    public void MuteMusic()
    {
        MapMusicTargetVolume = 0;
    }

    public void MuteBirds()
    {
        ShirpingBirdsTargetVolume = 0;
    }

    public void UnmuteMusic()
    {
        MapMusicTargetVolume = MapMusicMaxVolume;
    }

    public void UnmuteBirds()
    {
        ShirpingBirdsTargetVolume = ShirpingBirdsMaxVolume;
    }

    private bool soundOn()
    {
        return UserSettingsManager.Instance.Settings().SoundOn;
    }

    private void Start()
    {
        // The music always starts playing at zero volume, so turning sound on later only needs a
        // target change, not a Play call.
        MapMusicTargetVolume = 0;

        MusicAudioSource.clip = MapMusic;
        MusicAudioSource.volume = 0;
        MusicAudioSource.Play();

        if (soundOn()) // we play the target volume
        {
            MapMusicTargetVolume = MapMusicMaxVolume;

            BirdsAudioSource.clip = ShirpingBirds;
            // Although the birds start at full bird volume, the first Update clamps them to the
            // near-zero music value, so they fade in with the music.
            BirdsAudioSource.volume = ShirpingBirdsMaxVolume;
            BirdsAudioSource.Play();
        }
        else // we do not
        {
            BirdsAudioSource.clip = ShirpingBirds;
            BirdsAudioSource.volume = 0f;
            BirdsAudioSource.Play();
        }
    }

    private void Update()
    {
        // Map and Birds audio

        if (MusicAudioSource.volume != MapMusicTargetVolume)
        {
            // The lerp factor is the current volume itself, nudged off zero. Rising from 0 toward
            // 1, each frame roughly doubles a small volume (1e-10, then about 3e-10, and so on),
            // giving a fade-in of a few dozen frames. Falling from a volume of 1, the factor
            // clamps to 1 and the volume drops to 0 at once; from 0.5 it goes 0.25, then 0.1875,
            // slowing down.
            var modifiedVolume = Mathf.Lerp(MusicAudioSource.volume, MapMusicTargetVolume, MusicAudioSource.volume + 0.0000000001f);
            MusicAudioSource.volume = Mathf.Clamp(modifiedVolume, 0, MapMusicMaxVolume);
            BirdsAudioSource.volume = Mathf.Clamp(modifiedVolume, 0, ShirpingBirdsMaxVolume);
        }
    }
}
