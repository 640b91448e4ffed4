/*
 * Fades roof objects out when they block the camera's view of the current player. Start attaches a
 * TransparentObject to every Roof-tagged object that has a MeshRenderer. Each Update sphere-casts
 * from the camera toward the player and sets each roof's targetAlpha, and TransparentObject then
 * animates toward that value.
 */
using System.Collections;
using System.Collections.Generic;
using GameCore.Common.Game.Controller;
using UnityEngine;

public class CameraOpacity : MonoBehaviour
{
    [System.NonSerialized]
    public MoveController character;
    [System.NonSerialized]
    public Camera currentCamera;

    TransparentObject _roof;
    List<TransparentObject> roofsList = new List<TransparentObject>();

    static RaycastHit[] _raycastsSphere = new RaycastHit[500];
    static RaycastHit[] _raycastsSphere2 = new RaycastHit[500];

    void Start()
    {
        currentCamera = LevelController.instance.cameraController.dynamicCamera;
        IEnumerable<GameObject> rooves;

        rooves = GameObject.FindGameObjectsWithTag("Roof");

        foreach (var tempObj in rooves)
        {
            var meshRendComp = tempObj.GetComponent<MeshRenderer>();
            if (meshRendComp == null)
                continue;
            var inRoof = tempObj.AddComponent<TransparentObject>();
            inRoof.Init(meshRendComp);
            // Roofs start opaque, and disable lets TransparentObject switch the renderer off once
            // the roof is nearly invisible.
            inRoof.disable = true;
            inRoof.targetAlpha = 1;
            roofsList.Add(inRoof);
        }
    }

    void Update()
    {
        // Re-read every frame so the casts follow whichever player the camera currently tracks.
        character = LevelController.instance.cameraController.currentPlayer;

        var currentSphere = currentCamera.transform.position;
        float sphereRadius = 0.4f;

        // The first cast aims 1.5 units above the player's pivot and the second at the pivot
        // itself; both have radius 0.4 and length 100.
        Vector3 currentDir = character.transform.position + Vector3.up * 1.5f - currentCamera.transform.position;
        var hits = Physics.SphereCastNonAlloc(currentSphere, sphereRadius, currentDir.normalized, _raycastsSphere, 100);

        var hits2 = Physics.SphereCastNonAlloc(currentCamera.transform.position, 0.4f,
        (character.transform.position - currentCamera.transform.position).normalized, _raycastsSphere2, 100);
        bool hit;

        for (int i = 0, max = roofsList.Count; i < max; i++)
        {
            _roof = roofsList[i];
            hit = false;
            for (int j = 0; j < hits && hit == false; j++)
            {
                // Only a collider on the roof's own GameObject counts; colliders on child objects
                // do not match.
                if (_raycastsSphere[j].collider.gameObject != _roof.gameObject)
                    continue;
                hit = true;
                break;
            }
            for (int j = 0; j < hits2 && hit == false; j++)
            {
                if (_raycastsSphere2[j].collider.gameObject != _roof.gameObject)
                    continue;
                hit = true;
                break;
            }
            // A hit by either cast fades the roof to 0; otherwise it returns to 1.
            _roof.targetAlpha = hit ? 0 : 1;
        }
    }
}
