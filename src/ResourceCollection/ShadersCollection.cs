/*
 * Holds the colored and gray shaders; inst reads this component off the MainResourcesCollection
 * object again on each access.
 */
using UnityEngine;
using GameCore.Data;

namespace ResourceCollection
{
    public class ShadersCollection : MonoBehaviour 
    {
        public Shader shaderColored;
        public Shader shaderGray;

        public static ShadersCollection inst
        {
            get
            {
                return MainResourcesCollection.inst.GetComponent<ShadersCollection>();
            }
        }
    }
}
