// Stand-in for the Unity engine (assets): a picture cut from a texture. A blank one (missing art) stands on a
// blank texture.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;

        public Texture2D texture
        {
            get
            {
                if ((object)m_Texture == null)
                    m_Texture = new Texture2D(1, 1);
                return m_Texture;
            }
        }
    }
}
