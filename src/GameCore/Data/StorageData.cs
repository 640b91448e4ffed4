/*
 * Saves any serializable object to a file under the app's persistent data folder with
 * BinaryFormatter, and refreshes tweened resource counters in the UI. SaveData writes the file at
 * the given relative path. LoadData returns the deserialized object, which the caller must cast,
 * or null when the file does not exist. StoragePlayerData is a lazily created shared instance
 * whose static UpdateResourceList retargets every counter to a new value.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace GameCore.Data
{
    public static class SaveLoad
    {
        public static void SaveData(object data, string path)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // File.Create truncates an existing file, so each save fully replaces the previous
            // contents.
            FileStream file = File.Create(Application.persistentDataPath + "/" + path);
            bf.Serialize(file, data);
            file.Close();
        }

        public static object LoadData(string path)
        {
            if (File.Exists(Application.persistentDataPath + "/" + path))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Open(Application.persistentDataPath + "/" + path, FileMode.Open);
                object data = bf.Deserialize(file);
                file.Close();
                return data;
            }

            return null;
        }
    }

    [System.Serializable]
    public class StoragePlayerData
    {
        static StoragePlayerData _inst;

        public StoragePlayerData() { }

        public static StoragePlayerData inst { get { return _inst ?? (_inst = new StoragePlayerData()); } }

        public static void UpdateResourceList(List<TweenValue> lst, int currentValue)
        {
            foreach (TweenValue entry in lst)
            {
                // Every counter gets the new target and a fixed half-second duration before its
                // start value is chosen.
                entry.to = currentValue;

                entry.duration = 0.5f;

                if (entry.gameObject.activeInHierarchy)
                {
                    //Если визуальные эфекты включены, то подставляем методу для проигрывания анимации текущие значения копить аним закончилась
                    //или если она ещё не проигралась, то сейчас проиграется анимация с позиции where it has stopped
                    entry.from = entry.TryParseValue();

                    Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(entry);
                }
                else
                {
                    //Если визуальных эфектов нет, то начальная и конечные позиции ползунка равны настоящему матч статусу
                    entry.from = entry.to;

                    Galvaro.Tools.GalvaroTweensAnimator.SetNull(entry);
                }
            }
        }
    }

}
