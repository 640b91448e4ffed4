/*
 * Handles a footstep event from animation. Offsets from -1 to 1 play a footstep sound that depends
 * on the surface, and nonzero offsets also publish a footprint to the level's step stream. The
 * surface is read from the color of the minimap texture under the player. Footprints are skipped
 * for the maniac role and for invisible players. Init must run first to supply the animator and
 * its player.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Common.AudioSystem;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Common.Game
{
    public class StepController : MonoBehaviour
    {
        private AnimationController _animator;
        private PlayerObject _player;

        public void Init(AnimationController animator)
        {
            _animator = animator;
            _player = animator.playerObject;
        }

        public void Step(int offset)
        {
            if (offset >= -1 && offset <= 1)
            {
                //Raycast to detect foot sound

                var sound = "stone";
                RaycastHit hit;
                // Casts 30 units down from 10 units above the player, against the Minimap layer
                // only; with no hit the sound stays stone.
                if (Physics.Raycast(transform.position + Vector3.up * 10, Vector3.down, out hit, 30, LayerMask.GetMask("Minimap")))
                    if (hit.collider != null)
                    {
                        var texture = (Texture2D) hit.collider.GetComponent<Renderer>().material.mainTexture;

                        var textureColor = texture.GetPixelBilinear(hit.textureCoord.x, hit.textureCoord.y);
                        // Rounding snaps each channel to 0 or 1, so (0.8, 0.1, 0.2, 1) becomes
                        // pure red and picks wood; any other combination keeps stone.
                        textureColor.r = (float)System.Math.Round(textureColor.r);
                        textureColor.g = (float)System.Math.Round(textureColor.g);
                        textureColor.b = (float)System.Math.Round(textureColor.b);
                        textureColor.a = (float)System.Math.Round(textureColor.a);
                        if (textureColor == Color.red) sound = "wood";
                        else if (textureColor == Color.green) sound = "grass";
                        else if (textureColor == Color.blue) sound = "stone";
                        else if (textureColor == Color.black) sound = "ground";
                    }
                string soundType = _player.data.isWoman ? "mary" : "jack";
                // For example, a female player on grass gives mary_foot_grass.
                string soundName = $"{soundType}_foot_{sound}";
                
                AudioManager.PlayIn3D(soundName, transform);
                // Volume is scaled to between 70% and 100% of its current value.
                AudioManager.lastUsedSource.volume *= 0.7f + Random.value * 0.3f;
                if (offset >= -1)
                {
                    // Pitch is randomised between 0.8 and 1.0.
                    AudioManager.lastUsedSource.pitch = 0.8f + Random.value *0.2f;
                }
                else
                {
                    AudioManager.lastUsedSource.pitch = 1.0f + Random.value *0.2f;
                }

            }
            
            // Offset 0 is sound only; the maniac and invisible players leave no steps.
            if (offset == 0) return;
            if (_player.playerData.role == Role.Maniac) return;
            if (_player.PlayerProperties.invisibility.value) return;
            
            // Offset 1 uses the right foot and is flipped, while -1 uses the left. Offsets outside
            // -1..1 play no sound but can still leave a footprint.
            var point = offset >= 0 ? _animator.footRight : _animator.footLeft;
            var step = new Step();
            step.player = _player;
            step.state = step.player.state.value;
            step.position = point.position.ConvertTopDownTo2D();
            step.rotation = _player.PlayerMovement.localRotation.value;
            step.flip = offset > 0;
            LevelController.instance.steps.Send(step);
        }
    }
}
