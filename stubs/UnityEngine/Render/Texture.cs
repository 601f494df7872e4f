// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Sprite: sizes and pixels kept in memory; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        // RGBA, 4 bytes a pixel, rows from the bottom as Unity counts them.
        private byte[] m_Pixels;

        /// <summary>
        /// Unity's Texture2D has no constructor without a size; this one gives a 0×0 texture whose
        /// pixel buffer is empty.
        /// </summary>
        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        private byte[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height * 4) m_Pixels = new byte[Math.Max(0, m_Width * m_Height * 4)];
                return m_Pixels;
            }
        }

        // Nothing is drawn, so the screen reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            byte[] p = Pixels;
            // Only the rectangle's size is used, trimmed to fit the texture, and its position is
            // ignored, whereas Unity reads that region of the current render target.
            int w = Math.Min((int)source.width, m_Width - destX), h = Math.Min((int)source.height, m_Height - destY);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = ((destY + y) * m_Width + destX + x) * 4;
                    p[i] = p[i + 1] = p[i + 2] = 0;
                    p[i + 3] = 255;
                }
        }

        // A real PNG (8-bit RGBA, no filtering) of the pixels held.
        public byte[] EncodeToPNG()
        {
            byte[] p = Pixels;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = m_Height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    z.Write(p, y * m_Width * 4, m_Width * 4);
                }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)m_Width);
            BigEndian(header, 4, (uint)m_Height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] buffer = new byte[12 + data.Length];
            BigEndian(buffer, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) buffer[4 + i] = (byte)type[i];
            Array.Copy(data, 0, buffer, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buffer[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(buffer, 8 + data.Length, ~crc);
            s.Write(buffer, 0, buffer.Length);
        }

        private static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        Default = 7,
    }

    public class RenderTexture : Texture
    {
        [SerializeField] private int m_Depth;
        [SerializeField] private RenderTextureFormat m_Format;

        public RenderTexture() { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
        }
    }

    public class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private float m_PixelsPerUnit = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = pivot;
            s.m_PixelsPerUnit = pixelsPerUnit;
            if (texture != null) s.name = texture.name;
            return s;
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect textureRect { get { return m_Rect; } }

        // In sprite-local units: the pivot is the origin.
        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                return new Bounds(new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
    }
}
