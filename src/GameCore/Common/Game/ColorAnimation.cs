/*
 * Tints the local character's skinned mesh red in proportion to fear. Setup runs one second after
 * Start and appends a copy of redMaterial, and each physics step then updates that copy's _Alpha.
 */
using GameCore.Common.Game.Controller;
using GameCore.Data;
using UnityEngine;
using GameCore;

namespace GameCore.Common.Game
{
public class ColorAnimation : MonoBehaviour
{
    public bool isActive;
    public Material redMaterial;
    private Renderer render;
    private MoveController controller;
    // Use this for initialization
    void Start()
    {
        Invoke("SetParams", 1f);
    }

    private void SetParams()
    {
        render = this.GetComponent<Renderer>();

        controller = LevelController.instance.characterController;

        // Matches only meshes whose great-grandparent has the controller's name, and only when
        // that player is a survivor.
        if (transform.parent.parent.parent.name == controller.transform.name && controller.playerData.role == Role.Survivor)
        {
            isActive = true;

            Material[] oldMaterials = GetComponent<SkinnedMeshRenderer>().materials;
            Material[] newMaterials = new Material[oldMaterials.Length + 1];
            int i = 0;
            foreach (Material mat in oldMaterials)
            {
                newMaterials[i++] = mat;
            }
            // Copying the material keeps changes off the shared asset.
            redMaterial = new Material(redMaterial);
            redMaterial.name = controller.name;
            newMaterials[newMaterials.Length - 1] = redMaterial;
            render.materials = newMaterials;
        }
    }

    void FixedUpdate()
    {
        // Reads the camera's current player each step, so the tint follows whoever is shown.
        controller = LevelController.instance.cameraController.currentPlayer;

        if (controller != null)
        {
            if (isActive && controller.playerData.role == Role.Survivor)
            {
                // Alpha is half the fear, rounded to hundredths: a fear of 0.6 gives 30, and then
                // 0.3.
                float newAlpha = Mathf.Round(controller.playerObject.fear.value * 0.5f * 100);
                redMaterial.SetFloat("_Alpha", newAlpha / 100);
            }
        }
    }
}
}
