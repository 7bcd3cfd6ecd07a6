// Stand-in for Unity's Texture, Texture2D, RenderTexture, ImageConversion and Graphics (pixels in memory, no GPU).
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        // One colour per pixel, rows from the bottom up as Unity addresses them.
        internal Color[] pixels = new Color[0];
        internal int w, h;

        public virtual int width => w;
        public virtual int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        internal void Allocate(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        internal bool Inside(int x, int y) => x >= 0 && y >= 0 && x < w && y < h;

        internal int Index(int x, int y) => Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1);

        internal T CopyInto<T>(T copy) where T : Texture
        {
            copy.name = name;
            copy.filterMode = filterMode;
            Array.Copy(pixels, copy.pixels, pixels.Length);
            return copy;
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // Pixels are held as Color floats whatever the format, and mipChain is ignored. So
            // nothing is rounded to 8 bits on SetPixel, as Unity does for RGBA32.
            Allocate(width, height);
            format = textureFormat;
        }

        public TextureFormat format { get; internal set; }

        // Coordinates outside the texture are clamped to its edge.
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(pixels, (y + j) * w + x, result, j * blockWidth, blockWidth);
            }
            return result;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, w, h, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * w + x, blockWidth);
            }
        }

        private void CheckBlock(int x, int y, int bw, int bh)
        {
            if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > w || y + bh > h)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
        }

        // There is no GPU copy to upload to: the pixels above are what every reader sees.
        public void Apply()
        {
        }

        // ARGB32 layout: A, R, G, B bytes per pixel, bottom row first.
        public byte[] GetRawTextureData()
        {
            // The layout is ARGB32 whatever format says. Unity instead returns bytes in the
            // texture's own format, which is R, G, B, A for the default RGBA32.
            var data = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color32 c = pixels[i];
                data[i * 4] = c.a;
                data[i * 4 + 1] = c.r;
                data[i * 4 + 2] = c.g;
                data[i * 4 + 3] = c.b;
            }
            return data;
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < pixels.Length * 4)
            {
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color32(data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3], data[i * 4]);
            }
        }

        // Reads from RenderTexture.active; with none active there is no screen to read, so nothing changes.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            if (src == null)
            {
                return;
            }
            int sx = (int)source.x, sy = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    if (src.Inside(sx + i, sy + j) && Inside(destX + i, destY + j))
                    {
                        pixels[(destY + j) * w + destX + i] = src.pixels[(sy + j) * src.w + sx + i];
                    }
                }
            }
        }

        protected internal override Object CloneObject() => CopyInto(new Texture2D(w, h, format, true));
    }

    public class RenderTexture : Texture
    {
        internal bool created;

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            Allocate(width, height);
            // Unity's constructor does not create the GPU texture, so IsCreated stays false there
            // until Create or first use. Here it is true at once, and format, depth and readWrite
            // are ignored.
            created = true;
        }

        public static RenderTexture active { get; set; }

        public int antiAliasing { get; set; } = 1;

        public bool IsCreated() => created;

        // The contents are lost; drawing into it again re-creates it.
        public void Release()
        {
            created = false;
            Array.Clear(pixels);
        }

        /// <summary>
        /// Unity hands back a pooled texture when one matches. This stub always makes a new one,
        /// and ReleaseTemporary only clears it.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
            new RenderTexture(width, height, depthBuffer, format, readWrite);

        public static void ReleaseTemporary(RenderTexture temp) => temp?.Release();

        protected internal override Object CloneObject() => CopyInto(new RenderTexture(w, h, 0) { antiAliasing = antiAliasing });
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.w, h = tex.h;
            var data = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color32 c = tex.pixels[y * w + x];
                    // PNG rows run top-down.
                    int o = ((h - 1 - y) * w + x) * 4;
                    data[o] = c.r;
                    data[o + 1] = c.g;
                    data[o + 2] = c.b;
                    data[o + 3] = c.a;
                }
            }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        // Replaces the texture with the image, at the image's size; false if the bytes are no image.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null)
            {
                return false;
            }
            int w = image.Width, h = image.Height;
            var d = image.Data;
            tex.Allocate(w, h);
            tex.format = TextureFormat.RGBA32;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int o = ((h - 1 - y) * w + x) * 4;
                    tex.pixels[y * w + x] = new Color32(d[o], d[o + 1], d[o + 2], d[o + 3]);
                }
            }
            return true;
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Copy(source, dest);

        // The material's shader is not run (there is no renderer); the source is copied as is.
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Copy(source, dest);

        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src.w != dst.w || src.h != dst.h)
            {
                Debug.LogError("Graphics.CopyTexture called with mismatching texture sizes");
                return;
            }
            Copy(src, dst);
        }

        // Nearest-pixel scaling when the sizes differ. A null destination is the screen: nothing to keep.
        private static void Copy(Texture s, Texture d)
        {
            if (d == null || s.w == 0 || s.h == 0)
            {
                return;
            }
            if (d is RenderTexture r)
            {
                r.created = true;
            }
            // filterMode is never consulted, unlike a Unity Blit, which samples the source
            // bilinearly when its filter mode says so.
            var result = new Color[d.w * d.h];
            for (int y = 0; y < d.h; y++)
            {
                for (int x = 0; x < d.w; x++)
                {
                    result[y * d.w + x] = s.pixels[y * s.h / d.h * s.w + x * s.w / d.w];
                }
            }
            d.pixels = result;
        }
    }
}
