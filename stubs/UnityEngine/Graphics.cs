// Stand-in for the Unity engine: Graphics.Blit, as an image effect calls it from OnRenderImage. Nothing is drawn; each blit is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Graphics
    {
        public struct Blitted
        {
            public Texture source;
            public RenderTexture destination;
            public Material material;
        }

        public static readonly List<Blitted> blits = new List<Blitted>();

        public static void Blit(Texture source, RenderTexture destination, Material material)
        {
            blits.Add(new Blitted { source = source, destination = destination, material = material });
        }
    }
}
