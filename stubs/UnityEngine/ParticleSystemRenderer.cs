// Stand-in for the Unity engine (particles): ParticleSystemRenderer.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
    }
}
