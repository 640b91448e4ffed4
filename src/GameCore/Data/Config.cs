using System.Collections.Generic;
using System.Linq;
using GameCore.Common.Game.Items;
using GameCore.Data.Shop;
using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// The game's config as the client and the match read it: the rows of the protocol's
    /// GameConfig under the names the callers use. OnSync refills it from a GameConfig message.
    /// </summary>
    public class Config
    {
        static Config _inst;

        public static Config Inst
        {
            get { return _inst ?? (_inst = new Config()); }
        }

        /// <summary>
        /// The match runs in this process (OfflineMultiplayer) rather than on the server.
        /// </summary>
        public static bool IsOfflineSimulation;

        /// <summary>
        /// The user of this process in an offline match.
        /// </summary>
        public static long OfflineUserId;

        /// <summary>
        /// Bots of an offline match do not act.
        /// </summary>
        public static bool BotsOff;

        /// <summary>
        /// True once a config has been synced.
        /// </summary>
        public bool loaded;

        readonly Dictionary<int, int> _commonProps = new Dictionary<int, int>();
        readonly Dictionary<int, CharacterSkillData> _skillsById = new Dictionary<int, CharacterSkillData>();

        public readonly Dictionary<int, ItemData> Items = new Dictionary<int, ItemData>();
        public readonly Dictionary<int, CharacterData> Characters = new Dictionary<int, CharacterData>();
        public readonly Dictionary<int, CharacterLevelUpgrade> CharacterLevels = new Dictionary<int, CharacterLevelUpgrade>();
        public readonly Dictionary<int, CharacterSkillLevelUpgrade> CharacterSkillLevels = new Dictionary<int, CharacterSkillLevelUpgrade>();
        public readonly Dictionary<int, ItemLevelUpgrade> ItemUpgradeLevels = new Dictionary<int, ItemLevelUpgrade>();
        public readonly Dictionary<int, CharacterAttribute> CharacterAttributes = new Dictionary<int, CharacterAttribute>();
        public readonly Dictionary<int, CharacterProperty> CharacterProperties = new Dictionary<int, CharacterProperty>();
        public readonly Dictionary<int, SlotPrice> SlotPrices = new Dictionary<int, SlotPrice>();
        public readonly Dictionary<int, League> Leagues = new Dictionary<int, League>();
        public readonly Dictionary<int, WorkbenchSlot> WorkbenchSlots = new Dictionary<int, WorkbenchSlot>();
        public readonly Dictionary<int, WorkbenchLevel> WorkbenchSpeedLevels = new Dictionary<int, WorkbenchLevel>();
        public readonly Dictionary<int, WorkbenchLevel> WorkbenchWeightLevels = new Dictionary<int, WorkbenchLevel>();
        public readonly Dictionary<int, SpecialOffer> SpecialOffers = new Dictionary<int, SpecialOffer>();
        public readonly Dictionary<int, PremiumOffer> PremiumOffers = new Dictionary<int, PremiumOffer>();

        /// <summary>
        /// Profile levels by level: the experience of the level and the reward for reaching it.
        /// </summary>
        public readonly Dictionary<int, ProfileLevel> LevelExperience = new Dictionary<int, ProfileLevel>();

        /// <summary>
        /// One entry per map of the game (the Map enum); the config message has no map rows.
        /// </summary>
        public readonly Dictionary<int, MapData> Maps = new Dictionary<int, MapData>();

        /// <summary>
        /// The lots of the item shop. The config message of this protocol carries none, so it
        /// stays empty.
        /// </summary>
        public readonly Dictionary<int, ShopItem> ShopItems = new Dictionary<int, ShopItem>();

        /// <summary>
        /// Replaces every row with the rows of the message. A null message (no config received and
        /// none saved) leaves the config as it is.
        /// </summary>
        public void OnSync(GameConfig config)
        {
            if (config == null)
                return;

            _commonProps.Clear();
            foreach (var kv in config.CommonProps)
                _commonProps[kv.Key] = kv.Value;

            Fill(Items, config.Items, (id, row) => new ItemData(id, row));
            Fill(Characters, config.Characters, (id, row) => new CharacterData(id, row));
            Fill(CharacterLevels, config.CharacterLevels, (id, row) => new CharacterLevelUpgrade(row));
            Fill(CharacterSkillLevels, config.CharacterSkillLevels, (id, row) => new CharacterSkillLevelUpgrade(row));
            Fill(ItemUpgradeLevels, config.ItemUpgradeLevels, (id, row) => new ItemLevelUpgrade(row));
            Fill(CharacterAttributes, config.CharacterAttributes, (id, row) => new CharacterAttribute(id, row));
            Fill(CharacterProperties, config.CharacterProperties, (id, row) => new CharacterProperty(id, row));
            Fill(SlotPrices, config.SlotPrices, (id, row) => new SlotPrice(row));
            Fill(Leagues, config.Leagues, (id, row) => new League(row));
            Fill(WorkbenchSlots, config.Workbenches, (id, row) => new WorkbenchSlot(row));
            Fill(WorkbenchSpeedLevels, config.SpeedLevels, (id, row) => new WorkbenchLevel(row));
            Fill(WorkbenchWeightLevels, config.WeightLevels, (id, row) => new WorkbenchLevel(row));
            Fill(SpecialOffers, config.SpecialOffers, (id, row) => new SpecialOffer(id, row));
            Fill(PremiumOffers, config.PremiumOffers, (id, row) => new PremiumOffer(id, row));
            Fill(LevelExperience, config.Levels, (id, row) => new ProfileLevel(row));

            Maps.Clear();
            foreach (var map in System.Enum.GetValues(typeof(Map)).Cast<Map>())
                Maps[(int) map] = new MapData((int) map);

            PrepareLinksAfterLoading();
            loaded = true;
        }

        /// <summary>
        /// Rebuilds the lookups that join rows of different tables (skills by id, whatever
        /// character has them).
        /// </summary>
        public void PrepareLinksAfterLoading()
        {
            _skillsById.Clear();
            foreach (var character in Characters.Values)
                foreach (var skill in character.skills.Values)
                    _skillsById[skill.id] = skill;
        }

        static void Fill<TRow, TProto>(Dictionary<int, TRow> rows, IDictionary<int, TProto> protoRows, System.Func<int, TProto, TRow> make)
        {
            rows.Clear();
            foreach (var kv in protoRows)
                rows[kv.Key] = make(kv.Key, kv.Value);
        }

        /// <summary>
        /// A common setting; 0 when the config has none.
        /// </summary>
        public int GetCommonProp(CommonProp prop)
        {
            int value;
            return _commonProps.TryGetValue((int) prop, out value) ? value : 0;
        }

        /// <summary>
        /// The item with the id, or null.
        /// </summary>
        public ItemData GetItemById(int id)
        {
            ItemData item;
            return Items.TryGetValue(id, out item) ? item : null;
        }

        /// <summary>
        /// The skill with the id, whatever character it belongs to, or null.
        /// </summary>
        public CharacterSkillData GetSkillById(int id)
        {
            CharacterSkillData skill;
            return _skillsById.TryGetValue(id, out skill) ? skill : null;
        }

        /// <summary>
        /// The attributes that the characters of a role have (those their levels give a value),
        /// in id order.
        /// </summary>
        public List<CharacterAttribute> GetCharacterAttributesByRole(Role role)
        {
            var ids = new HashSet<int>();
            foreach (var character in Characters.Values)
            {
                if (character.role != role)
                    continue;
                foreach (var level in character.levels.Values)
                    ids.UnionWith(level.Keys);
            }

            return CharacterAttributes.Values.Where(attribute => ids.Contains(attribute.id)).OrderBy(attribute => attribute.id).ToList();
        }

        /// <summary>
        /// What reaching a profile level gives: the characters and items that unlock at it and the
        /// level's currency reward.
        /// </summary>
        public ProfileLevelUpReward GetRewardForProfileLevelUp(int level)
        {
            var reward = new ProfileLevelUpReward();
            reward.OpenedCharacters = Characters.Values.Where(character => character.unlockLevel == level).Select(character => character.id).ToList();
            reward.OpenedItems = Items.Values.Where(item => item.unlockLevel == level).Select(item => item.id).ToList();
            ProfileLevel profileLevel;
            reward.CurrencyReward = LevelExperience.TryGetValue(level, out profileLevel) ? profileLevel.reward : new CurrencyReward(null);
            return reward;
        }
    }
}
