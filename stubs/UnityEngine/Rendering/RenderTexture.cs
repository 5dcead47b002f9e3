// Stand-in for UnityEngine.RenderTexture, RenderTextureFormat and RenderTextureReadWrite (Unity's core
// module): a texture that lives only on the "GPU" side, the active target that ReadPixels reads, and the
// pool of temporary render textures.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        DefaultHDR = 9,
        ARGBFloat = 11,
        RGFloat = 12,
        RGHalf = 13,
        RFloat = 14,
        RHalf = 15,
        R8 = 16,
        BGRA32 = 20,
        RG16 = 25
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture s_active;
        private static readonly List<RenderTexture> s_freeTemporaries = new List<RenderTexture>();

        private int _width;
        private int _height;
        private bool _created;

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
            : this(width, height, depth, format, RenderTextureReadWrite.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            _width = width;
            _height = height;
            this.depth = depth;
            this.format = format;
            this.readWrite = readWrite;
        }

        public static RenderTexture active
        {
            get => s_active ? s_active : null;
            set => s_active = value;
        }

        public override int width
        {
            get => _width;
            set => Resize(value, _height);
        }

        public override int height
        {
            get => _height;
            set => Resize(_width, value);
        }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        public RenderTextureReadWrite readWrite { get; }

        public bool useMipMap { get; set; }

        public bool autoGenerateMips { get; set; } = true;

        public int antiAliasing { get; set; } = 1;

        // True while the texture was handed out by GetTemporary and not released yet.
        internal bool IsTemporaryInUse { get; private set; }

        private void Resize(int width, int height)
        {
            if (_created)
            {
                Debug.LogError("Setting the size of a render texture that is already created is not supported.");
                return;
            }
            _width = width;
            _height = height;
        }

        public bool Create()
        {
            if (!_created)
            {
                // Allocates only colour texels, width by height in the format StorageFormat gives,
                // with mips if useMipMap is set; unlike Unity, depth and antiAliasing add no depth
                // buffer and no multisampled storage.
                _gpu = new TexelBuffer(_width, _height, StorageFormat(format), useMipMap);
                _created = true;
            }
            return true;
        }

        public bool IsCreated() => _created;

        public void Release()
        {
            _gpu = null;
            _created = false;
        }

        /// <summary>
        /// The empty body leaves the texels as they were, whereas in Unity the contents are
        /// undefined after this hint.
        /// </summary>
        public void DiscardContents()
        {
        }

        // Rendering into a texture creates it on first use, as in Unity.
        internal TexelBuffer Target()
        {
            Create();
            return _gpu;
        }

        internal override void DestroyNow()
        {
            Release();
            if (s_active == this)
            {
                s_active = null;
            }
            s_freeTemporaries.Remove(this);
            base.DestroyNow();
        }

        /// <summary>
        /// Unlike Unity, the half formats are stored as 32-bit floats, so they keep more precision.
        /// Depth is stored as one float channel, and ARGB32, BGRA32, Default and any format not
        /// listed here are stored as 8-bit RGBA.
        /// </summary>
        private static TextureFormat StorageFormat(RenderTextureFormat format)
        {
            switch (format)
            {
                case RenderTextureFormat.ARGBHalf:
                case RenderTextureFormat.DefaultHDR:
                case RenderTextureFormat.ARGBFloat:
                    return TextureFormat.RGBAFloat;
                case RenderTextureFormat.RGFloat:
                case RenderTextureFormat.RGHalf:
                    return TextureFormat.RGFloat;
                case RenderTextureFormat.RFloat:
                case RenderTextureFormat.RHalf:
                case RenderTextureFormat.Depth:
                    return TextureFormat.RFloat;
                case RenderTextureFormat.R8:
                    return TextureFormat.R8;
                case RenderTextureFormat.RG16:
                    return TextureFormat.RG16;
                default:
                    return TextureFormat.RGBA32;
            }
        }

        // ---- temporaries: released ones are kept and handed out again for the same description ----

        public static RenderTexture GetTemporary(int width, int height)
            => GetTemporary(width, height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
            => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
            => GetTemporary(width, height, depthBuffer, format, RenderTextureReadWrite.Default, 1);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            => GetTemporary(width, height, depthBuffer, format, readWrite, 1);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            // Unity frees temporaries left unused for a few frames, but here released ones stay
            // pooled until they are destroyed or the host resets. Destroyed ones are dropped first
            // so that Find cannot hand them out.
            s_freeTemporaries.RemoveAll(rt => !rt);
            RenderTexture texture = s_freeTemporaries.Find(rt => rt._width == width && rt._height == height && rt.depth == depthBuffer
                && rt.format == format && rt.readWrite == readWrite && rt.antiAliasing == antiAliasing);
            if (texture != null)
            {
                s_freeTemporaries.Remove(texture);
            }
            else
            {
                texture = new RenderTexture(width, height, depthBuffer, format, readWrite)
                {
                    antiAliasing = antiAliasing,
                    name = "TempBuffer " + width + "x" + height
                };
            }
            texture.IsTemporaryInUse = true;
            texture.Create();
            return texture;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (!temp || !temp.IsTemporaryInUse)
            {
                return;
            }
            temp.IsTemporaryInUse = false;
            s_freeTemporaries.Add(temp);
        }

        // Host.Reset: forgets the active target and the pool.
        internal static void ResetState()
        {
            s_active = null;
            s_freeTemporaries.Clear();
        }
    }
}
