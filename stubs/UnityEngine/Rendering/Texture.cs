// Stand-in for UnityEngine.Texture, TextureFormat, FilterMode and TextureWrapMode (Unity's core module):
// the size, sampling settings and a pixel store shared by Texture2D and RenderTexture. A texture here
// keeps its texels in memory in their format; "the GPU copy" is what Blit and rendering read.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        BGRA32 = 14,
        RFloat = 18,
        RGFloat = 19,
        RGBAFloat = 20,
        RG16 = 62,
        R8 = 63
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public class Texture : Object
    {
        private FilterMode _filterMode = FilterMode.Bilinear;
        private TextureWrapMode _wrapModeU;
        private TextureWrapMode _wrapModeV;

        // What rendering and Blit read: for a Texture2D the data as of the last Apply.
        internal TexelBuffer _gpu;

        protected Texture()
        {
        }

        public virtual int width
        {
            get => _gpu != null ? _gpu.Width : 0;
            set => throw new NotSupportedException("Setting the width of this texture is not supported.");
        }

        public virtual int height
        {
            get => _gpu != null ? _gpu.Height : 0;
            set => throw new NotSupportedException("Setting the height of this texture is not supported.");
        }

        public virtual bool isReadable => false;

        public int mipmapCount => _gpu != null ? _gpu.MipCount : 1;

        public Vector2 texelSize => new Vector2(1f / width, 1f / height);

        public FilterMode filterMode
        {
            get => _filterMode;
            set => _filterMode = value;
        }

        public TextureWrapMode wrapMode
        {
            get => _wrapModeU;
            set
            {
                _wrapModeU = value;
                _wrapModeV = value;
            }
        }

        public TextureWrapMode wrapModeU
        {
            get => _wrapModeU;
            set => _wrapModeU = value;
        }

        public TextureWrapMode wrapModeV
        {
            get => _wrapModeV;
            set => _wrapModeV = value;
        }

        // Samples the GPU copy at normalized coordinates with this texture's filter and wrap modes.
        internal Color SampleGpu(float u, float v)
        {
            if (_gpu == null)
            {
                return Color.clear;
            }
            return _gpu.Sample(u, v, _filterMode, _wrapModeU, _wrapModeV);
        }
    }

    // Texels of one texture with all its mip levels, stored as bytes in the texture's format.
    internal sealed class TexelBuffer
    {
        // Not readonly, so that Object.Instantiate copies a texture's texels.
        public int Width;
        public int Height;
        public int MipCount;
        public TextureFormat Format;
        public int BytesPerPixel;
        public byte[] Data;
        private int[] _mipOffsets;

        public TexelBuffer(int width, int height, TextureFormat format, bool mipChain)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Texture dimensions must be positive (got " + width + "x" + height + ").");
            }
            Width = width;
            Height = height;
            Format = format;
            BytesPerPixel = GetBytesPerPixel(format);
            MipCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(width, height), 2)) : 1;
            _mipOffsets = new int[MipCount + 1];
            for (int mip = 0; mip < MipCount; mip++)
            {
                _mipOffsets[mip + 1] = _mipOffsets[mip] + MipWidth(mip) * MipHeight(mip) * BytesPerPixel;
            }
            Data = new byte[_mipOffsets[MipCount]];
        }

        public static int GetBytesPerPixel(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8:
                case TextureFormat.R8:
                    return 1;
                case TextureFormat.RG16:
                    return 2;
                case TextureFormat.RGB24:
                    return 3;
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                case TextureFormat.BGRA32:
                case TextureFormat.RFloat:
                    return 4;
                case TextureFormat.RGFloat:
                    return 8;
                case TextureFormat.RGBAFloat:
                    return 16;
                default:
                    throw new ArgumentException("Unsupported texture format " + format + ".");
            }
        }

        public static bool HasAlpha(TextureFormat format)
        {
            return format == TextureFormat.Alpha8 || format == TextureFormat.RGBA32 || format == TextureFormat.ARGB32
                || format == TextureFormat.BGRA32 || format == TextureFormat.RGBAFloat;
        }

        public int MipWidth(int mip) => Math.Max(1, Width >> mip);

        public int MipHeight(int mip) => Math.Max(1, Height >> mip);

        public int MipOffset(int mip) => _mipOffsets[mip];

        public int MipByteCount(int mip) => _mipOffsets[mip + 1] - _mipOffsets[mip];

        public void CheckMip(int mip)
        {
            if (mip < 0 || mip >= MipCount)
            {
                throw new ArgumentException("Invalid mip level " + mip + " (the texture has " + MipCount + ").");
            }
        }

        public TexelBuffer Clone()
        {
            var copy = (TexelBuffer)MemberwiseClone();
            copy.Data = (byte[])Data.Clone();
            return copy;
        }

        public Color Get(int x, int y, int mip)
        {
            int offset = _mipOffsets[mip] + (y * MipWidth(mip) + x) * BytesPerPixel;
            return Decode(offset);
        }

        public void Set(int x, int y, int mip, Color color)
        {
            int offset = _mipOffsets[mip] + (y * MipWidth(mip) + x) * BytesPerPixel;
            Encode(offset, color);
        }

        // Reads a texel with wrapped coordinates.
        public Color GetWrapped(int x, int y, int mip, TextureWrapMode wrapU, TextureWrapMode wrapV)
        {
            return Get(Wrap(x, MipWidth(mip), wrapU), Wrap(y, MipHeight(mip), wrapV), mip);
        }

        /// <summary>
        /// Always reads mip 0, so Trilinear acts like Bilinear and no mip level is chosen, unlike
        /// sampling on Unity's GPU.
        /// </summary>
        public Color Sample(float u, float v, FilterMode filter, TextureWrapMode wrapU, TextureWrapMode wrapV)
        {
            if (filter == FilterMode.Point)
            {
                return GetWrapped((int)Math.Floor(u * Width), (int)Math.Floor(v * Height), 0, wrapU, wrapV);
            }
            float fx = u * Width - 0.5f;
            float fy = v * Height - 0.5f;
            int x0 = (int)Math.Floor(fx);
            int y0 = (int)Math.Floor(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color bottom = Color.LerpUnclamped(GetWrapped(x0, y0, 0, wrapU, wrapV), GetWrapped(x0 + 1, y0, 0, wrapU, wrapV), tx);
            Color top = Color.LerpUnclamped(GetWrapped(x0, y0 + 1, 0, wrapU, wrapV), GetWrapped(x0 + 1, y0 + 1, 0, wrapU, wrapV), tx);
            return Color.LerpUnclamped(bottom, top, ty);
        }

        public static int Wrap(int value, int size, TextureWrapMode mode)
        {
            switch (mode)
            {
                case TextureWrapMode.Clamp:
                    return Math.Min(Math.Max(value, 0), size - 1);
                case TextureWrapMode.Mirror:
                {
                    int period = size * 2;
                    int m = ((value % period) + period) % period;
                    return m < size ? m : period - 1 - m;
                }
                case TextureWrapMode.MirrorOnce:
                {
                    int m = value < 0 ? -value - 1 : value;
                    return Math.Min(m, size - 1);
                }
                default:
                    return ((value % size) + size) % size;
            }
        }

        // Rebuilds every mip level below the first by averaging 2x2 blocks of the level above.
        public void UpdateMipmaps()
        {
            for (int mip = 1; mip < MipCount; mip++)
            {
                int w = MipWidth(mip);
                int h = MipHeight(mip);
                int pw = MipWidth(mip - 1);
                int ph = MipHeight(mip - 1);
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        int sx = Math.Min(x * 2, pw - 1);
                        int sy = Math.Min(y * 2, ph - 1);
                        int sx1 = Math.Min(sx + 1, pw - 1);
                        int sy1 = Math.Min(sy + 1, ph - 1);
                        Color sum = Get(sx, sy, mip - 1) + Get(sx1, sy, mip - 1) + Get(sx, sy1, mip - 1) + Get(sx1, sy1, mip - 1);
                        Set(x, y, mip, sum / 4f);
                    }
                }
            }
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Min(Math.Max(value, 0f), 1f) * 255f);
        }

        private Color Decode(int o)
        {
            byte[] d = Data;
            switch (Format)
            {
                case TextureFormat.Alpha8:
                    return new Color(1f, 1f, 1f, d[o] / 255f);
                case TextureFormat.R8:
                    return new Color(d[o] / 255f, 0f, 0f, 1f);
                case TextureFormat.RG16:
                    return new Color(d[o] / 255f, d[o + 1] / 255f, 0f, 1f);
                case TextureFormat.RGB24:
                    return new Color(d[o] / 255f, d[o + 1] / 255f, d[o + 2] / 255f, 1f);
                case TextureFormat.RGBA32:
                    return new Color(d[o] / 255f, d[o + 1] / 255f, d[o + 2] / 255f, d[o + 3] / 255f);
                case TextureFormat.ARGB32:
                    return new Color(d[o + 1] / 255f, d[o + 2] / 255f, d[o + 3] / 255f, d[o] / 255f);
                case TextureFormat.BGRA32:
                    return new Color(d[o + 2] / 255f, d[o + 1] / 255f, d[o] / 255f, d[o + 3] / 255f);
                case TextureFormat.RFloat:
                    return new Color(BitConverter.ToSingle(d, o), 0f, 0f, 1f);
                case TextureFormat.RGFloat:
                    return new Color(BitConverter.ToSingle(d, o), BitConverter.ToSingle(d, o + 4), 0f, 1f);
                default:
                    return new Color(BitConverter.ToSingle(d, o), BitConverter.ToSingle(d, o + 4),
                        BitConverter.ToSingle(d, o + 8), BitConverter.ToSingle(d, o + 12));
            }
        }

        private void Encode(int o, Color c)
        {
            byte[] d = Data;
            switch (Format)
            {
                case TextureFormat.Alpha8:
                    d[o] = ToByte(c.a);
                    break;
                case TextureFormat.R8:
                    d[o] = ToByte(c.r);
                    break;
                case TextureFormat.RG16:
                    d[o] = ToByte(c.r);
                    d[o + 1] = ToByte(c.g);
                    break;
                case TextureFormat.RGB24:
                    d[o] = ToByte(c.r);
                    d[o + 1] = ToByte(c.g);
                    d[o + 2] = ToByte(c.b);
                    break;
                case TextureFormat.RGBA32:
                    d[o] = ToByte(c.r);
                    d[o + 1] = ToByte(c.g);
                    d[o + 2] = ToByte(c.b);
                    d[o + 3] = ToByte(c.a);
                    break;
                case TextureFormat.ARGB32:
                    d[o] = ToByte(c.a);
                    d[o + 1] = ToByte(c.r);
                    d[o + 2] = ToByte(c.g);
                    d[o + 3] = ToByte(c.b);
                    break;
                case TextureFormat.BGRA32:
                    d[o] = ToByte(c.b);
                    d[o + 1] = ToByte(c.g);
                    d[o + 2] = ToByte(c.r);
                    d[o + 3] = ToByte(c.a);
                    break;
                case TextureFormat.RFloat:
                    WriteFloat(d, o, c.r);
                    break;
                case TextureFormat.RGFloat:
                    WriteFloat(d, o, c.r);
                    WriteFloat(d, o + 4, c.g);
                    break;
                default:
                    WriteFloat(d, o, c.r);
                    WriteFloat(d, o + 4, c.g);
                    WriteFloat(d, o + 8, c.b);
                    WriteFloat(d, o + 12, c.a);
                    break;
            }
        }

        private static void WriteFloat(byte[] data, int offset, float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Buffer.BlockCopy(bytes, 0, data, offset, 4);
        }
    }
}
