// Stand-in for the Unity engine (assets): a texture a camera renders into; nothing is rendered here.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
