/*
 * Gate map object. After Init subscribes, the opened flag follows the open progress, and GetState
 * reports it as 1 or 0.
 */
using UnityEngine;

namespace GameCore.Data.MapObjects
{
    public class Gate : MapObject
    {
        public Cell<bool> opened = new BoolCell();
        public Cell<float> openProgress = new Cell<float>();
        public EmptyStream openStartStream = new EmptyStream();
        
        public void Init()
        {
            // Progress below 1 sets opened back to false.
            openProgress.ListenUpdates(val => opened.value = val >= 1 , Priority.Normal);
        }

        public override float GetState ()
        {
            return opened.value? 1 : 0;
        }
    }
}
