// Stand-in for UnityEngine.ImageConversion (Unity's image conversion module): PNG encoding and loading of
// a Texture2D's pixels, handed on to the BigGustave PNG package.
using System;
using BigGustave;

namespace UnityEngine
{
    public static class ImageConversion
    {
        // 8-bit RGBA when the texture's format has alpha, RGB otherwise. PNG rows run from the top, texture
        // rows from the bottom.
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            if (tex == null)
            {
                throw new ArgumentNullException(nameof(tex));
            }
            int width = tex.width;
            int height = tex.height;
            bool hasAlpha = TexelBuffer.HasAlpha(tex.format);
            Color32[] pixels = tex.GetPixels32();
            PngBuilder builder = PngBuilder.Create(width, height, hasAlpha);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, hasAlpha ? c.a : (byte)255, false), x, height - 1 - y);
                }
            }
            return builder.Save();
        }

        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return LoadImage(tex, data, false);
        }

        // Replaces size, format (ARGB32 for PNG) and contents. Only PNG data can be decoded here.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null)
            {
                throw new ArgumentNullException(nameof(tex));
            }
            if (data == null || data.Length == 0)
            {
                return false;
            }
            Png png;
            try
            {
                png = Png.Open(data);
            }
            catch (Exception)
            {
                return false;
            }
            tex.Reinitialize(png.Width, png.Height, TextureFormat.ARGB32, tex.mipmapCount > 1);
            var pixels = new Color32[png.Width * png.Height];
            for (int y = 0; y < png.Height; y++)
            {
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, png.Height - 1 - y);
                    pixels[y * png.Width + x] = new Color32(p.R, p.G, p.B, png.HasAlphaChannel ? p.A : (byte)255);
                }
            }
            tex.SetPixels32(pixels);
            tex.Apply(true, markNonReadable);
            return true;
        }
    }
}
