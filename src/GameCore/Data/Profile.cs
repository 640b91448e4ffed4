/*
 * Keeps the player's profile in memory as one shared instance, filled from server sync data, and
 * mirrors its saved fields to and from a serializable form. OnSync creates or updates the instance
 * from a StateMain snapshot, fills the reactive cells and sub-models, publishes the instance
 * through Inst on first sync and then fires OnSyncStream. UI-facing values such as Gold are
 * derived cells built lazily from a synced base plus a local diff, or from server time minus time
 * since sync. Item moves change slots at once and run as numbered transactions; when one fails, it
 * and every later transaction are rolled back, newest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameCore.Common;
using GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.Data
{
  [Serializable]
  public partial class Profile : IDisposable, ISerializable, IProfile
  {
    private ConnectionCollector _connections = new ConnectionCollector();
    /// <summary>
    /// Fired at the end of each OnSync, after all cells, products and links have been updated.
    /// </summary>
    [NonSerialized] public EmptyStream _onSyncStream = new EmptyStream();
    [SerializeField] private int _version;
    public IEmptyStream OnSyncStream {get { return _onSyncStream; }}
    private const string _fileName = "profile.json";
    private const int _currentVersion = 1;
    private bool _writeToDisk;

    /// <summary>
    /// Values written straight from the server snapshot in OnSync; the public properties expose
    /// these cells or cells derived from them.
    /// </summary>
    [NonSerialized] private readonly Cell<long> _userIdSync = new Cell<long>();
    [NonSerialized] private readonly Cell<string> _userNameSync = new Cell<string>();
    /// <summary>
    /// Each Diff cell is added to its matching Sync cell by the merged public property, so the
    /// shown value is base plus diff.
    /// </summary>
    [NonSerialized] private readonly Cell<int> _goldDiff = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _goldSync = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _silverDiff = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _silverSync = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _fragmentsDiff = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _fragmentsSync = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _levelDiff = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _levelSync = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _expDiff = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _expSync = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _lifetimeDays = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _premiumTimeRemaining = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _adsWatched = new Cell<int>();
    [NonSerialized] private readonly Cell<bool> _isAdmin = new Cell<bool>();
    [NonSerialized] private readonly Cell<bool> _isNewbie = new Cell<bool>();

    [NonSerialized] private readonly Cell<int> _botLevelSurvivor = new Cell<int>();
    [NonSerialized] private readonly Cell<int> _botLevelManiac = new Cell<int>();

    [NonSerialized] private readonly Cell<bool> _adsAvailable = new Cell<bool>();
    [NonSerialized] private readonly Cell<bool> _doubleRewardAvailable = new Cell<bool>();
    [NonSerialized] private readonly Cell<bool> _canUnlockForGold = new Cell<bool>();
    [NonSerialized] private readonly Cell<int> _dailyGoldAvailable = new Cell<int>();


    [NonSerialized] private readonly Cell<bool> _canGetDailyBonusForAds = new Cell<bool>();
    [NonSerialized] private readonly Cell<int> _hasSlotTimeRemaining = new Cell<int>();
    /// <summary>
    /// Serialized copies of the synced cells, filled by PrepareBeforeSaving and read back by
    /// PrepareAfterLoading.
    /// </summary>
    [SerializeField] private long s_userId;
    [SerializeField] private string s_userName;
    [SerializeField] private int s_gold;
    [SerializeField] private int s_silver;
    [SerializeField] private int s_fragments;
    [SerializeField] private int s_level;
    [SerializeField] private int s_exp;

    /// <summary>
    /// Derived cells built on first access and then cached, so every caller shares one instance.
    /// </summary>
    [NonSerialized] private ICell<int> _premiumTimeRemainingSync;
    [NonSerialized] private ICell<bool> _premiumActive;
    [NonSerialized] private ICell<int> _hasSlotTimeRemainingSync;

    [SerializeField] private Inventory _inventorySurvivor;
    [SerializeField] private Inventory _inventoryManiac;
    [SerializeField] private ItemsLinks _itemsLinks;
    [SerializeField] private Characters _characters;
    public Workbenches SurvivorWorkbenches = new Workbenches();
    public Workbenches ManiacWorkbenches = new Workbenches();
    [SerializeField] private Upgrades _upgrades;

    [SerializeField] private DailyBonuses _dailyBonuses;

    [SerializeField] private SpecialOffers _dailySpecialOffers;

    [SerializeField] private SpecialOffers _limitedSpecialOffers;

    [SerializeField] private Config _config;

    [SerializeField] private GoldProducts _goldProducts;
    [SerializeField] private SilverProducts _silverProducts;

    [SerializeField] private GoldProducts _specialOffersProducts;
    [SerializeField] private GoldProducts _premiumOffersProducts;

    /// <summary>
    /// Set from StateMain.PartnerBroken on every sync and exposed through PartnerBroken.
    /// </summary>
    private Cell<bool> _partnerBroken = new Cell<bool>();

    /// <summary>
    /// Private, so instances come from OnSync or deserialization. Every sub-model except _config is
    /// created empty here; _config is assigned from Config.Inst in OnSync, before
    /// PrepareLinksAfterLoading reads it.
    /// </summary>
    private Profile()
    {
      _inventorySurvivor = new Inventory();
      _inventoryManiac = new Inventory();
      _itemsLinks = new ItemsLinks();
      _characters = new Characters();
      _upgrades = new Upgrades();
      _dailyBonuses = new DailyBonuses();
      _dailySpecialOffers = new SpecialOffers();
      _limitedSpecialOffers = new SpecialOffers();
      _goldProducts = new GoldProducts();
      _silverProducts = new SilverProducts();
      _specialOffersProducts = new GoldProducts();
      _premiumOffersProducts = new GoldProducts();
      IsDynamicBotLevel = true;
      OfflineBotLevelSurvivor = 1;
      OfflineBotLevelManiac = 1;
    }


    /// <summary>
    /// True while any started transaction has not yet succeeded or been discarded.
    /// </summary>
    public bool HasUnfinishedTransactions
    {
      get { return _transactions.Count > 0; }
    }

    #region Singleton

    /// <summary>
    /// Guards Startup so the quit handler is subscribed at most once.
    /// </summary>
    private static bool _startup = true;
    /// <summary>
    /// Holds the current profile; null until the first OnSync and again after Dispose.
    /// </summary>
    private static readonly Cell<IProfile> _inst = new Cell<IProfile>();

    /// <summary>
    /// Built on first use from the platform's persistent data folder and the fixed file name, then
    /// cached in __path.
    /// </summary>
    private static string _path { get { return __path ?? (__path = Path.Combine(Application.persistentDataPath, _fileName)); } }

    public static ICell<IProfile> Inst
    {
      get { return _inst; }
    }

    /// <summary>
    /// Hooks OnQuit to the state machine's quit event; later calls return at once.
    /// </summary>
    public static void Startup()
    {
      if (!_startup) return;
      _startup = false;
      StateMachine.Instance.onQuit += OnQuit;
    }

    /// <summary>
    /// Unsubscribes itself first, then disposes the current profile, which also clears Inst.
    /// </summary>
    private static void OnQuit()
    {
      StateMachine.Instance.onQuit -= OnQuit;
      if (_inst.value != null)
      {
        ((Profile) _inst.value).Dispose();
      }
    }

    #endregion

    private static string __path;

    /// <summary>
    /// Only removes the file on disk; the in-memory instance in Inst is left as it is.
    /// </summary>
    public static void DeleteProfile()
    {
      if (File.Exists(_path)) File.Delete(_path);
    }


    #region IDisposable implementation

    public bool Disposed { get; private set; }

    /// <summary>
    /// Idempotent: a second call returns early. Clearing Inst makes the next OnSync build a fresh
    /// Profile.
    /// </summary>
    public void Dispose()
    {
      if (Disposed)
        return;
      _inst.value = null;
      Disposed = true;
    }

    #region IProfile impl

    public ICell<long> UserId
    {
      get { return _userId ?? (_userId = _userIdSync); }
    }
    private ICell<long> _userId;


    public ICell<string> UserName
    {
      get { return _userName ?? (_userName = _userNameSync); }
    }
    private ICell<string> _userName;

    public ICell<int> Gold
    {
      // Shown gold is the server value plus the local diff; for example sync 100 and diff -20 give
      // 80. The other currency and progress properties below follow the same pattern.
      get { return _gold ?? (_gold = _goldSync.Merge(_goldDiff, (sync, difs) => sync + difs)); }
    }
    private ICell<int> _gold;

    public ICell<int> Silver
    {
      get { return _silver ?? (_silver = _silverSync.Merge(_silverDiff, (sync, difs) => sync + difs)); }
    }
    private ICell<int> _silver;

    public ICell<int> Fragments
    {
      get { return _fragments ?? (_fragments = _fragmentsSync.Merge(_fragmentsDiff, (sync, difs) => sync + difs)); }
    }
    private ICell<int> _fragments;

    public ICell<int> Level
    {
      get { return _level ?? (_level = _levelSync.Merge(_levelDiff, (sync, difs) => sync + difs)); }
    }
    private ICell<int> _level;

    public ICell<int> Exp
    {
      get { return _exp ?? (_exp = _expSync.Merge(_expDiff, (sync, difs) => sync + difs)); }
    }
    private ICell<int> _exp;

    public ICell<int> LifetimeDays
    {
      get { return _lifetimeDays; }
    }

    public ICell<int> PremiumTimeRemaining
    {
      get
      {
        // Counts down locally between syncs: remaining minus time since the last sync. For
        // example, 3600 from the server and 600 elapsed gives 3000.
        return _premiumTimeRemainingSync ??
          (_premiumTimeRemainingSync = _premiumTimeRemaining.Merge(TimerInstance.Inst.TimeSinceLastSync, (remaining, delta) => remaining - delta));
      }
    }

    public ICell<int> AdsWatched
    {
      get { return _adsWatched; }
    }

    public ICell<bool> PremiumActive
    {
      // True only while the derived remaining time is above zero, so it turns false on its own
      // once the countdown passes 0.
      get { return _premiumActive ?? (_premiumActive = PremiumTimeRemaining.Map(val => val > 0)); }
    }

    public ICell<bool> IsAdmin
    {
      get { return _isAdmin; }
    }

    public ICell<bool> IsNewbie
    {
      get { return _isNewbie; }
    }

    public ICell<int> BotLevelSurvivor
    {
      get { return _botLevelSurvivor; }
    }

    public ICell<int> BotLevelManiac
    {
      get { return _botLevelManiac; }
    }

    public ICell<bool> AdsAvailable
    {
      get { return _adsAvailable; }
    }

    public ICell<bool> DoubleRewardAvailable
    {
      get { return _doubleRewardAvailable; }
    }

    public ICell<bool> CanUnlockForGold
    {
      get { return _canUnlockForGold; }
    }

    public ICell<int> DailyGoldAvailable
    {
      get { return _dailyGoldAvailable; }
    }

    public ICell<bool> CanGetDailyBonusForAds
    {
      get { return _canGetDailyBonusForAds; }
    }

    public ICell<int> HasSlotTimeRemaining
    {
      get
      {
        // Same countdown as PremiumTimeRemaining: the server value minus time since the last sync.
        return _hasSlotTimeRemainingSync ??
          (_hasSlotTimeRemainingSync = _hasSlotTimeRemaining.Merge(TimerInstance.Inst.TimeSinceLastSync, (remaining, delta) => remaining - delta));
      }
    }

    public Inventory InventorySurvivor
    {
      get { return _inventorySurvivor; }
    }

    public Inventory InventoryManiac
    {
      get { return _inventoryManiac; }
    }

    public ItemsLinks ItemsLinks
    {
      get { return _itemsLinks; }
    }

    public Characters Characters
    {
      get { return _characters; }
    }

    public Upgrades Upgrades
    {
      get { return _upgrades; }
    }

    public DailyBonuses DailyBonuses
    {
      get { return _dailyBonuses; }
    }

    public SpecialOffers DailySpecialOffers
    {
      get { return _dailySpecialOffers; }
    }

    public SpecialOffers LimitedSpecialOffers
    {
      get { return _limitedSpecialOffers; }
    }

    public Config Config
    {
      get { return _config; }
    }

    public GoldProducts GoldProducts
    {
      get { return _goldProducts; }
    }

    public SilverProducts SilverProducts
    {
      get { return _silverProducts; }
    }

    public GoldProducts SpecialOffersProducts
    {
      get { return _specialOffersProducts; }
    }

    public GoldProducts PremiumOffersProducts
    {
      get { return _premiumOffersProducts; }
    }

    /// <summary>
    /// Explicit IProfile members return the same objects as the concrete public properties, typed
    /// as their interfaces.
    /// </summary>
    IWorkbenches IProfile.SurvivorWorkbenches
    {
      get { return SurvivorWorkbenches; }
    }

    IWorkbenches IProfile.ManiacWorkbenches
    {
      get { return ManiacWorkbenches; }
    }

    IInventory IProfile.InventorySurvivor
    {
      get { return InventorySurvivor; }
    }

    IInventory IProfile.InventoryManiac
    {
      get { return InventoryManiac; }
    }

    IItemsLinks IProfile.ItemsLinks
    {
      get { return ItemsLinks; }
    }

    ICharacters IProfile.Characters
    {
      get { return Characters; }
    }

    IUpgrades IProfile.Upgrades
    {
      get { return Upgrades; }
    }

    IDailyBonuses IProfile.DailyBonuses
    {
      get { return DailyBonuses; }
    }

    ISpecialOffers IProfile.DailySpecialOffers
    {
      get { return DailySpecialOffers; }
    }

    ISpecialOffers IProfile.LimitedSpecialOffers
    {
      get { return LimitedSpecialOffers; }
    }

    IGoldProducts IProfile.GoldProducts
    {
      get { return GoldProducts; }
    }

    ISilverProducts IProfile.SilverProducts
    {
      get { return SilverProducts; }
    }

    IGoldProducts IProfile.SpecialOfferProducts
    {
      get { return SpecialOffersProducts; }
    }

    IGoldProducts IProfile.PremiumOfferProducts
    {
      get { return PremiumOffersProducts; }
    }
    #endregion
  }

  #endregion

  public partial class Profile
  {
    public bool IsDynamicBotLevel { get; set; }
    public int OfflineBotLevelSurvivor { get; set; }
    public int OfflineBotLevelManiac { get; set; }

    /// <summary>
    /// Restores only id, name and gold from the serialized fields into their sync cells, then lets
    /// the inventories and characters rebuild their own runtime state.
    /// </summary>
    public void PrepareAfterLoading()
    {
      _userIdSync.value = s_userId;
      _userNameSync.value = s_userName;
      _goldSync.value = s_gold;
      _inventorySurvivor.PrepareAfterLoading();
      _inventoryManiac.PrepareAfterLoading();
      _characters.PrepareAfterLoading();
    }


    /// <summary>
    /// The profile is passed in so the inventories and characters can resolve links against it.
    /// _config must already be set, because it is dereferenced here.
    /// </summary>
    public void PrepareLinksAfterLoading(Profile profile)
    {
      _config.PrepareLinksAfterLoading();
      _inventorySurvivor.PrepareLinksAfterLoading(profile);
      _inventoryManiac.PrepareLinksAfterLoading(profile);
      _characters.PrepareLinksAfterLoading(profile);
    }

    /// <summary>
    /// Mirror of PrepareAfterLoading: copies the current sync values into the serialized fields
    /// before the sub-models prepare themselves.
    /// </summary>
    public void PrepareBeforeSaving()
    {
      s_userId = _userIdSync.value;
      s_userName = _userNameSync.value;
      s_gold = _goldSync.value;
      _inventorySurvivor.PrepareBeforeSaving();
      _inventoryManiac.PrepareBeforeSaving();
      _characters.PrepareBeforeSaving();
    }

    /// <summary>
    /// Reuses the existing instance when there is one, so cells already bound by UI keep their
    /// identity and just receive new values. User data is applied only when state.User is present,
    /// while price lists are handled independently below.
    /// </summary>
    public static void OnSync(StateMain state)
    {
      var profile = _inst.value as Profile;
      if (profile == null)
        profile = new Profile();
      profile._config = Config.Inst;
      profile._partnerBroken.value = state.PartnerBroken;
      if (state.User != null)
      {
        profile._userIdSync.value = state.User.Id;
        profile._userNameSync.value = state.User.Name;
        profile._goldSync.value = state.User.Balance.Gold;
        profile._silverSync.value = state.User.Balance.Silver;
        profile._fragmentsSync.value = state.User.Balance.Fragments;
        profile._levelSync.value = state.User.Level;
        profile._expSync.value = state.User.Experience;
        profile._isAdmin.value = state.User.IsAdmin;
        profile._isNewbie.value = state.User.Newbie;
        // Bot levels are kept within 1..9; for example 12 becomes 9 and 0 becomes 1.
        profile._botLevelSurvivor.value = Mathf.Clamp(state.User.BotLevelSurvivor, 1, 9);
        profile._botLevelManiac.value = Mathf.Clamp(state.User.BotLevelManiac, 1, 9);

        profile._adsAvailable.value = state.User.AdsAvailable;
        profile._doubleRewardAvailable.value = state.User.DoubleRewardAvailable;
        profile._canUnlockForGold.value = state.User.CanUnlockForGold;
        profile._dailyGoldAvailable.value = state.User.DailyGoldAvailable;
        profile._hasSlotTimeRemaining.value = state.User.HasSlotTimeRemaining;
        profile._canGetDailyBonusForAds.value = state.User.GetDailyBonusForAds;
        profile._lifetimeDays.value = state.User.LifetimeDays;
        profile._premiumTimeRemaining.value = state.User.PremiumTimeRemaining;
        profile._adsWatched.value = state.User.AdsWatched;
        // Starts from every known item-level cell. Each cell named by the server is set and
        // removed from this list, and those left over are reset to 0. Cells already handed out by
        // GetItemLevelCell are updated in place rather than replaced.
        var unfilledItems = new List<Cell<int>>(profile._itemLevels.Values);
        foreach (var lvl in state.User.ItemLevels)
        {
          var cell = profile.GetItemLevelCell(lvl.Key);
          cell.value = lvl.Value;
          unfilledItems.Remove(cell);
        }
        foreach (var unfilled in unfilledItems)
        {
          unfilled.value = 0;
        }

        profile.InventorySurvivor.OnSync(state.User.ItemsSurvivor);
        profile.InventoryManiac.OnSync(state.User.ItemsManiac);
        // Every link count is set to 0 before the survivor and maniac item lists are applied, so
        // an item that neither list touches ends at 0.
        foreach (var item in profile.ItemsLinks.Elements.Values)
        {
          item.Count.value = 0;
        }
        profile.ItemsLinks.OnSync(state.User.ItemsSurvivor);
        profile.ItemsLinks.OnSync(state.User.ItemsManiac);
        profile.Characters.OnSync(state.User.Characters, profile.ItemsLinks);
        profile.Upgrades.OnSync(state.User.Upgrades);
        profile.DailyBonuses.OnSync(state.User.DailyBonuses);
        profile.DailySpecialOffers.OnSync(state.User.DailySpecialOffers);
        profile.LimitedSpecialOffers.OnSync(state.User.LimitedSpecialOffers);
        profile.SurvivorWorkbenches.OnSync(state.User.SurvivorWorkbenches);
        profile.ManiacWorkbenches.OnSync(state.User.ManiacWorkbenches);
      }
      // A product list is replaced only when the server sends a non-empty one; an empty list keeps
      // the previous products.
      if (state.GoldPrices.Count > 0)
      {
        profile.GoldProducts.Products.Clear();
        foreach (var data in state.GoldPrices)
        {
          // Only offers priced in Rub are kept; all other currencies are skipped.
          if (data.Currency != Currency.Rub)
            continue;
          profile.GoldProducts.Products.Add(new GoldProduct(data.Id, data.Gold, data.Price, data.Currency));
        }
      }
      if (state.SilverPrices.Count > 0)
      {
        profile.SilverProducts.Products.Clear();
        foreach (var data in state.SilverPrices)
        {
          profile.SilverProducts.Products.Add(new SilverProduct(data.Id, data.Silver, data.GoldPrice));
        }
      }
      if (state.SpecialOffers.Count > 0)
      {
        profile.SpecialOffersProducts.Products.Clear();
        foreach (var data in state.SpecialOffers)
        {
          if (data.Currency != Currency.Rub)
            continue;
          profile.SpecialOffersProducts.Products.Add(new GoldProduct(data.Id, data.Gold, data.Price, data.Currency));
        }
        // Orders by the price difference cast to int, so lower prices come first.
        profile.SpecialOffersProducts.Products.Sort((first, second) => (int)(first.Price - second.Price));
      }
      if (state.PremiumOffers.Count > 0)
      {
        profile.PremiumOffersProducts.Products.Clear();
        foreach (var data in state.PremiumOffers)
        {
          if (data.Currency != Currency.Rub)
            continue;
          profile.PremiumOffersProducts.Products.Add(new GoldProduct(data.Id, data.Gold, data.Price, data.Currency));
        }
        profile.PremiumOffersProducts.Products.Sort((first, second) => (int)(first.Price - second.Price));
      }
      PurchaseDataCollector.CollectDataStatic(profile);

      TimerInstance.Inst.SetServerTime(state.Time);
      // Runs after _config was set at the top of this method, which it requires.
      profile.PrepareLinksAfterLoading(profile);

      // The instance is published only on the first sync; later syncs have already mutated the
      // published object in place.
      if (_inst.value == null)
        _inst.value = profile;

      // Sent last, so listeners see a fully updated profile.
      profile._onSyncStream.Send();
    }

    #region Transactions impl

    public ICell<bool> UIBlocked
    {
      // True while at least one UI-blocking transaction is running; each start adds 1 and each
      // Dispose subtracts 1.
      get { return _uiBlocked ?? (_uiBlocked = _blocksCounts.Map(count => count > 0)); }
    }

    private ICell<bool> _uiBlocked;

    public ICell<bool> PartnerBroken
    {
      get { return _partnerBroken; }
    }

    /// <summary>
    /// Called with the id that was given to the API call. Unknown or already finished ids are
    /// ignored.
    /// </summary>
    public void OnSuccessedTransaction(uint id)
    {
      var trans = _transactions.Find(tr => tr.Id == id);
      if (trans == null)
        return;

      trans.Success();
    }

    public void OnFailedTransaction(uint id)
    {
      var trans = _transactions.Find(tr => tr.Id == id);
      if (trans == null)
        return;

      trans.Failed();
    }

    /// <summary>
    /// Pairs one server call with its success and failure handlers. Each Start creates a
    /// Transaction that is tracked on the profile until it succeeds, fails or is discarded.
    /// </summary>
    private class TransactionConfig<TParams>
    {
      private Profile _profile;
      private Func<uint, TParams, IApiCallProcess> _apiCallInvoke;
      private Action<TParams> _onSuccess;
      private Action<TParams> _onFailed;

      public TransactionConfig(Profile profile, bool blocksUI, Func<uint, TParams, IApiCallProcess> apiCallInvoke,
        Action<TParams> onSuccess, Action<TParams> onFailed)
      {
        _profile = profile;
        BlocksUI = blocksUI;
        _apiCallInvoke = apiCallInvoke;
        _onSuccess = onSuccess;
        _onFailed = onFailed;
      }

      public bool BlocksUI { get; private set; }

      /// <summary>
      /// The API call is issued before the transaction is registered, with an id taken from the
      /// profile's counter, which starts at 1 and increases with each call.
      /// </summary>
      public IDisposable Start(TParams paramerters)
      {
        var id = _profile._transactionCounter++;
        var apiCallProcess = _apiCallInvoke(id, paramerters);
        var silentTransaction = new Transaction(this, paramerters, apiCallProcess, id);
        if (BlocksUI)
          _profile._blocksCounts.value++;
        _profile._transactions.Add(silentTransaction);
        return silentTransaction;
      }

      /// <summary>
      /// One in-flight server call. Success runs the success handler; Failed rolls back this and
      /// all later transactions. Both remove it from the list and dispose it.
      /// </summary>
      public class Transaction : ITransaction, IDisposable
      {
        private TransactionConfig<TParams> _config;
        private IApiCallProcess _apiCallProcess;
        private TParams _params;
        private IDisposable _apiCallDisposedListener;

        public Transaction(TransactionConfig<TParams> config, TParams paramerters, IApiCallProcess apiCallProcess, uint id)
        {
          Id = id;
          _config = config;
          _params = paramerters;
          _apiCallProcess = apiCallProcess;
          // A disposed API process counts as a failure, so a call that is torn down without an
          // answer still triggers rollback.
          _apiCallDisposedListener = _apiCallProcess.Disposed.Bind(disposed =>
            {
              if (disposed)
                Failed();
            },
            Priority.Low);
        }

        public bool Disposed { get; private set; }

        public uint Id { get; private set; }

        /// <summary>
        /// The Disposed guard ensures the UI block counter is decremented only once per
        /// transaction.
        /// </summary>
        public void Dispose()
        {
          if (Disposed)
            return;
          Disposed = true;
          if (_config.BlocksUI)
            _config._profile._blocksCounts.value--;
          // The listener is removed before the API process is disposed, so disposing it here does
          // not re-enter Failed through the binding above.
          if (_apiCallDisposedListener != null)
          {
            _apiCallDisposedListener.Dispose();
            _apiCallDisposedListener = null;
          }
          _apiCallProcess.Dispose();
          _apiCallProcess = null;
          _config = null;
        }

        /// <summary>
        /// Runs the failure handler, which undoes the local change, then drops the transaction from
        /// the list and disposes it.
        /// </summary>
        public void Discard()
        {
          _config._onFailed(_params);
          _config._profile._transactions.Remove(this);
          Dispose();
        }

        /// <summary>
        /// Later transactions were applied on top of this one, so they are undone first. Ids grow
        /// in list order, so popping the stack discards newest first. For example, with 3, 4 and 5
        /// pending, a failure of 3 discards 5, then 4, then 3. Collecting into the stack first also
        /// avoids removing items from _transactions while it is being enumerated.
        /// </summary>
        public void Failed()
        {
          foreach (var trans in _config._profile._transactions)
          {
            if (trans.Id > Id)
              _config._profile._discardStack.Push(trans);
          }
          while (_config._profile._discardStack.Count > 0)
          {
            _config._profile._discardStack.Pop().Discard();
          }
          Discard();
        }

        public void Success()
        {
          _config._onSuccess(_params);
          _config._profile._transactions.Remove(this);
          Dispose();
        }
      }
    }

    /// <summary>
    /// Shared by all TransactionConfig instances: the id source, the UI block count, the rollback
    /// scratch stack and the pending list.
    /// </summary>
    private uint _transactionCounter = 1;
    private readonly Cell<int> _blocksCounts = new Cell<int>();
    private readonly Stack<ITransaction> _discardStack = new Stack<ITransaction>();
    private readonly List<ITransaction> _transactions = new List<ITransaction>();

    private TransactionConfig<User.Types.MoveItem> __moveItem;
    /// <summary>
    /// Created on first use. Move transactions block the UI and call the REST move endpoint.
    /// </summary>
    private TransactionConfig<User.Types.MoveItem> _moveItem { get { return __moveItem ?? (__moveItem = new TransactionConfig<User.Types.MoveItem>(this, true, RestClient.Inst.CallMoveItem, MoveItemOnSuccess, MoveItemOnFailed)); } }

    /// <summary>
    /// Applies the move locally at once, then sends it as a transaction. When both slots hold the
    /// same item id, the counts are merged into the target and the source is emptied; otherwise the
    /// two slot contents are swapped.
    /// </summary>
    public bool RequestMoveItem(Role role, IItemSlot from, IItemSlot to, Action onDiscard = null)
    {
      if (from == null || to == null)
        return false;
      var dataFrom = from as ItemSlot;
      var dataTo = to as ItemSlot;
      if (dataFrom.Object == null)
        return false;
      if (dataFrom.Object.value != null && dataTo.Object.value != null && dataFrom.Object.value.Id == dataTo.Object.value.Id)
      {
        dataTo.Object.value.Count.value += dataFrom.Object.value.Count.value;
        dataFrom.Object.value.Count.value = 0;
        dataFrom.Object.value = null;
      }
      else
      {
        var temp = dataTo.Object.value;
        dataTo.Object.value = dataFrom.Object.value;
        dataFrom.Object.value = temp;
      }
      // Slots with no character are sent with the index 0 for the survivor or 100 for the maniac.
      // GetInventory maps these same two values back, so they must stay in step.
      var maniacIndex = role == Role.Survivor ? 0 : 100;
      _moveItem.Start(new User.Types.MoveItem
        {
          SlotBegin = from.Id,
          SlotEnd = to.Id,
          CharBegin = from.Character != null ? from.Character.Id : maniacIndex,
          CharEnd = to.Character != null ? to.Character.Id : maniacIndex
        });

      return true;
    }

    /// <summary>
    /// Sets the slot at once and sends the call directly. It is not a transaction, so it does not
    /// block the UI and nothing here reverts it. An itemId of 0 or less empties the slot.
    /// </summary>
    public bool RequestSetItem(int charId, int slotId, int itemId)
    {
      var character = Inst.value.Characters.Get(charId) as Character;
      var slot = character.Inventory.Get(slotId) as ItemSlot;
      slot.Object.value = itemId <= 0 ? null : Inst.value.ItemsLinks.Get(itemId) as Item;
      RestClient.Inst.CallSetItem(charId, slotId, itemId);

      return true;
    }

    /// <summary>
    /// When fromSlotId is non-zero, the item is moved from that slot, replacing the value just
    /// assigned. Otherwise a positive itemId gets a fresh Item whose count and unlimited flag are
    /// copied from the first matching slot of the role's inventory, or 0 and false if none matches.
    /// Afterwards, any other slot of the character holding the same id is cleared, so the item
    /// shows in only one slot.
    /// </summary>
    public bool RequestSetItemInstant(int charId, int slotId, int itemId, int fromSlotId)
    {
      var character = Inst.value.Characters.Get(charId) as Character;
      var slot = character.Inventory.Get(slotId) as ItemSlot;
      slot.Object.value = itemId <= 0 ? null : Inst.value.ItemsLinks.Get(itemId) as Item;
      RestClient.Inst.CallSetItem(charId, slotId, itemId);
      if (fromSlotId != 0)
      {
        var fromSlot = character.Inventory.Get(fromSlotId) as ItemSlot;
        var temp = fromSlot.Object.value;
        fromSlot.Object.value = null;
        slot.Object.value = temp;
      }
      else if (itemId > 0)
      {
        // Any role other than Maniac reads the survivor inventory.
        var inventory = character.Role != Role.Maniac ? InventorySurvivor : InventoryManiac;
        var count = 0;
        var unlimited = false;
        foreach (ItemSlot s in inventory)
        {
          if (s.Object.value == null)
            continue;
          if (s.Object.value.Id != itemId)
            continue;
          count = s.Object.value.Count.value;
          unlimited = s.Object.value.Unlimited.value;
          break;
        }
        slot.Object.value = new Item(itemId, count, unlimited);
      }
      else
      {
        slot.Object.value = null;
      }
      // Clears duplicates of the item id in the character's other slots; the target slot itself is
      // skipped.
      foreach (ItemSlot s in character.Inventory.GetAll())
      {
        if (s == slot)
          continue;
        if (s.Object.value == null)
          continue;
        if (s.Object.value.Id != itemId)
          continue;
        s.Object.value = null;
      }
      return true;
    }

    private void MoveItemOnSuccess(User.Types.MoveItem msg)
    {
      Debug.Log("Move Item Success");
      _writeToDisk = true;
    }

    /// <summary>
    /// Swaps back the contents of the two slots named in the message. The inventories are found
    /// through the same 0 and 100 convention that RequestMoveItem used when sending.
    /// </summary>
    private void MoveItemOnFailed(User.Types.MoveItem msg)
    {
      Debug.Log("Move Item Failed");
      var inventoryFrom = GetInventory(msg.CharBegin);
      var inventoryTo = GetInventory(msg.CharEnd);
      var slotFrom = inventoryFrom.Elements[msg.SlotBegin];
      var slotTo = inventoryTo.Elements[msg.SlotEnd];
      var temp = slotFrom.Object.value;
      slotFrom.Object.value = slotTo.Object.value;
      slotTo.Object.value = temp;
    }

    /// <summary>
    /// 0 selects the survivor inventory and 100 the maniac inventory. Any other value is treated as
    /// a character id and looked up in Characters.Elements.
    /// </summary>
    private Inventory GetInventory(int index)
    {
      switch (index)
      {
        case 0: //survivor
          return InventorySurvivor;
        case 100: //maniac
          return InventoryManiac;
        default:
          return Characters.Elements[index].Inventory;
      }
    }

    /// <summary>
    /// Overwrites the synced base, so Gold becomes this value plus the current gold diff.
    /// </summary>
    public void ChangeGold(int current)
    {
      _goldSync.value = current;
    }

    public void SelectManiac(ICharacter character)
    {
      Characters.SelectManiac(character);
    }

    public void SelectSurvivor(ICharacter character)
    {
      Characters.SelectSurvivor(character);
    }

    /// <summary>
    /// One cell per item id, created on demand and kept, so bindings stay valid across syncs.
    /// </summary>
    private Dictionary<int, Cell<int>> _itemLevels = new Dictionary<int, Cell<int>>();

    /// <summary>
    /// Creates and stores a cell with the default value 0 when the id is new, so repeated calls
    /// with the same id return the same cell.
    /// </summary>
    public Cell<int> GetItemLevelCell(int id)
    {
      Cell<int> cell = null;
      if (!_itemLevels.TryGetValue(id, out cell))
      {
        cell = new Cell<int>();
        _itemLevels.Add(id, cell);
      }
      return cell;
    }

    ICell<int> IProfile.GetItemLevelCell(int id)
    {
      return GetItemLevelCell(id);
    }

    /// <summary>
    /// Looks up the item's config and the entry for the given level. NeedProfileLvl is true when
    /// the unlock level is above the current Level value, for example unlock 10 with level 7. Every
    /// unlock skill the player lacks is added to MissingSkills.
    /// </summary>
    public RequirementsForLevelItem GetItemLevelCurrentRequirments(int itemId, int itemLvl)
    {
      var item = Config.Inst.Items[itemId];
      var lvl = item.levels[itemLvl];
      var req = new RequirementsForLevelItem
        {
          NeedProfileLvl = item.unlockLevel > Level.value,
          ProfileLvl = item.unlockLevel,
        };
      for (int i = 0, iMax = lvl.UnlockSkills.Count; i < iMax; i++)
      {
        var skill = lvl.UnlockSkills[i];
        if (!HasSkill(skill))
        {
          req.MissingSkills.Add(skill);
        }
      }

      return req;
    }

    /// <summary>
    /// A skill counts as owned when the skill level of its character is at least the level the
    /// skill data requires.
    /// </summary>
    public bool HasSkill(int skillId)
    {
      var skillData = Config.Inst.GetSkillById(skillId);
      return Characters.Get(skillData.charId).SkillLevel.value >= skillData.level;
    }

    public static class Constants
    {
      public const int MinRank = 1;
      public const int MaxLevel = 30;
    }

    #endregion
  }
}
