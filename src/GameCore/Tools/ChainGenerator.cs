/*
 * Builds a hanging chain of rigidbody links under this object on Awake. Generate first removes all
 * existing children, so running it again replaces the chain instead of adding to it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Tools
{
    public class ChainGenerator : MonoBehaviour
    {
        private const float shift = 0.45f;

        public Rigidbody linkPrefab;
        public int length = 10;
        public float scale = 1;

        private void Awake()
        {
            Generate();
        }

        public void Generate()
        {
            List<GameObject> children = new List<GameObject>();
            foreach (Transform child in transform) children.Add(child.gameObject);
            // Children are collected first because destroying while iterating the transform would
            // change the set being enumerated. DestroyImmediate removes them before the new links
            // are created.
            children.ForEach(Object.DestroyImmediate);

            Rigidbody lastLink = null;
            for (int i = 0; i < length; i++)
            {
                var link = Instantiate(linkPrefab, transform);
                // Each link sits 0.45 × scale below the previous one; with scale 2, link 3 is 2.7
                // units down.
                link.transform.localPosition = Vector3.down * shift * i * scale;
                // Links alternate between 0° and 90° around Y.
                link.transform.rotation = Quaternion.Euler(0, i % 2 != 0 ? 90 : 0, 0);
                link.transform.localScale *= scale;
                if (lastLink != null)
                {
                    var joint = link.gameObject.AddComponent<FixedJoint>();
                    joint.connectedBody = lastLink;
                }
                else
                {
                    // The first link is kinematic and anchors the chain. Each later link is held
                    // to the previous one by a FixedJoint.
                    link.isKinematic = true;
                }
                lastLink = link;
            }
        }
    }
}
