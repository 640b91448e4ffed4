using System;
using System.Collections.Generic;
using GameCore.Common.Game.Items;
using GameCore.Data.ProfileModel;
using GameCore.Net.Rest;

namespace GameCore.Data
{
	/// <summary>
	/// Static data comes from Config; each changing value is a cell, with attributes read one at a
	/// time.
	/// </summary>
	public interface ICharacter : IElement, ISerializable
	{
		CharacterData Config { get; }
		ICell<bool> Available { get; }
		ICell<bool> Unlocked { get; }
		ICell<int> Level { get; }
		ICell<int> Rating { get; }
		ICell<int> League { get; }
		ICell<int> SkillLevel { get; }
		ICell<int> Slots { get; }
		Role Role { get; }
		IInventory Inventory { get; }
		ICell<int> GetAttributeCell(CharacterAttributeEnum attribute);
	}

	/// <summary>
	/// Holds three selections, current, survivor and maniac, each settable by id or by object.
	/// </summary>
	public interface ICharacters : IDictionary<ICharacter>, IElement, ISerializable
	{
		ICell<ICharacter> SelectedCharacter { get; }
		ICell<ICharacter> SelectedSurvivor { get; }
		ICell<ICharacter> SelectedManiac { get; }
		ICollection<int> UnlockedCharacters { get; }
		bool HasUnlockedManiac {get; }
		void SelectCharacter(int id);
		/// <summary>
		/// char is a keyword, so the parameter needs the @ prefix.
		/// </summary>
		void SelectCharacter(ICharacter @char);
		void SelectManiac(int id);
		void SelectManiac(ICharacter @char);
		void SelectSurvivor(int id);
		void SelectSurvivor(ICharacter @char);
	}

	/// <summary>
	/// Uses SpecialOffer as its config; only IsUsed changes.
	/// </summary>
	public interface IDailyBonus : IElement, ISerializable
	{
		SpecialOffer Config { get; }
		ICell<bool> IsUsed { get; }
    }

    /// <summary>
    /// CurrentOfferId is a plain int while CurrentOffer is a cell; UpdateStream carries no payload.
    /// </summary>
    public interface IDailyBonuses : IDictionary<IDailyBonus>, IElement, ISerializable
	{
        IEmptyStream UpdateStream { get; }

        ICell<bool> HasActiveOffers { get; }
        int CurrentOfferId { get; }
        ICell<IDailyBonus> CurrentOffer { get; }
        List<IDailyBonus> GetOffers();
        IDailyBonus GetOffer(int id);
    }

	/// <summary>
	/// Not the System.Collections.Generic dictionary: this one has a single type parameter and keys
	/// by element Id.
	/// </summary>
	public interface IDictionary<TElement> : IElement, ISerializable
		where TElement : IElement
	{
		TElement Get(int id);
		bool Contains(int id);
		TElement GetFirstMatch(Func<TElement, bool> predicate);
		ICollection<TElement> GetAll();
		/// <summary>
		/// Takes a filter predicate and returns a List, while GetAll returns an ICollection.
		/// </summary>
		List<TElement> GetAllSortedById(Func<TElement, bool> predicate);
	}

	/// <summary>
	/// The Id here is the key used by IDictionary.Get and Contains.
	/// </summary>
	public interface IElement : ISerializable
	{
		int Id { get; }
	}

	/// <summary>
	/// Products are looked up by string id, unlike the int ids used elsewhere.
	/// </summary>
	public interface IGoldProducts
    {
        List<GoldProduct> Products { get; }
        GoldProduct GetProduct(string id);
    };

	/// <summary>
	/// Slots are keyed by id; what GetFirstEmptySlot returns when all slots are full is left to the
	/// implementation.
	/// </summary>
	public interface IInventory : IDictionary<IItemSlot>, IElement, ISerializable
	{
		IItemSlot GetFirstEmptySlot();
	}

	public interface IItem : IElement, ISerializable
	{
		ItemData Config { get; }
		ICell<int> Count { get; }
		ICell<bool> Unlimited { get; }
		ICell<int> Level { get; }
		ICell<bool> Unlocked { get; }
	}

	/// <summary>
	/// A slot that holds an item and knows which character it belongs to.
	/// </summary>
	public interface IItemSlot : ISlot<IItem>, IElement, ISerializable
	{
		ICharacter Character { get; }
	}

    /// <summary>
    /// Player profile root: most values are cells, while the bot level settings are plain
    /// read-write properties.
    /// </summary>
    public interface IProfile
    {
        Config Config { get; }
        IEmptyStream OnSyncStream { get; }
        ICell<bool> UIBlocked { get; }
        ICell<bool> PartnerBroken { get; }

        ICell<long> UserId { get; }
        ICell<string> UserName { get; }
        ICell<int> Gold { get; }
        ICell<int> Silver { get; }
        ICell<int> Fragments { get; }
        ICell<int> Level { get; }
        ICell<int> Exp { get; }
        ICell<bool> IsAdmin { get; }
        ICell<bool> IsNewbie { get; }
        ICell<int> BotLevelSurvivor { get; }
		ICell<int> BotLevelManiac { get; }
        ICell<bool> AdsAvailable { get; }
        ICell<bool> DoubleRewardAvailable { get; }
        ICell<bool> CanUnlockForGold { get; }
        ICell<int> DailyGoldAvailable { get; }
        ICell<int> HasSlotTimeRemaining { get; }
        ICell<bool> CanGetDailyBonusForAds { get; }
        ICell<int> LifetimeDays { get; }
        ICell<int> PremiumTimeRemaining { get; }
        ICell<int> AdsWatched { get; }
        ICell<bool> PremiumActive { get; }

        IInventory InventorySurvivor { get; }
        IInventory InventoryManiac { get; }
        IItemsLinks ItemsLinks { get; }
        ICharacters Characters { get; }
        IUpgrades Upgrades { get; }
        IDailyBonuses DailyBonuses { get; }
        ISpecialOffers DailySpecialOffers { get; }
        ISpecialOffers LimitedSpecialOffers { get; }
        IGoldProducts GoldProducts { get; }
        ISilverProducts SilverProducts { get; }
        /// <summary>
        /// Special and premium offer products reuse the gold product interface.
        /// </summary>
        IGoldProducts SpecialOfferProducts { get; }
        IGoldProducts PremiumOfferProducts { get; }

        ICell<int> GetItemLevelCell(int id);
        RequirementsForLevelItem GetItemLevelCurrentRequirments(int itemId, int itemLvl);
        bool HasSkill(int skillId);
        IWorkbenches SurvivorWorkbenches { get; }
        IWorkbenches ManiacWorkbenches { get; }

        /// <summary>
        /// Each request reports acceptance as a bool; onDiscard is optional.
        /// </summary>
        bool RequestMoveItem(Role role, IItemSlot from, IItemSlot to, Action onDiscard = null);
        bool RequestSetItem(int charId, int slotId, int itemId);
        bool RequestSetItemInstant(int charId, int slotId, int itemId, int fromSlotId);
        bool IsDynamicBotLevel { get; set; }
        int OfflineBotLevelSurvivor { get; set; }
        int OfflineBotLevelManiac { get; set; }

        /// <summary>
        /// delta is signed, so one call can add or remove gold.
        /// </summary>
        void ChangeGold(int delta);
        /// <summary>
        /// Transaction ids are uint, matching ITransaction.Id.
        /// </summary>
        void OnSuccessedTransaction(uint id);
        void OnFailedTransaction(uint id);
        void SelectManiac(ICharacter character);
        void SelectSurvivor(ICharacter character);
    }

	/// <summary>
	/// Not the runtime serialization interface: these are hooks run after loading and before
	/// saving.
	/// </summary>
	public interface ISerializable
	{
		void PrepareAfterLoading();
		void PrepareBeforeSaving();
	}

    public interface ISilverProducts
    {
        List<SilverProduct> Products { get; }
    };

    /// <summary>
    /// Object is a cell holding the element, and IsEmpty is exposed separately.
    /// </summary>
    public interface ISlot<TElement> : IElement, ISerializable
		where TElement : IElement
	{
		bool IsEmpty { get; }
		ICell<TElement> Object { get; }
	}

	/// <summary>
	/// ProductId is a plain string; activity, use and time left are cells.
	/// </summary>
	public interface ISpecialOffer : IElement, ISerializable
	{
		SpecialOffer Config { get; }
		string ProductId { get; }
        bool IsFree { get; }
		ICell<int> TimeLeft { get; }
        ICell<bool> IsActive { get; }
        ICell<bool> IsUsed { get; }
    }

    /// <summary>
    /// FreeOffer and TimeLeft are cells covering the whole set of offers.
    /// </summary>
    public interface ISpecialOffers : IDictionary<ISpecialOffer>, IElement, ISerializable
	{
	    IEmptyStream UpdateStream { get; }

        ICell<bool> HasActiveOffers { get; }
        ICell<ISpecialOffer> FreeOffer { get; }
        ICell<int> TimeLeft { get; }
        List<ISpecialOffer> GetOffers();
        ISpecialOffer GetOffer(int id);
	}

    /// <summary>
    /// A transaction ends in one of three ways: success, failure or discard.
    /// </summary>
    public interface ITransaction
    {
        uint Id { get; }
        void Success();
        void Failed();
        void Discard();
    }

    /// <summary>
    /// Type and Data are stored as int cells, while IsMatching takes a typed UpgradeType.
    /// </summary>
    public interface IUpgrade : IElement, ISerializable
	{
		ICell<int> Type { get; }
		ICell<int> Data { get; }
		ICell<int> TimeLeft { get; }
		ICell<bool> IsActive { get; }
		bool IsMatching(UpgradeType type, int data);
		ICell<int> SkipPrice { get; }
		ICell<bool> IsReady { get; }
	}

	public interface IUpgrades : IDictionary<IUpgrade>, IElement, ISerializable
	{
		/// <summary>
		/// group is a query keyword, so the parameter carries the @ prefix.
		/// </summary>
		IUpgrade GetUpgrade(UpgradeGroup @group);
	}

	/// <summary>
	/// Each level, count, timer and the current state are separate cells.
	/// </summary>
	public interface IWorkbench : IElement, ISerializable
	{
		ICell<bool> Unlocked { get; }
		ICell<int> SpeedLevel { get; }
		ICell<int> WeightLevel { get; }
		ICell<int> CurrentLevel { get; }
		ICell<int> ItemId { get; }
		ICell<int> CreateTime { get; }
		ICell<int> ItemsCount { get; }
		ICell<int> MaxCount { get; }
		ICell<bool> AtMaxCapacity { get; }
		ICell<bool> IsProducingItem { get; }
		ICell<int> TimeLeft { get; }
		ICell<int> Created { get; }
		ICell<IUpgrade> CurrentUpgrade { get; }
		ICell<WorkbenchState> CurrentState { get; }
	}

	public interface IWorkbenches : IDictionary<IWorkbench>, IElement, ISerializable
	{
		/// <summary>
		/// Slots is a cell on the collection, separate from each workbench.
		/// </summary>
		ICell<int> Slots { get; }
	}

	/// <summary>
	/// Internal by default at namespace level; a default value has zero data.
	/// </summary>
	struct PendingUpgrade
	{
		public UpgradeOperation operation;
		public UpgradeType type;
		public int data;
	}
}
