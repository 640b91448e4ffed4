using UnityEngine;

namespace GameCore.Data.MapObjects
{
    public class Door : MapObject
    {
        // Открыта ли дверь
        public bool opened;
        
        public Cell<float> hp = new Cell<float>(1);
        
        /// <summary>
        /// Кол-во ударов, сломать за которое можно только одну действующую дверь
        /// </summary>
        public float hits = 3;
        
        public Stream<PlayerObject> hitStream = new Stream<PlayerObject>();

        public void Hit(PlayerObject player, float power, float hitsDelta)
        {
            // Each hit removes power / (hits + hitsDelta) of the door's hp. With power 1 and 3
            // hits, hp goes 1 to about 0.67, 0.33 and 0, so a positive hitsDelta means more hits
            // are needed.
            hp.value -= power / (hits + hitsDelta);
            hitStream.Send(player);
        }

        public override float GetState ()
        {
            // Shows the damage done: 0 for an undamaged door and 1 once hp reaches 0.
            return 1 - hp.value;
        }
    }
}
