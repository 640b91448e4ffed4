/*
 * Editor tool that writes the current scene's level layout to a JSON file. Export calls Prepare,
 * which collects the controllers under each assigned parent object and turns each into its data
 * type through PrepareObject. Prepare also gathers spawn point data, and the result is serialized
 * with JsonUtility. Because the class runs in edit mode, OnDrawGizmosSelected also draws the map
 * bounds in the Scene view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameCore.Common.Game.Controller;
using GameCore.Common.Game.Objects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using UnityEngine;

namespace GameCore.Tools
{
    [ExecuteInEditMode]
    public class ExportLevel : MonoBehaviour
    {
        public GameObject generators;
        public GameObject doors;
        public GameObject cages;
        public GameObject gates;
        public GameObject exits;
        public GameObject spawnPoints;
        public MapSize mapSize;
        /// <summary>
        /// Per-type running count used to number exported objects; it is reset at the start of each
        /// Prepare.
        /// </summary>
        private Dictionary<object, int> _counters;

        public void Export()
        {
            var levelData = Prepare();
            var json = JsonUtility.ToJson(levelData);
            // The scene path has "unity" replaced by "json", and only the file name is kept. For
            // example, Assets/Scenes/Level1.unity ends up as Resources/Config/Level1.json under
            // Application.dataPath.
            var path = UnityEngine.SceneManagement.SceneManager.GetActiveScene().path.Replace("unity", "json");
            File.WriteAllText(Path.Combine(Application.dataPath,
                "Resources/Config/" + Path.GetFileName(path)), json);
        }

        private LevelData Prepare()
        {
            var levelData = new LevelData();
            levelData.map = mapSize;
            _counters = new Dictionary<object, int>();

            levelData.generators =
                generators.GetComponentsInChildren<GeneratorController>()
                    .Select(PrepareObject<Generator>)
                    .ToList();

            levelData.doors =
                doors.GetComponentsInChildren<DoorController>()
                    .Select(PrepareObject<Door>)
                    .ToList();

            levelData.cages =
                cages.GetComponentsInChildren<CageController>()
                    .Select(PrepareObject<Cage>)
                    .ToList();

            levelData.gates =
                gates.GetComponentsInChildren<GateController>()
                    .Select(PrepareObject<Gate>)
                    .ToList();

            levelData.exits =
                exits.GetComponentsInChildren<ExitController>()
                    .Select(PrepareObject<Exit>)
                    .ToList();

            levelData.spawnPoints =
                spawnPoints.GetComponentsInChildren<SpawnPoint>()
                    .Select(sp =>
                    {
                        // Start is called directly before spawnData is read.
                        sp.Start();
                        return sp.spawnData;
                    })
                    .ToList();
            return levelData;
        }

        T PrepareObject<T>(IMapObjectController gameObject) where T : GameInstance
        {
            var key = typeof(T);
            // Each data type has its own counter, so generators and doors are both numbered from
            // 1.
            if (!_counters.ContainsKey(key))
                _counters.Add(key, 0);
            _counters[key]++;

            var data = (T)Activator.CreateInstance(typeof(T));
            // Renames the controller's parent to its sequence number, so the third door's parent
            // becomes #3. The rename happens in the scene before the path hash below is taken.
            gameObject.GetParent().name = "#" + _counters[key];

            gameObject.ExportPrepare(data);
            data.uniqueId = SerializationUtil.GetGameObjectPathMD5(gameObject.GetGameObject());
            data.spawnPoint = gameObject.GetSpawnData();

            return data;
        }

        public void ExportGraph()
        {
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(1, 0, 0, 0.5f);
            // Corners of mapSize at height 10, joined into a translucent red rectangle when the
            // object is selected.
            var lt = new Vector3(mapSize.left, 10, mapSize.top);
            var lb = new Vector3(mapSize.left, 10, mapSize.bottom);
            var rb = new Vector3(mapSize.right, 10, mapSize.bottom);
            var rt = new Vector3(mapSize.right, 10, mapSize.top);
            Gizmos.DrawLine(lt, lb);
            Gizmos.DrawLine(lb, rb);
            Gizmos.DrawLine(rb, rt);
            Gizmos.DrawLine(rt, lt);
        }
    }
}
