// Stand-in for the Unity engine (assets): the base of textures; nothing is drawn here, a texture only keeps
// its size.
namespace UnityEngine
{
    public abstract class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }
}
