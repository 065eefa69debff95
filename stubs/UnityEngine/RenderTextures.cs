// Stand-in for the game engine's textures and sprites (UnityEngine): Texture2D with real PNG encoding and
// decoding of its pixels, RenderTexture (blank pixels: nothing is drawn) and Sprite.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    /// <summary>Base of the textures: a size and RGBA bytes, row 0 at the bottom.</summary>
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        internal byte[] Pixels;

        protected void Resize(int w, int h)
        {
            width = w;
            height = h;
            Pixels = new byte[w * h * 4];
        }
    }

    /// <summary>Render target; holds blank pixels since nothing is drawn.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            Resize(width, height);
        }
    }

    /// <summary>CPU-side texture that can copy from the active render texture and go to and from PNG.</summary>
    public class Texture2D : Texture
    {
        private TextureFormat _format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipChain argument is ignored and only one level of pixels is kept, whereas Unity
        /// builds a mipmap chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            _format = format;
            Resize(width, height);
        }

        /// <summary>Copies the source rectangle of RenderTexture.active (blank when none) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= width || dy >= height)
                    {
                        continue;
                    }
                    bool inside = rt != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height;
                    for (int c = 0; c < 4; c++)
                    {
                        Pixels[(dy * width + dx) * 4 + c] = inside ? rt.Pixels[(sy * rt.width + sx) * 4 + c] : (byte)0;
                    }
                }
            }
        }

        /// <summary>PNG (8-bit RGB for RGB24, RGBA otherwise), top row first.</summary>
        public byte[] EncodeToPNG()
        {
            int channels = _format == TextureFormat.RGB24 ? 3 : 4;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        z.Write(Pixels, (y * width + x) * 4, channels);
                    }
                }
            }

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = (byte)(channels == 3 ? 2 : 6);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Reads an 8-bit RGB or RGBA PNG whose rows use filter 0 (as EncodeToPNG writes) and takes its size.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unlike Unity's LoadImage, which also decodes JPG data, only PNG chunks are read
            // here, and any colour type other than 2 is taken as four channels, so greyscale or
            // palette PNGs that Unity decodes come out wrong.
            int pos = 8, w = 0, h = 0, channels = 0;
            MemoryStream idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int length = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IHDR")
                {
                    w = ReadInt(data, pos + 8);
                    h = ReadInt(data, pos + 12);
                    channels = data[pos + 17] == 2 ? 3 : 4;
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, pos + 8, length);
                }
                pos += 12 + length;
            }
            if (w == 0 || h == 0)
            {
                return false;
            }

            idat.Position = 0;
            MemoryStream rows = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                z.CopyTo(rows);
            }
            byte[] bytes = rows.ToArray();
            _format = channels == 3 ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            Resize(w, h);
            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * (w * channels + 1) + 1;
                for (int x = 0; x < w; x++)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        Pixels[(y * w + x) * 4 + c] = c < channels ? bytes[row + x * channels + c] : (byte)255;
                    }
                }
            }
            return true;
        }

        private static readonly uint[] CrcTable = MakeCrcTable();

        private static uint[] MakeCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] chunk = new byte[12 + body.Length];
            WriteInt(chunk, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            body.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + body.Length; i++)
            {
                crc = CrcTable[(crc ^ chunk[i]) & 0xFF] ^ (crc >> 8);
            }
            WriteInt(chunk, 8 + body.Length, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(chunk);
        }

        private static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static int ReadInt(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
    }

    /// <summary>A region of a texture, as Sprite.Create makes it.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored, so the sprite keeps only its texture, whereas
            // Unity's Sprite keeps the region and pivot it was created with.
            return new Sprite { texture = texture };
        }
    }
}
