/*
 * Keeps a car's looping audio source in step with the user's SoundOn setting. It starts the sound
 * in Start, then plays or stops it in Update only on the frame the setting flips.
 */
using UnityEngine;

public class CarAudio : MonoBehaviour
{
    public AudioSource AudioSource;

    private bool soundOn;
    private bool prevSoundOn;

    // Use this for initialization
    void Start()
    {
        if (UserSettingsManager.Instance.Settings().SoundOn)
        {
            AudioSource.Play();
            // When sound is off, prevSoundOn keeps its default false, which already matches the
            // setting.
            prevSoundOn = UserSettingsManager.Instance.Settings().SoundOn;
        }
    }

    // Update is called once per frame
    void Update()
    {
        soundOn = UserSettingsManager.Instance.Settings().SoundOn;

        if (soundOn != prevSoundOn)
        {
            if (soundOn)
            {
                AudioSource.Play();
            }
            else
            {
                AudioSource.Stop();
            }
            prevSoundOn = soundOn;
        }
    }
}
