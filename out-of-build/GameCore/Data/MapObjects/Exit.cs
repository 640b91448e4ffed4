/*
 * Exit map object with a distance value that defaults to 10.
 */
using UnityEngine;

namespace GameCore.Data.MapObjects
{
    public class Exit : MapObject
    {
        public float distance = 10;
    }
}
