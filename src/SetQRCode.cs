using QRCode;
using UnityEngine;
using UnityEngine.UI;

public class SetQRCode : MonoBehaviour
{
    public QRCodeEncodeController e_qrController;
    public RawImage image;

    /// <summary>
    /// Encodes the text in the controller's current format and shows the code on the raw image.
    /// </summary>
    public void Encode(string _text)
    {
        image.texture = e_qrController.Encode(_text);
    }
}
