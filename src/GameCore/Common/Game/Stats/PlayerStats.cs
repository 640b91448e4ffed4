using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Data;

namespace GameCore.Common.Game.Stats
{
    /// <summary>
    /// What a player has done in the match (synced to the player itself) and the experience and
    /// gold it earns for each stat, with the match's gold and silver rewards. Repair, heal, free and
    /// gate opening are added as progress (1 is one generator, heal, cage or gate); the outcomes for
    /// the survivors (hit, caught, killed, escaped) are counted each tick from their states; the
    /// win is added at the end. Each stat earns its experience per unit (the rates of the older
    /// rewards), a tenth of it in gold, all of the gold together no more than the player's daily
    /// gold limit; the silver is the experience, halved for a loss.
    /// </summary>
    public class PlayerStats : GameInstanceStateComplex, IEnumerable<KeyValuePair<PlayerStat, PlayerStats.StatReward>>
    {
        /// <summary>
        /// The reward of one stat.
        /// </summary>
        public class StatReward
        {
            public float exp;
            public float gold;
        }

        public const float GoldPerExp = 0.1f;
        public const int CatchLimit = 10;

        private static readonly Dictionary<PlayerStat, float> ExpRates = new Dictionary<PlayerStat, float>
        {
            { PlayerStat.SurvivorHeal, 50 },
            { PlayerStat.SurvivorFree, 50 },
            { PlayerStat.SurvivorRepair, 100 },
            { PlayerStat.SurvivorOpenGate, 100 },
            { PlayerStat.SurvivorEscape, 300 },
            { PlayerStat.SurvivorEscapeOther, 100 },
            { PlayerStat.SurvivorWin, 250 },
            { PlayerStat.ManiacHit, 50 },
            { PlayerStat.ManiacCatch, 50 },
            { PlayerStat.ManiacKill, 100 },
            { PlayerStat.ManiacDoor, 20 },
            { PlayerStat.ManiacGenerator, 50 },
            { PlayerStat.ManiacWin, 250 },
            { PlayerStat.ManiacGate, 50 }
        };

        private PlayerObject _carrier;
        private Dictionary<PlayerStat, GameInstanceState<float>> _amounts = new Dictionary<PlayerStat, GameInstanceState<float>>();
        private Dictionary<PlayerObject, PlayerState> _survivorStates = new Dictionary<PlayerObject, PlayerState>();
        private bool _ended;
        private bool _win;

        public PlayerStats(PlayerObject carrier)
        {
            _carrier = carrier;
            foreach (PlayerStat stat in Enum.GetValues(typeof(PlayerStat)))
            {
                var amount = new GameInstanceState<float>();
                _amounts.Add(stat, amount);
                AddState(amount);
            }
        }

        /// <summary>
        /// How much of the stat the player has done.
        /// </summary>
        public float GetAmount(PlayerStat stat)
        {
            return _amounts[stat].value;
        }

        public void AddStat(PlayerStat stat, float amount)
        {
            if (_ended || Disposed) return;
            _amounts[stat].value += amount;
        }

        /// <summary>
        /// Counts what became of the survivors since the last tick: for the maniac a wound or a
        /// stun is a hit, a survivor locked a catch and a dead one a kill; for a survivor its own
        /// escape and the others'.
        /// </summary>
        public void Update(float delta)
        {
            if (_ended || Disposed || _carrier == null || _carrier.level == null) return;

            var isManiac = _carrier.playerData.role == Role.Maniac;
            foreach (var survivor in _carrier.level.survivors)
            {
                if (survivor.Disposed || survivor.state == null) continue;
                var state = survivor.state.value;
                PlayerState last;
                if (!_survivorStates.TryGetValue(survivor, out last)) last = PlayerState.Normal;
                if (last == state) continue;
                _survivorStates[survivor] = state;

                if (isManiac)
                {
                    if (state == PlayerState.Stunned || (state == PlayerState.Wounded && (last == PlayerState.Normal || last == PlayerState.Adrenaline))) AddStat(PlayerStat.ManiacHit, 1);
                    else if (state == PlayerState.Locked) AddStat(PlayerStat.ManiacCatch, 1);
                    else if (state == PlayerState.Dead) AddStat(PlayerStat.ManiacKill, 1);
                }
                else if (state == PlayerState.Escaped)
                {
                    AddStat(survivor == _carrier ? PlayerStat.SurvivorEscape : PlayerStat.SurvivorEscapeOther, 1);
                }
            }
        }

        /// <summary>
        /// Closes the stats: a win adds the role's win, and nothing counts after it.
        /// </summary>
        public void EndGame(bool win)
        {
            if (_ended) return;
            Update(0f);
            if (win) AddStat(_carrier.playerData.role == Role.Maniac ? PlayerStat.ManiacWin : PlayerStat.SurvivorWin, 1);
            _win = win;
            _ended = true;
        }

        /// <summary>
        /// The experience and gold of one stat.
        /// </summary>
        public StatReward GetReward(PlayerStat stat)
        {
            var amount = _amounts[stat].value;
            if (stat == PlayerStat.ManiacCatch) amount = Math.Min(amount, CatchLimit);
            var exp = amount * ExpRates[stat];
            return new StatReward { exp = exp, gold = (float)Math.Floor(exp * GoldPerExp) };
        }

        public int GetGoldReward()
        {
            var gold = 0f;
            foreach (var pair in this) gold += pair.Value.gold;
            var limit = _carrier.playerData.goldLimit;
            return (int)Math.Max(0, Math.Min(gold, limit));
        }

        public int GetSilverReward()
        {
            var exp = 0f;
            foreach (var pair in this) exp += (float)Math.Floor(pair.Value.exp);
            return (int)(_win ? exp : exp * 0.5f);
        }

        /// <summary>
        /// The rewards of the stats of the player's role (every one of them, done or not).
        /// </summary>
        public IEnumerator<KeyValuePair<PlayerStat, StatReward>> GetEnumerator()
        {
            var maniac = _carrier.playerData.role == Role.Maniac;
            foreach (var stat in _amounts.Keys)
            {
                if (((int)stat > 100) != maniac) continue;
                yield return new KeyValuePair<PlayerStat, StatReward>(stat, GetReward(stat));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override void Dispose()
        {
            if (Disposed) return;
            _carrier = null;
            _amounts.Clear();
            _survivorStates.Clear();
            base.Dispose();
        }
    }
}
