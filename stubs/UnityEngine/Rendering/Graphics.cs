// Stand-in for UnityEngine.Graphics (Unity's core module): Blit, the copy of a texture into a render
// texture, sampled with the source's filter and wrap modes.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Blit(source, dest, Vector2.one, Vector2.zero);
        }

        // Each destination texel samples the source at its centre's uv * scale + offset. A null
        // destination is the screen, which keeps no pixels here.
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
        {
            if (dest == null)
            {
                return;
            }
            TexelBuffer target = dest.Target();
            if (source is RenderTexture sourceTarget)
            {
                sourceTarget.Target();
            }
            for (int y = 0; y < target.Height; y++)
            {
                for (int x = 0; x < target.Width; x++)
                {
                    float u = (x + 0.5f) / target.Width * scale.x + offset.x;
                    float v = (y + 0.5f) / target.Height * scale.y + offset.y;
                    target.Set(x, y, 0, source != null ? source.SampleGpu(u, v) : Color.clear);
                }
            }
            if (dest.useMipMap && dest.autoGenerateMips)
            {
                target.UpdateMipmaps();
            }
        }
    }
}
