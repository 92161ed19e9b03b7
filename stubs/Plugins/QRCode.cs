// Stand-in for the QR code encoder plug-in (namespace QRCode, QRCodeEncodeController): ZXing.Net
// encodes the text in the chosen format, and the pixels are copied into a Texture2D.
using UnityEngine;
using ZXing;
using ZXing.Common;

namespace QRCode
{
    public class QRCodeEncodeController : MonoBehaviour
    {
        public enum CodeMode { QR_CODE, CODE_128 }

        public CodeMode eCodeFormat = CodeMode.QR_CODE;

        /// <summary>The code as a texture (row 0 at the bottom, as the engine stores it);
        /// null, with an error in the log, when the text is empty or cannot be encoded.</summary>
        public Texture2D Encode(string text)
        {
            if (string.IsNullOrEmpty(text)) { Debug.LogError("QRCodeEncodeController: nothing to encode"); return null; }
            bool linear = eCodeFormat == CodeMode.CODE_128;
            var writer = new BarcodeWriterPixelData
            {
                Format = (BarcodeFormat)System.Enum.Parse(typeof(BarcodeFormat), eCodeFormat.ToString()),
                Options = new EncodingOptions { Width = 512, Height = linear ? 128 : 512, Margin = linear ? 10 : 2 }
            };
            ZXing.Rendering.PixelData data;
            try { data = writer.Write(text); }
            catch (System.Exception e) { Debug.LogError("QRCodeEncodeController: cannot encode \"" + text + "\" as " + eCodeFormat + ": " + e.Message); return null; }
            int w = data.Width, h = data.Height;
            var pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = ((h - 1 - y) * w + x) * 4; // ZXing: top row first, BGRA
                    pixels[y * w + x] = new Color32(data.Pixels[i + 2], data.Pixels[i + 1], data.Pixels[i], data.Pixels[i + 3]);
                }
            var texture = new Texture2D(w, h);
            texture.SetPixels32(pixels);
            texture.Apply();
            return texture;
        }
    }
}
