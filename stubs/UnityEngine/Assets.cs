// Stand-in for the Unity engine: asset types (Sprite, Texture, Texture2D, AudioClip, TextAsset, VideoClip); blank placeholders are made with new.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>Pixels kept in memory, row 0 at the bottom.</summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new System.ArgumentException("SetPixels32: array size does not match the texture");
            colors.CopyTo(pixels, 0);
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void Apply() { }
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text ?? ""; }
        public string text => content;
        public override string ToString() => content;
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public VideoClip() { }
        public VideoClip(string name) { this.name = name; }
    }
}
