/*
 * Extension helpers that copy texture pixels to the CPU. GetReadableTexture blits any Texture2D
 * into a temporary render target and reads it back. GetFrameTexture uses that copy to cut a
 * sprite's rectangle into its own texture, and SaveToDisk encodes that cut as a PNG file. The
 * textures returned are new objects owned by the caller.
 */
using System.IO;
using UnityEngine;

namespace Rentetor.Tools {
    public static class TextureUtilities {
        public static Texture2D GetReadableTexture(this Texture2D source) {
            // ReadPixels reads from RenderTexture.active, so the caller's active target is saved
            // here and restored afterwards.
            var lastRenderTexture = RenderTexture.active;
            var temp = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.Default,
                RenderTextureReadWrite.Linear);
            UnityEngine.Graphics.Blit(source, temp);
            RenderTexture.active = temp;

            var result = new Texture2D(source.width, source.height);
            result.filterMode = FilterMode.Point;
            // Copies from the active temporary target into the new texture; Apply uploads the
            // result.
            result.ReadPixels(new Rect(0, 0, temp.width, temp.height), 0, 0);
            result.Apply();

            RenderTexture.active = lastRenderTexture;
            RenderTexture.ReleaseTemporary(temp);

            return result;
        }

        public static Texture2D GetFrameTexture(this Sprite sprite) {
            var rect = sprite.textureRect;

            // Casting truncates any fractional rect coordinates.
            var xScan = (int) rect.x;
            var yScan = (int) rect.y;
            var width = (int) rect.width;
            var height = (int) rect.height;

            var result = new Texture2D(width, height);

            var texture = sprite.texture.GetReadableTexture();
            // Example: rect (128,0,64,32) reads x 128 to 191 and y 0 to 31 into 0 to 63 and 0 to
            // 31 of the result.
            for (var x = xScan; x < xScan + width; x++) {
                for (var y = yScan; y < yScan + height; y++) {
                    var color = texture.GetPixel(x, y);
                    result.SetPixel(x - xScan, y - yScan, color);
                }
            }
            // The readable copy is only scratch space and is destroyed once its pixels are copied.
            Object.DestroyImmediate(texture);

            return result;
        }

        public static void SaveToDisk(this Sprite sprite, string directory, string fileName) {
            if (sprite is null)
                return;

            var frame = sprite.GetFrameTexture();
            var bytes = frame.EncodeToPNG();
            Object.DestroyImmediate(frame);
            // The path is built as directory, slash, name, then ".png".
            File.WriteAllBytes(directory + "/" + fileName + ".png", bytes);
        }
    }
}
