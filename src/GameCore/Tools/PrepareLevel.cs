/*
 * Prepare turns a level hierarchy into its runtime form. First every MeshRenderer loses reflection
 * probes and every object is marked static. Then each assigned group gets its layer or tag, its
 * existing collider removed and, where a MeshRenderer exists, a fresh collider. After that, shadow
 * settings are applied to NoShadows and ShadowCasters, the Disabled objects are deactivated, and
 * the sound map root is set up. Because ShadowCasters runs after NoShadows, its settings win on
 * objects listed in both, and the sound map's non-static flag overrides the earlier static pass.
 */
using UnityEngine;

namespace GameCore.Tools {
  public class PrepareLevel: MonoBehaviour {
    public GameObject Decors;
    public GameObject Floor;
    public GameObject FloorTransparent;
    public GameObject Walls;
    public GameObject WallsTransparent;
    public GameObject Roofs;
    public GameObject Obstacles;
    public GameObject[] NoShadows;
    public GameObject[] Disabled;
    public GameObject ShadowCasters;
    public GameObject SoundMap;

    public void Prepare() {
      // These two passes cover this object and every descendant, including all the groups handled
      // below.
      ActRecursively(gameObject, go => {
        MeshRenderer renderer = go.GetComponent<MeshRenderer>();

        if (renderer != null) {
          renderer.reflectionProbeUsage =
            UnityEngine.Rendering.ReflectionProbeUsage.Off;
        }
      });
      ActRecursively(gameObject, go => go.isStatic = true);

      // Each group handler applies to the group root and all its descendants; an unassigned group
      // is skipped.
      ActRecursively(Decors, PrepareDecors);
      ActRecursively(Floor, PrepareFloor);
      ActRecursively(FloorTransparent, PrepareFloorTransparent);
      ActRecursively(Walls, PrepareWalls);
      ActRecursively(WallsTransparent, PrepareWallsTransparent);
      ActRecursively(Roofs, PrepareRoofs);
      ActRecursively(Obstacles, PrepareObstacles);

      for (var i = 0; i < NoShadows.Length; i++)
        ActRecursively(NoShadows[i], DisableShadows);

      for (var i = 0; i < Disabled.Length; i++)
        Disabled[i].SetActiveSafe(false);

      // This runs after NoShadows, so objects in both end up casting shadows and not receiving
      // them.
      ActRecursively(ShadowCasters, EnableShadows);

      // Only the SoundMap root itself is prepared here, not its children.
      PrepareSoundMap (SoundMap);
    }

    void PrepareDecors(GameObject go) {
      go.layer = LayerMask.NameToLayer("Decors");
      RemoveCollider(go);
    }

    void PrepareFloor(GameObject go) {
      go.layer = LayerMask.NameToLayer("Floor");
      RemoveCollider(go);

      // Only objects with a MeshRenderer get a MeshCollider built from their mesh; others are left
      // with no collider.
      if (go.GetComponent<MeshRenderer>())
        go.AddComponent<MeshCollider>();
    }

    void PrepareFloorTransparent(GameObject go) {
      go.layer = LayerMask.NameToLayer("FloorTransparent");
      RemoveCollider(go);

      if (go.GetComponent<MeshRenderer>()) {
        // The transparent floor is hidden from view but still gets a BoxCollider, which Unity
        // sizes to the renderer's bounds.
        go.GetComponent<MeshRenderer>().enabled = false;
        go.AddComponent<BoxCollider>();
      }
    }

    void PrepareWalls(GameObject go) {
      go.layer = LayerMask.NameToLayer("Walls");
      RemoveCollider(go);

      if (go.GetComponent<MeshRenderer>())
        go.AddComponent<MeshCollider>();
    }

    void PrepareWallsTransparent(GameObject go) {
      go.layer = LayerMask.NameToLayer("WallsTransparent");
      RemoveCollider(go);

      if (go.GetComponent<MeshRenderer>())
        go.AddComponent<MeshCollider>();
    }

    void PrepareRoofs(GameObject go) {
      // Roofs are identified by tag and keep whatever layer they already had.
      go.tag = "Roof";
      RemoveCollider(go);

      if (go.GetComponent<MeshRenderer>())
        go.AddComponent<MeshCollider>();
    }

    void PrepareObstacles(GameObject go) {
      go.layer = LayerMask.NameToLayer("Obstacles");
      RemoveCollider(go);

      if (go.GetComponent<MeshRenderer>())
        go.AddComponent<MeshCollider>();
    }

    void PrepareSoundMap(GameObject go) {
      go.layer = LayerMask.NameToLayer("Minimap");
      go.isStatic = false;
      RemoveCollider(go);

      if (go.GetComponent<MeshRenderer>())
        go.AddComponent<MeshCollider>();
    }

    void RemoveCollider(GameObject go) {
      Collider c = go.GetComponent<Collider>();

      if (c == null)
        return;

      // DestroyImmediate removes the collider within this call, before the handler adds the new
      // one. Only the first Collider found is removed.
      DestroyImmediate(c);
    }

    void EnableShadows(GameObject go) {
      if (go == null)
        return;

      MeshRenderer renderer = go.GetComponent<MeshRenderer>();

      if (renderer == null)
        return;

      renderer.enabled = true;
      // Casters are force-enabled, cast two-sided shadows and receive none.
      renderer.shadowCastingMode =
        UnityEngine.Rendering.ShadowCastingMode.TwoSided;
      renderer.receiveShadows = false;
    }

    void DisableShadows(GameObject go) {
      if (go == null)
        return;

      MeshRenderer renderer = go.GetComponent<MeshRenderer>();

      if (renderer == null)
        return;

      renderer.shadowCastingMode =
        UnityEngine.Rendering.ShadowCastingMode.Off;
      renderer.receiveShadows = true;
    }

    /// <summary>
    /// Walks depth-first, applying the action to the parent before its children; a null parent does
    /// nothing.
    /// </summary>
    static void ActRecursively(GameObject parent, System.Action<GameObject> action) {
      if (parent == null)
        return;

      action(parent);

      foreach (Transform child in parent.transform)
        ActRecursively(child.gameObject, action);
    }
  }
}
