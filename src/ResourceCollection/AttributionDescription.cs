/*
 * Holds two serialized lists of descriptions, one for the maniac and one for survivors, and each
 * entry pairs a name with a tag name and a tag description. The instance is found lazily on the
 * object named ResourceCollection.
 */
using System.Collections.Generic;
using UnityEngine;


namespace ResourceCollection
{
    public class AttributionDescription : MonoBehaviour
    {
        #region Singltone
        private static AttributionDescription instace;
        public static AttributionDescription Instace
        {
            get
            {
                // The search repeats on each access while the cached reference is still null.
                if(instace == null)
                {
                    instace = GameObject.Find("ResourceCollection").GetComponent<AttributionDescription>();
                }
                return instace;
            }
        }
        #endregion Singltone

        public List<Description> maniacAttribution = new List<Description>();
        public List<Description> survivorAttribution = new List<Description>();

        [System.Serializable]
        public class Description
        {
            public string name;
            public string tagName;
            public string tagDescription;

            public Description(string _name, string _tagName, string _description)
            {
                name = _name;
                tagName = _tagName;
                tagDescription = _description;
            }
        }
    }
}
