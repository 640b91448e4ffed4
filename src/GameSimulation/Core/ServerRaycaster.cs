using GameCore.Common.Game;
using GameCore.Data.MapObjects;
using UnityEngine;

namespace GameSimulation.Core
{

    /// <summary>
    /// Computes a visibility block between two game instances by checking every PhysicsLayers value
    /// in turn.
    /// </summary>
    public class ServerRaycaster : IRaycaster
    {
        private readonly PhysicsLayers[] _layers;


        /// <summary>
        /// Enum values are read once here, so each raycast loops over a cached array instead of
        /// calling Enum.GetValues again.
        /// </summary>
        public ServerRaycaster()
        {
            var vals = System.Enum.GetValues(typeof (PhysicsLayers));

            _layers = new PhysicsLayers[vals.Length];

            var i = 0;
            foreach (PhysicsLayers layer in vals)
                _layers[i++] = layer;
        }

        private VisibilityBlock Raycast(GameInstance seer, GameInstance target, float distance, PhysicsLayers layer)
        {
            return VisibilityBlock.None;
        }

        /// <summary>
        /// Blocks from all layers are OR-ed together, so the result is None only if every layer
        /// returns None.
        /// </summary>
        public VisibilityBlock Raycast(GameInstance seer, GameInstance target, float distance, bool useRefs = false)
        {
            var block = VisibilityBlock.None;

            for (var i = 0; i < _layers.Length; i++)
                block |= Raycast(seer, target, distance, _layers[i]);

            return block;
        }
    }
}
