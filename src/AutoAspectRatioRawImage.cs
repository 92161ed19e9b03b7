/*
 * Whenever the screen size changes, including the first Update, sets the RawImage's UV height to
 * its UV width divided by the screen aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoAspectRatioRawImage : MonoBehaviour {
    public RawImage RawImage;
    private int prevScreenWidth;
    private int prevScreenHeight;

    void Update() {
        if (prevScreenWidth != Screen.width || prevScreenHeight != Screen.height) {
            SetRawImageAspectRatio();
        }
        prevScreenWidth = Screen.width;
        prevScreenHeight = Screen.height;
    }

    void SetRawImageAspectRatio() {
        
        var uvRect = RawImage.uvRect;
        float w = Screen.width;
        float h = Screen.height;
        float screenAspect = w / h;
        // For a UV width of 1 on a 1920×1080 screen the aspect is about 1.778, giving a UV height
        // of 0.5625.
        float imageAspect = RawImage.uvRect.width / screenAspect;
        uvRect.height = imageAspect;
        RawImage.uvRect = uvRect;

    }

}
