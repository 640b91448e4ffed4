// Stand-in for the Unity engine (assets): a texture of pixels. A blank one (missing art) is one white pixel.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The colour at the (u, v) texture coordinate: a blank texture is white everywhere.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            return Color.white;
        }
    }
}
