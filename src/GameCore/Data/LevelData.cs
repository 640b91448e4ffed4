using System;
using System.Collections.Generic;
using GameCore.Data.MapObjects;
using GameCore.Tools;

namespace GameCore.Data
{
    /// <summary>
    /// The layout of a map as its level file holds it (written by ExportLevel, read with
    /// JsonUtility): the map bounds, the spawn points, and the generators, doors, cages, gates
    /// and exits with their spawn data. The simulation is initialised from it; disposing it
    /// disposes those objects.
    /// </summary>
    [Serializable]
    public class LevelData : IDisposable
    {
        public MapSize map;
        public List<SpawnData> spawnPoints = new List<SpawnData>();
        public List<Generator> generators = new List<Generator>();
        public List<Door> doors = new List<Door>();
        public List<Cage> cages = new List<Cage>();
        public List<Gate> gates = new List<Gate>();
        public List<Exit> exits = new List<Exit>();

        public void Dispose()
        {
            generators.ForEach(instance => instance.Dispose());
            doors.ForEach(instance => instance.Dispose());
            cages.ForEach(instance => instance.Dispose());
            gates.ForEach(instance => instance.Dispose());
            exits.ForEach(instance => instance.Dispose());
        }
    }
}
