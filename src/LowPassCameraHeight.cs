using UnityEngine;

/// <summary>
/// Used for the Ambient sound (birds). Depending on height of camera, the filter parameters will vary.
/// </summary>
[AddComponentMenu("RTS/CameraHeightAudioFilter")]
public class LowPassCameraHeight : MonoBehaviour
{
    public ISRTSCamera RTSCamera;
    public AudioLowPassFilter lowPassFilter;
    public AudioHighPassFilter highPassFilter;

    public float MinCutoffFreq;
    public float MaxCutoffFreq;

    // Update is called once per frame
    void Update()
    {
        // scrollValue is the Lerp t, clamped to 0..1: 0 gives MinCutoffFreq, 1 gives
        // MaxCutoffFreq.
        highPassFilter.cutoffFrequency = Mathf.Lerp(MinCutoffFreq, MaxCutoffFreq, RTSCamera.scrollValue);
    }
}
