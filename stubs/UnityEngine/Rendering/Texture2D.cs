// Stand-in for UnityEngine.Texture2D (Unity's core module): a CPU copy of the texels that the pixel
// accessors read and write, and a GPU copy refreshed by Apply (what Blit and rendering read), as in Unity.
using System;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private static Texture2D s_white;
        private static Texture2D s_black;
        private static Texture2D s_clear;
        private static Texture2D s_red;
        private static Texture2D s_gray;
        private static Texture2D s_normal;

        // The script-side copy; null once the texture was made no longer readable.
        private TexelBuffer _cpu;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
            : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            _cpu = new TexelBuffer(width, height, textureFormat, mipChain);
            _gpu = _cpu.Clone();
            isDataSRGB = !linear;
        }

        public TextureFormat format => _gpu.Format;

        public override bool isReadable => _cpu != null;

        public bool isDataSRGB { get; private set; }

        public static Texture2D whiteTexture => Builtin(ref s_white, "UnityWhite", Color.white);

        public static Texture2D blackTexture => Builtin(ref s_black, "UnityBlack", Color.black);

        public static Texture2D clearTexture => Builtin(ref s_clear, "UnityClear", Color.clear);

        public static Texture2D redTexture => Builtin(ref s_red, "UnityRed", Color.red);

        public static Texture2D grayTexture => Builtin(ref s_gray, "UnityGrey", new Color(0.5f, 0.5f, 0.5f, 0.5f));

        public static Texture2D normalTexture => Builtin(ref s_normal, "UnityNormalMap", new Color(0.5f, 0.5f, 1f, 0.5f));

        // Unity's built-in textures are 4x4 and filled with one colour.
        private static Texture2D Builtin(ref Texture2D cache, string name, Color color)
        {
            if (!cache)
            {
                cache = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = name };
                var pixels = new Color[16];
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = color;
                }
                cache.SetPixels(pixels);
                cache.Apply(false, false);
            }
            return cache;
        }

        // Changes size, format and mip chain; the contents become undefined (zero here).
        public bool Reinitialize(int width, int height)
        {
            return Reinitialize(width, height, format, _gpu.MipCount > 1);
        }

        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            if (!isReadable)
            {
                throw NotReadable();
            }
            _cpu = new TexelBuffer(width, height, format, hasMipMap);
            _gpu = _cpu.Clone();
            return true;
        }

        // ---- single pixels ----

        public Color GetPixel(int x, int y) => GetPixel(x, y, 0);

        public Color GetPixel(int x, int y, int mipLevel)
        {
            TexelBuffer cpu = Readable();
            cpu.CheckMip(mipLevel);
            return cpu.GetWrapped(x, y, mipLevel, wrapModeU, wrapModeV);
        }

        public Color GetPixelBilinear(float u, float v)
        {
            return Readable().Sample(u, v, FilterMode.Bilinear, wrapModeU, wrapModeV);
        }

        public void SetPixel(int x, int y, Color color) => SetPixel(x, y, color, 0);

        public void SetPixel(int x, int y, Color color, int mipLevel)
        {
            TexelBuffer cpu = Readable();
            cpu.CheckMip(mipLevel);
            int w = cpu.MipWidth(mipLevel);
            int h = cpu.MipHeight(mipLevel);
            cpu.Set(TexelBuffer.Wrap(x, w, wrapModeU), TexelBuffer.Wrap(y, h, wrapModeV), mipLevel, color);
        }

        // ---- blocks of pixels (rows from the bottom, left to right) ----

        public Color[] GetPixels() => GetPixels(0);

        public Color[] GetPixels(int miplevel)
        {
            TexelBuffer cpu = Readable();
            cpu.CheckMip(miplevel);
            return GetPixels(0, 0, cpu.MipWidth(miplevel), cpu.MipHeight(miplevel), miplevel);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => GetPixels(x, y, blockWidth, blockHeight, 0);

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            TexelBuffer cpu = Readable();
            CheckBlock(cpu, x, y, blockWidth, blockHeight, miplevel);
            var result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    result[row * blockWidth + col] = cpu.Get(x + col, y + row, miplevel);
                }
            }
            return result;
        }

        public void SetPixels(Color[] colors) => SetPixels(colors, 0);

        public void SetPixels(Color[] colors, int miplevel)
        {
            TexelBuffer cpu = Readable();
            cpu.CheckMip(miplevel);
            SetPixels(0, 0, cpu.MipWidth(miplevel), cpu.MipHeight(miplevel), colors, miplevel);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) => SetPixels(x, y, blockWidth, blockHeight, colors, 0);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
        {
            TexelBuffer cpu = Readable();
            CheckBlock(cpu, x, y, blockWidth, blockHeight, miplevel);
            if (colors == null)
            {
                throw new ArgumentNullException(nameof(colors));
            }
            if (colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    cpu.Set(x + col, y + row, miplevel, colors[row * blockWidth + col]);
                }
            }
        }

        public Color32[] GetPixels32() => GetPixels32(0);

        public Color32[] GetPixels32(int miplevel)
        {
            Color[] colors = GetPixels(miplevel);
            var result = new Color32[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                result[i] = colors[i];
            }
            return result;
        }

        public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);

        public void SetPixels32(Color32[] colors, int miplevel)
        {
            TexelBuffer cpu = Readable();
            cpu.CheckMip(miplevel);
            SetPixels32(0, 0, cpu.MipWidth(miplevel), cpu.MipHeight(miplevel), colors, miplevel);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors) => SetPixels32(x, y, blockWidth, blockHeight, colors, 0);

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors, int miplevel)
        {
            if (colors == null)
            {
                throw new ArgumentNullException(nameof(colors));
            }
            var converted = new Color[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                converted[i] = colors[i];
            }
            SetPixels(x, y, blockWidth, blockHeight, converted, miplevel);
        }

        private static void CheckBlock(TexelBuffer cpu, int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            cpu.CheckMip(miplevel);
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0
                || x + blockWidth > cpu.MipWidth(miplevel) || y + blockHeight > cpu.MipHeight(miplevel))
            {
                throw new ArgumentException("The block (" + x + ", " + y + ", " + blockWidth + ", " + blockHeight + ") is outside the texture bounds.");
            }
        }

        // ---- raw data ----

        public byte[] GetRawTextureData()
        {
            return (byte[])Readable().Data.Clone();
        }

        // Unity hands out a view on the texture memory; here it is a copy of it, so writes to the array
        // reach the texture through SetPixelData or LoadRawTextureData.
        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            TexelBuffer cpu = Readable();
            int size = Marshal.SizeOf<T>();
            var values = new T[cpu.Data.Length / size];
            Span<byte> target = MemoryMarshal.AsBytes(values.AsSpan());
            cpu.Data.AsSpan(0, target.Length).CopyTo(target);
            return new NativeArray<T>(values, Allocator.None);
        }

        public void LoadRawTextureData(byte[] data)
        {
            TexelBuffer cpu = Readable();
            if (data == null || data.Length < cpu.Data.Length)
            {
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            Buffer.BlockCopy(data, 0, cpu.Data, 0, cpu.Data.Length);
        }

        public void SetPixelData<T>(T[] data, int mipLevel, int sourceDataStartIndex = 0) where T : struct
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            TexelBuffer cpu = Readable();
            cpu.CheckMip(mipLevel);
            ReadOnlySpan<byte> source = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(data));
            int start = sourceDataStartIndex * Marshal.SizeOf<T>();
            int count = cpu.MipByteCount(mipLevel);
            if (start < 0 || source.Length - start < count)
            {
                throw new ArgumentException("SetPixelData: not enough data provided for mip level " + mipLevel + ".");
            }
            source.Slice(start, count).CopyTo(cpu.Data.AsSpan(cpu.MipOffset(mipLevel), count));
        }

        public void SetPixelData<T>(NativeArray<T> data, int mipLevel, int sourceDataStartIndex = 0) where T : struct
        {
            SetPixelData(data.ToArray(), mipLevel, sourceDataStartIndex);
        }

        // ---- upload and read-back ----

        public void Apply() => Apply(true, false);

        public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            TexelBuffer cpu = Readable();
            if (updateMipmaps)
            {
                cpu.UpdateMipmaps();
            }
            _gpu = cpu.Clone();
            if (makeNoLongerReadable)
            {
                _cpu = null;
            }
        }

        // Copies pixels from the active render texture (the screen, which is blank here, when none is
        // active) into this texture at (destX, destY), rows counted from the bottom.
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            TexelBuffer cpu = Readable();
            RenderTexture active = RenderTexture.active;
            int sx = (int)source.x;
            int sy = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int row = 0; row < h; row++)
            {
                for (int col = 0; col < w; col++)
                {
                    int tx = destX + col;
                    int ty = destY + row;
                    if (tx < 0 || ty < 0 || tx >= cpu.Width || ty >= cpu.Height)
                    {
                        continue;
                    }
                    Color color = Color.clear;
                    if (active != null)
                    {
                        int rx = sx + col;
                        int ry = sy + row;
                        // Source pixels outside the active render texture are quietly read as
                        // clear here, while Unity logs a "Trying to read pixel out of bounds"
                        // error when the source rectangle goes past the render target.
                        if (rx >= 0 && ry >= 0 && rx < active.width && ry < active.height)
                        {
                            color = active.Target().Get(rx, ry, 0);
                        }
                    }
                    cpu.Set(tx, ty, 0, color);
                }
            }
            if (recalculateMipMaps)
            {
                cpu.UpdateMipmaps();
            }
        }

        private TexelBuffer Readable()
        {
            if (_cpu == null)
            {
                throw NotReadable();
            }
            return _cpu;
        }

        private UnityException NotReadable()
        {
            return new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
        }
    }
}
