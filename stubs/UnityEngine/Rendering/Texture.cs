// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, TextureFormat and TextureWrapMode
// (Unity's engine is not available here): sizes and pixels kept in memory; LoadImage reads a PNG's
// or JPEG's size without decoding its pixels.
namespace UnityEngine
{
    /// <summary>
    /// Unity has many more formats; these two keep Unity's values.
    /// </summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Texture : Object
    {
        protected Texture()
        {
        }

        public int width { get; protected set; }

        public int height { get; protected set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        // Allocated on the first SetPixel: most textures here are never written.
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The format and mipChain arguments are ignored here; Unity keeps the format and builds
        /// mipmaps when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            if (pixels == null)
            {
                pixels = new Color[width * height];
            }
            pixels[Index(x, y)] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels == null || width <= 0 || height <= 0 ? default(Color) : pixels[Index(x, y)];
        }

        // Coordinates outside the texture are clamped or repeated by the wrap mode, as in Unity.
        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, width - 1);
                y = Mathf.Clamp(y, 0, height - 1);
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return y * width + x;
        }

        /// <summary>
        /// Empty here; in Unity, Apply uploads SetPixel changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ReadPngSize(data, out w, out h) && !ReadJpegSize(data, out w, out h))
            {
                // Unity leaves its 8x8 placeholder image when the data can't be read.
                Resize(8, 8);
                return false;
            }
            // Unlike Unity, which decodes the image, the pixels are dropped, so GetPixel gives
            // default(Color) until SetPixel.
            Resize(w, h);
            return true;
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = null;
        }

        static bool ReadPngSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (data[i] != signature[i])
                {
                    return false;
                }
            }
            // The first chunk is IHDR: length (4 bytes), type (4), width (4), height (4), big-endian.
            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R')
            {
                return false;
            }
            w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return w > 0 && h > 0;
        }

        static bool ReadJpegSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 3 < data.Length)
            {
                if (data[i] != 0xFF)
                {
                    return false;
                }
                byte marker = data[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
                {
                    i += 2;
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA)
                {
                    return false;
                }
                int length = (data[i + 2] << 8) | data[i + 3];
                // Start-of-frame segments (C0-CF but C4, C8 and CC): precision, height, width.
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    if (i + 8 >= data.Length)
                    {
                        return false;
                    }
                    h = (data[i + 5] << 8) | data[i + 6];
                    w = (data[i + 7] << 8) | data[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// depth is ignored here; Unity keeps it as the depth buffer's bit count.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
