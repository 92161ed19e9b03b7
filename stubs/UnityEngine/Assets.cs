// Stand-in for the Unity engine: asset types (Sprite, Texture, Texture2D, AudioClip, TextAsset, VideoClip); blank placeholders are made with new.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite() { }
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
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text ?? ""; }
        public string text => content;
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public VideoClip() { }
    }
}
