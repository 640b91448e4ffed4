/*
 * Carries the outcome of an ability hit as a game event: an ability id, a target id and a one-byte
 * hit result, with HitResultType giving typed access to that byte. Serialize and Deserialize
 * handle the three arguments in one fixed order after the base data.
 */
using System.Collections.Generic;
using GameCore.Data;
using ZergRush;

namespace GameCore.Multiplayer
{
    [Comparer(typeof(HitResultTypes))]
    public class HitResultTypesComparer : Comparers.EnumComp<HitResultTypes>
    {
        /// <summary>
        /// Lets the EnumComp base compare HitResultTypes values through a plain integer cast.
        /// </summary>
        protected override int ToInt(HitResultTypes obj)
        {
            return (int) obj;
        }
    }
    
    public class HitResultEvent : GameEvent
    {
        public GameEventArgument<short> abilityId = new GameEventArgument<short>(1);
        public GameEventArgument<short> targetId = new GameEventArgument<short>(2);
        public GameEventArgument<byte> hitResult = new GameEventArgument<byte>(3);

        public override GameEventType GetEventType()
        {
            return GameEventType.HitResult;
        }

        /// <summary>
        /// Stores the enum in one byte, so only values 0 to 255 come back unchanged; setting a
        /// value of 3 stores the byte 3 and reads back as 3.
        /// </summary>
        public HitResultTypes HitResultType
        {
            get { return (HitResultTypes) hitResult.value; }
            set { hitResult.value = (byte) value; }
        }

        public override GameEventInfo Serialize()
        {
            var info = base.Serialize();
            abilityId.AddDataToInfo(info);
            targetId.AddDataToInfo(info);
            hitResult.AddDataToInfo(info);
            return info;
        }

        public override void Deserialize(GameEventInfo info)
        {
            base.Deserialize(info);
            abilityId.GetDataFromInfo(info);
            targetId.GetDataFromInfo(info);
            hitResult.GetDataFromInfo(info);
        }

        public override string ToString()
        {
            return base.ToString() + ", abiId: " + abilityId.value + ", tarId: " + targetId.value + ", hit: " + HitResultType;
        }
    }
}
