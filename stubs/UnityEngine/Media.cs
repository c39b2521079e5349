// Stand-in for Unity: sound, images and cameras. There is no sound device and no renderer: an
// AudioSource only keeps time while its clip plays, Camera.Render draws nothing (so a read-back
// holds the clear colour), and Texture2D keeps real pixels, with PNG handed on to BigGustave.
using System;
using BigGustave;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal readonly float length;

        // Host side: a placeholder clip that plays for length seconds.
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] float end;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1;

        public bool isPlaying => clip != null && Time.clock < end;

        public void Play()
        {
            if (clip != null) { end = Time.clock + clip.length; }
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    // Host side: new Sprite { name = ... } is a blank placeholder.
    public class Sprite : Object
    {
        internal Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Texture2D : Object
    {
        int width;
        int height;
        Color[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }

        /// <summary>
        /// Coordinates are not clamped or repeated by wrap mode as in Unity. An x past the width
        /// lands on the next row, and an index past the array throws.
        /// </summary>
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            return Lerp(Lerp(At(x0, y0), At(x0 + 1, y0), x - x0), Lerp(At(x0, y0 + 1), At(x0 + 1, y0 + 1), x - x0), y - y0);
        }

        // Reads from RenderTexture.active; nothing is ever drawn there, so each pixel is the clear colour.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++) { SetPixel(destX + x, destY + y, new Color(0, 0, 0, 0)); }
            }
        }

        /// <summary>
        /// Does nothing, because pixels live only in memory here; Unity's Apply uploads them to the
        /// GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, height - 1 - y);
                }
            }
            return builder.Save();
        }

        /// <summary>
        /// Only PNG data loads here; Unity's LoadImage also accepts JPG.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            Png png;
            try { png = Png.Open(data); }
            catch (Exception) { return false; }
            Resize(png.Width, png.Height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            }
            return true;
        }

        void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        Color At(int x, int y) => pixels[(int)Mathf.Clamp(y, 0, height - 1) * width + (int)Mathf.Clamp(x, 0, width - 1)];

        static Color Lerp(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp(f, 0, 1) * 255);
    }

    public class RenderTexture : Object
    {
        RenderTexture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public int width { get; }

        public int height { get; }

        /// <summary>
        /// Each call makes a new texture, and ReleaseTemporary does nothing; Unity pools these
        /// textures.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height);

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        public void Render() { }
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class SpriteMask : Component
    {
        public float alphaCutoff { get; set; }
    }
}
