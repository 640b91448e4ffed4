using System;
using GameCore.Data;

namespace GameCore.Common.Game.Properties
{
    /// <summary>
    /// A player's character properties: each the character's value for its level and attributes,
    /// with the bonuses and modifiers of its active effects and skills, within the property's
    /// limits; what the property carriers allow or deny; and the values derived from them (speed,
    /// steps, invisibility, ...).
    /// </summary>
    public class PlayerProperties : IDisposable
    {
        /// <summary>
        /// A property's limits as the config sets them.
        /// </summary>
        public class PropertySetup
        {
            public float _min;
            public float _max;
        }

        /// <summary>
        /// Set while an invisibility potion is being drunk.
        /// </summary>
        public bool expectingInvisibility;

        public PlayerProperties(PlayerObject carrier)
        {
            throw new NotImplementedException();
        }

        public ICell<float> GetProperty(CharacterPropertyEnum property)
        {
            throw new NotImplementedException();
        }

        public PropertySetup GetPropertySetup(CharacterPropertyEnum property)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True while any property carrier of the type (among effects and skills) passes the
        /// getter (or, without a getter, while there is one).
        /// </summary>
        public ICell<bool> GetPropertyAny<TPropertyInterface>(Func<TPropertyInterface, bool> getter = null) where TPropertyInterface : class, IPropertyCarrier
        {
            throw new NotImplementedException();
        }

        public ICell<bool> GetPropertyAnyEffect<TPropertyInterface>(Func<TPropertyInterface, bool> getter = null) where TPropertyInterface : class, IPropertyCarrier
        {
            throw new NotImplementedException();
        }

        public ICell<bool> GetPropertyAnySkill<TPropertyInterface>(Func<TPropertyInterface, bool> getter = null) where TPropertyInterface : class, IPropertyCarrier
        {
            throw new NotImplementedException();
        }

        public ICell<bool> CanSeeEvent(MinimapEvent eventType)
        {
            throw new NotImplementedException();
        }

        public ICell<float> speed
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// How long the player's footsteps last.
        /// </summary>
        public ICell<float> steps
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> invisibility
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> stealth
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// How much fear the maniac spreads.
        /// </summary>
        public ICell<float> fearMultiplier
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> canOpenDoors
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> CanHoldDoors
        {
            get { throw new NotImplementedException(); }
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
