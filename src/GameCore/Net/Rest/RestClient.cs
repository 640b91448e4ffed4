/*
 * Sends the game's protobuf requests to the REST backend and feeds the replies into the player
 * profile and the game config. Each public Call* method takes a timestamp, stores a request lambda
 * in _call and runs it at once. That lambda wraps its message in a RequestContainer and sends it
 * through a lazily built IApiCallWithProto whose reply and error handlers were fixed by one of the
 * CreateGeneric* builders. Replies that succeed arrive as StateMain and usually reach
 * Profile.OnSync. Server error codes go either to a per-call handler or to OnMainError. Tokens and
 * the config version persist in PlayerPrefs, and the sequenced-call hooks show standby and retry
 * dialogs, with the retry replaying _call.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Assets.Scripts.GameCore.UI.PopupManager;
using PopupDialogs = Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Net.Rest.Binders;
using GameCore.Net.Rest.Server;
using GameCore.Common;
using GameCore.Data;
using GameCore.Tools;
using Google.Protobuf;
using UnityEngine;
using Environment = GameCore.Net.Rest.Environment;
using GameCore.UI;
using GameCore.UI.Shop;
using Market = GameCore.Net.Rest.Market;
using Payment = GameCore.Net.Rest.Payment;
using GameCore;

namespace GameCore.Net.Rest
{
    
    /// <summary>
    /// The instance is reached through RestClientCarrier.RestClient, so the serialized fields below
    /// are edited on that carrier component rather than on a component of this type.
    /// </summary>
    [Serializable]
    public class RestClient : RestBase
    {
		public const bool DEBUG_LOG = true;
        private readonly IApiCallProcessFactory __factory = new ApiCallUWRProcess.Factory();
        private static RestClient _inst;
        private Action<int, string> OnPluginError;

        // Inner
        private Payment _pendingPayment;
        /// <summary>
        /// While a payment is pending, OnPaymentProcessed retries it until this count reaches zero;
        /// CallPaymentProcess resets it to 3 for each new payment.
        /// </summary>
        private int _paymentRetryCount;

        /// <summary>
        /// Returned by both the protected environment override and the public Environment property,
        /// so the base class and outside callers always read this same field.
        /// </summary>
        [SerializeField]
        private Environment _environment = Environment.Production;
        [SerializeField]
        private int _protocolVersion = 2;

        [SerializeField]
        private int _version;
        [SerializeField]
        private int _build = 1;

        /// <summary>
        /// When set to a non-empty string, the authToken getter returns it instead of the stored
        /// token, and MakeContainer then puts it into every request.
        /// </summary>
        public string tokenOverride;
        
        // Newbie Tutorial
        [NonSerialized]
        private int charId;
        [NonSerialized]
        private long matchId;

        /// <summary>
        /// Set only by OnAuthCreateResponse. OnMainError reads it on a 400 reply to decide whether
        /// to wipe the token and create the account again.
        /// </summary>
        [NonSerialized]
        private bool userCreated;

        /// <summary>
        /// Sent as AppleId in the login and save requests, with an empty string when it is null.
        /// </summary>
        [NonSerialized]
        public string appleId;
        
        // Handlers
        private Action<bool> _onAuthCreate;
        /// <summary>
        /// Like the other one-shot handlers here, this is stored inside the request lambda, so a
        /// replay of _call stores it again before resending.
        /// </summary>
        private Action<bool> _onMain;
        private Action<bool> _onLogin;
        private Action<int, string> _onUpgradeError;
        private Action<bool> _onBonusRewardResponse;
        private Action _onExchangeSilver;

        /// <summary>
        /// Guards Init so that the Inst getter runs it only once per instance.
        /// </summary>
        private bool _inited;
        private bool _debug;
        /// <summary>
        /// Passed to SetTimeout by every CreateGeneric* builder, so all endpoints share the same
        /// timeout.
        /// </summary>
        private const float _timeout = 10;
        
        /// <summary>
        /// Runs before the first scene loads and drops any cached instance, so Inst looks the
        /// carrier up again instead of holding one left over from an earlier play session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void ClearInst()
        {
            _inst = null;
        }
        
        /// <summary>
        /// Falls back to the advertising id whenever the system reports an empty or null device
        /// identifier.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                if (string.IsNullOrEmpty(SystemInfo.deviceUniqueIdentifier))
                    return AdvertIdHelper.AdvertisingId;
                return SystemInfo.deviceUniqueIdentifier;
            }
        }

        /// <summary>
        /// Resolves the singleton lazily: it reuses a RestClientCarrier already in the scene or
        /// creates a GameObject with one, and then takes the RestClient and scheduler from it.
        /// </summary>
        public static RestClient Inst
        {
            get
            {
                if (_inst == null)
                {
                    // FindObjectOfType returns null when no carrier exists, which leads to the
                    // branch below that creates a new carrier.
                    var carrier = UnityEngine.Object.FindObjectOfType<RestClientCarrier>();
                    if (carrier == null)
                    {
                        var go = new GameObject("RestClient");
                        carrier = go.AddComponent<RestClientCarrier>();
                    }
                    _inst = carrier.RestClient;
                    // The scheduler comes from the carrier component, because this serializable
                    // class cannot run coroutines or updates on its own.
                    _inst._scheduler = carrier.Scheduler;
                }

                // Init runs on the first access after _inst is set, including the access right
                // after ClearInst has cleared a cached instance.
                if (!_inst._inited)
                {
                    _inst.Init();
                    _inst._inited = true;
                }

                return _inst;
            }
        }

        /// <summary>
        /// Holds the lambda of the most recent Call* request. OnSeqProcError's retry dialog invokes
        /// it, so the replay is the latest request built by any caller and not necessarily the one
        /// that failed.
        /// </summary>
        private Func<IApiCallProcess> _call;
        private IApiCallWithProto __authCreate;
        /// <summary>
        /// Each endpoint property below builds its call on first access and then reuses it, so the
        /// handlers given to CreateGenericCall are bound once for the life of the instance.
        /// </summary>
        private IApiCallWithProto _authCreate
        {
            get
            {
                return __authCreate ??
                       (__authCreate = CreateGenericCall("/auth/create", "AuthCreate",
                           OnAuthCreateResponse, OnAuthCreateAlreadyExists));
            }
        }

        private IApiCallWithProto __authLogin;
        private IApiCallWithProto _authLogin
        {
            get
            {
                return __authLogin ??
                       (__authLogin = CreateGenericCall("/auth/login", "AuthLogin",
                           OnLoginResponse,
                           OnLoginError));
            }
        }

        /// <summary>
        /// Stored by CallGetRegToken and invoked by OnGetRegTokenSuccess; the error dialog in
        /// OnGetRegTokenError also passes it back into a new CallGetRegToken.
        /// </summary>
        private Action _getRegTokenCallback;
        private IApiCallWithProto __getRegToken;
        private IApiCallWithProto _getRegToken
        {
            get
            {
                return __getRegToken ??
                       (__getRegToken = CreateGenericCall("/auth/getRegToken", "GetRegToken",
                           OnGetRegTokenSuccess, OnGetRegTokenError));
            }
        }

        private IApiCallWithProto __authSave;
        private IApiCallWithProto _authSave
        {
            get
            {
                return __authSave ??
                       (__authSave = CreateGenericCall("/auth/save", "AuthSave",
                           OnAuthSave));
            }
        }

        private IApiCallWithProto __authReset;
        private IApiCallWithProto _authReset
        {
            get
            {
                return __authReset ??
                       (__authReset = CreateGenericCall("/auth/reset", "AuthReset"));
            }
        }

        private IApiCallWithProto __main;
        private IApiCallWithProto _main
        {
            get
            {
                return __main ??
                       (__main = CreateGenericCall("/main", "Main",
                           OnMainResponse,
                           OnMainError));
            }
        }

        private IApiCallWithProto __userInfo;
        private IApiCallWithProto _userInfo
        {
            get { return __userInfo ?? (__userInfo = CreateGenericCall("/user/info", "User")); }
        }

        private IApiCallWithProto __saveName;
        private IApiCallWithProto _saveName
        {
            get { return __saveName = CreateGenericCall("/user/saveName", "SaveName", null, OnPluginError); }
        }

        private IApiCallWithProto __unlockCharacter;
        private IApiCallWithProto _unlockCharacter
        {
            get { return __unlockCharacter ?? (__unlockCharacter = CreateGenericCall("/user/unlockCharacter", "UnlockCharacter")); }
        }

        private IApiCallWithProto __unlockItem;
        private IApiCallWithProto _unlockItem
        {
            get { return __unlockItem ?? (__unlockItem = CreateGenericCall("/user/unlockItem", "UnlockItem")); }
        }
        
        private IApiCallWithProto __unlockCharacterSlot;
        private IApiCallWithProto _unlockCharacterSlot
        {
            get { return __unlockCharacterSlot ?? (__unlockCharacterSlot = CreateGenericCall("/user/unlockCharacterSlot", "UnlockCharacterSlot")); }
        }

        private IApiCallWithProto __getBonusReward;
        private IApiCallWithProto _getBonusReward
        {
            // Uses custom success and error handlers. A server inner error on this endpoint
            // therefore goes only to OnGetBonusRewardError and never reaches OnMainError.
            get { return __getBonusReward ?? (__getBonusReward = CreateGenericCall("/user/getBonusReward", "GetBonusReward", OnGetBonusRewardSuccess, OnGetBonusRewardError)); }
        }
        
        private IApiCallWithProto __moveItem;
        private IApiCallWithProto _moveItem
        {
            get { return __moveItem ?? (__moveItem = CreateGenericCall("/user/moveItem", "MoveItem")); }
        }
        private IApiCallWithProto __setItem;
        private IApiCallWithProto _setItem
        {
            get { return __setItem ?? (__setItem = CreateGenericCall("/user/setItem", "SetItem")); }
        }
        
        private IApiCallWithProto __buyItem;
        private IApiCallWithProto _buyItem
        {
            get { return __buyItem ?? (__buyItem = CreateGenericCall("/shop/buyItem", "BuyItem")); }
        }
        private IApiCallWithProto __buySilver;
        private IApiCallWithProto _buySilver
        {
            get { return __buySilver ?? (__buySilver = CreateGenericCall("/shop/buySilver", "BuySilver")); }
        }

        private IApiCallWithProto __exchangeSilver;
        private IApiCallWithProto _exchangeSilver
        {
            get { return __exchangeSilver ?? (__exchangeSilver = CreateGenericCall("/shop/exchangeSilver", "ExchangeSilver", OnExchangeSilver)); }
        }

        private IApiCallWithProto __upgrades;
        private IApiCallWithProto _upgrades
        {
            // Success and failure both end in OnUpgradeError, so the caller's single callback sees
            // code 0 for success or the server's code for failure.
            get { return __upgrades ?? (__upgrades = CreateGenericCall("/user/upgrade", "Upgrade", 
                    OnUpgradeSuccess, OnUpgradeError)); }
        }

        private IApiCallWithProto __payment;
        private IApiCallWithProto _payment
        {
            // Only successful replies reach OnPaymentProcessed, which reads PayResult and may
            // retry. Inner errors go to the default handler and from there to OnMainError.
            get { return __payment ?? (__payment = CreateGenericCall("/payment", "Payment", OnPaymentProcessed)); }
        }

        private IApiCallWithProto __getDailyOffer;
        private IApiCallWithProto _getDailyOffer
        {
            get { return __getDailyOffer ?? (__getDailyOffer = CreateGenericCall("/shop/getDailyOffer", "GetDailyOffer")); }
        }

        private IApiCallWithProto __buyPremium;
        private IApiCallWithProto _buyPremium
        {
            get { return __buyPremium ?? (__buyPremium = CreateGenericCall("/shop/buyPremium", "BuyPremium")); }
        }

        private Action<bool> _callCheckPaymentAvailableCallback;
        private IApiCallWithProto _checkPaymentAvailable;

        /// <summary>
        /// Both handlers forward a true or false result to _callCheckPaymentAvailableCallback.
        /// </summary>
        private IApiCallWithProto CheckPaymentAvailable
        {
            get
            {
                return _checkPaymentAvailable ??
                       (_checkPaymentAvailable = CreateGenericCall("/shop/checkPayment", "CheckPaymentAvailable",
                           OnCheckPaymentAvailableSuccess, OnCheckPaymentAvailableError));
            }

            set {  }
        }

        //Admin
        private IApiCallWithProto __adminLevelUp;
        private IApiCallWithProto _adminLevelUp
        {
            get { return __adminLevelUp ?? (__adminLevelUp = CreateGenericCall("/admin/levelUp", "AdminLevelUp")); }
        }

        private IApiCallWithProto __adminResetLevel;
        private IApiCallWithProto _adminResetLevel
        {
            get { return __adminResetLevel ?? (__adminResetLevel = CreateGenericCall("/admin/resetLevel", "AdminResetLevel")); }
        }

        private IApiCallWithProto __adminRankUp;
        private IApiCallWithProto _adminRankUp
        {
            get { return __adminRankUp ?? (__adminRankUp = CreateGenericCall("/admin/rankUp", "AdminRankUp")); }
        }

        private IApiCallWithProto __adminRankDown;
        private IApiCallWithProto _adminRankDown
        {
            get { return __adminRankDown ?? (__adminRankDown = CreateGenericCall("/admin/rankDown", "AdminRankDown")); }
        }

        private IApiCallWithProto __adminClearInventory;
        private IApiCallWithProto _adminClearInventory
        {
            get { return __adminClearInventory ?? (__adminClearInventory = CreateGenericCall("/admin/clearInventory", "AdminClearInventory")); }
        }

        private IApiCallWithProto __adminUpgradeSkill;
        private IApiCallWithProto _adminUpgradeSkill
        {
            get { return __adminUpgradeSkill ?? (__adminUpgradeSkill = CreateGenericCall("/admin/upgradeSkill", "AdminUpgradeSkill")); }
        }

        private IApiCallWithProto __adminResetSkill;
        private IApiCallWithProto _adminResetSkill
        {
            get { return __adminResetSkill ?? (__adminResetSkill = CreateGenericCall("/admin/resetSkill", "AdminResetSkill")); }
        }

        private IApiCallWithProto __adminAddCurrency;
        private IApiCallWithProto _adminAddCurrency
        {
            get { return __adminAddCurrency ?? (__adminAddCurrency = CreateGenericCall("/admin/addCurrency", "AdminAddCurrency")); }
        }

        private IApiCallWithProto __adminUseOffer;
        private IApiCallWithProto _adminUseOffer
        {
            get { return __adminUseOffer ?? (__adminUseOffer = CreateGenericCall("/admin/useOffer", "AdminUseOffer")); }
        }

        private IApiCallWithProto __adminUnlockAll;
        private IApiCallWithProto _adminUnlockAll
        {
            get { return __adminUnlockAll ?? (__adminUnlockAll = CreateGenericCall("/admin/unlockAll", "AdminUnlockAll")); }
        }

        private IApiCallWithProto __adminSkipTime;
        private IApiCallWithProto _adminSkipTime
        {
            get { return __adminSkipTime ?? (__adminSkipTime = CreateGenericCall("/admin/skipTime", "AdminSkipTime")); }
        }


        private IApiCallWithProto __gameReserveSlot;
        private IApiCallWithProto _gameReserveSlot
        {
            get { return __gameReserveSlot ?? (__gameReserveSlot = CreateGenericCall("/game/reserveSlot", "GameReserveSlot", OnGameReserveSlot)); }
        }

        private IApiCallWithProto __newbieStartMatch;
        private IApiCallWithProto _newbieStartMatch
        {
            // The failure action passes null to OnNewbieStarmatch, so the caller's callback
            // receives false and match id 0 after a transport or inner error.
            get { return __newbieStartMatch ?? (__newbieStartMatch = CreateGenericNewbieCall("/newbie/startMatch", "NewbieStartMatch", OnNewbieStarmatch, () => OnNewbieStarmatch(null))); }
        }
        private IApiCallWithProto __newbieMatchResult;
        private IApiCallWithProto _newbieMatchResult
        {
            // OnNewbieMatchResult takes a bool, so this resolves to the Action<bool> overload. It
            // is called with true before the common sync on a 200 reply, and with false on a
            // transport or inner error.
            get { return __newbieMatchResult ?? (__newbieMatchResult = CreateGenericCall("/newbie/result", "NewbieMatchResult", OnNewbieMatchResult)); }
        }
        private IApiCallWithProto __newbieUseItem;
        private IApiCallWithProto _newbieUseItem
        {
            get { return __newbieUseItem ?? (__newbieUseItem = CreateGenericCall("/newbie/useItem", "NewbieUseItem")); }
        }

        private IApiCallWithProto __buildItem;
        private IApiCallWithProto _buildItem
        {
            get { return __buildItem ?? (__buildItem = CreateGenericCall("/user/workbench/buildItem", "BuildItem")); }
        }

        private IApiCallWithProto __buildItemForAds;
        private IApiCallWithProto _buildItemForAds
        {
            get { return __buildItemForAds ?? (__buildItemForAds = CreateGenericCall("/user/workbench/buildItemForAds", "BuildItemForAds")); }
        }

        private IApiCallWithProto __workbenchMoveItem;

        private IApiCallWithProto _workbenchMoveItem
        {
            get { return __workbenchMoveItem ?? (__workbenchMoveItem = CreateGenericCall("/user/workbench/moveItem", "WorkbenchMoveItem")); }
        }

        private IApiCallWithProto __collectItem;
        private IApiCallWithProto _collectItem
        {
            get { return __collectItem ?? (__collectItem = CreateGenericCall("/user/workbench/collectItem", "CollectItem")); }
        }

        private IApiCallWithProto __collectAllItems;
        private IApiCallWithProto _collectAllItems
        {
            get { return __collectAllItems 
                        ?? (__collectAllItems = CreateGenericCall("/user/workbench/collectAllItem", "CollectAllItems")); }
        }

        private IApiCallWithProto __unlockWorkbench;
        private IApiCallWithProto _unlockWorkbench
        {
            get { return __unlockWorkbench ?? (__unlockWorkbench = CreateGenericCall("/user/workbench/unlockWorkbench", "UnlockWorkbench")); }
        }

        /// <summary>
        /// Builds the standard sequenced call for one endpoint. The body is parsed as StateMain, a
        /// 200 reply goes to OnResponse or OnCommonResponse, and every status code also reaches
        /// OnCommonResponseCode. The error code and message of an inner error are read from
        /// StateMain.Error and Descript. A custom OnInnerError replaces the default one entirely,
        /// so OnMainError's handling of codes such as 400 or 402 is then skipped for that endpoint.
        /// </summary>
        private IApiCallWithProto CreateGenericCall(string url, string type, Action<StateMain> OnResponse = null, Action<int, string> OnInnerError = null)
        {
            return ApiCall.Create(this, this.apiUrl + url)
                    .SequencedCall()
                    .ParseBinary(this.ParseStateMain)
                    .OnResponse<StateMain>(200, OnResponse ?? OnCommonResponse)
                .OnGenericResponse(code => OnCommonResponseCode(type, code))
                .OnError(msg => Debug.LogError(type + " error: " + msg))
                .SetTimeout(_timeout)
                .SetInnerErrorGetter<StateMain>(0, msg => msg.Error,
                    msg => msg.Descript).OnGenericInnerError(OnInnerError ?? ((code, msg) =>
                {
                    // The default inner-error path logs the error and then applies OnMainError's
                    // shared handling of the code.
                    Debug.Log(type + " innerErrror: " + code + ", " + msg);
                    OnMainError(code, msg);
                }));
        }
        /// <summary>
        /// A variant for callers that only want a success flag: OnResponse is invoked with true
        /// before the common profile sync, and with false on a transport or inner error. OnResponse
        /// must not be null, because it is invoked without a null check.
        /// </summary>
        private IApiCallWithProto CreateGenericCall(string url, string type, Action<bool> OnResponse)
        {
            return ApiCall.Create(this, this.apiUrl + url)
                    .SequencedCall()
                    .ParseBinary(this.ParseStateMain)
                    .OnResponse<StateMain>(200, main =>
                    {
                        // The flag is reported before Profile.OnSync, so a callback that reads
                        // profile state here still sees the values from before the sync.
                        OnResponse.Invoke(true);
                        OnCommonResponse(main);
                    })
                .OnGenericResponse(code => OnCommonResponseCode(type, code))
                .OnError(msg =>
                {
                    Debug.LogError(type + " error: " + msg);
                    OnResponse.Invoke(false);
                })
                .SetTimeout(_timeout)
                .SetInnerErrorGetter<StateMain>(0, msg => msg.Error,
                    msg => msg.Descript).OnGenericInnerError((code, msg) =>
                {
                    Debug.Log(type + " innerErrror: " + code + ", " + msg);
                    OnResponse.Invoke(false);
                    OnMainError(code, msg);
                });
        }
        /// <summary>
        /// Like CreateGenericCall, but the reply handler is required and a separate onFailed action
        /// runs on a transport error or an inner error. On an inner error, OnMainError still runs
        /// after it.
        /// </summary>
        private IApiCallWithProto CreateGenericNewbieCall(string url, string type, Action<StateMain> OnResponse, Action onFailed)
        {
            return ApiCall.Create(this, this.apiUrl + url)
                    .SequencedCall()
                    .ParseBinary(this.ParseStateMain)
                    .OnResponse<StateMain>(200, OnResponse)
                .OnGenericResponse(code => OnCommonResponseCode(type, code))
                .OnError(msg =>
                {
                    Debug.LogError(type + " error: " + msg);
                    onFailed.Invoke();
                })
                .SetTimeout(_timeout)
                .SetInnerErrorGetter<StateMain>(0, msg => msg.Error,
                    msg => msg.Descript).OnGenericInnerError((code, msg) =>
                {
                    Debug.Log(type + " innerErrror: " + code + ", " + msg);
                    onFailed.Invoke();
                    OnMainError(code, msg);
                });
        }
        /// <summary>
        /// For endpoints whose reply body is ignored: it has no 200 handler, but still reports
        /// status codes and routes inner errors to OnMainError.
        /// </summary>
        private IApiCallWithProto CreateGenericCallDontParse(string url, string type)
        {
            return ApiCall.Create(this, this.apiUrl + url)
                    .SequencedCall()
                    .DontParse()
                .OnGenericResponse(code => OnCommonResponseCode(type, code))
                .OnError(msg => Debug.LogError(type + " error: " + msg))
                .SetTimeout(_timeout)
                .SetInnerErrorGetter<StateMain>(0, msg => msg.Error,
                    msg => msg.Descript).OnGenericInnerError((code, msg) =>
                {
                    Debug.Log(type + " innerErrror: " + code + ", " + msg);
                    OnMainError(code, msg);
                });
        }
    
        /// <summary>
        /// Supplies the factory the base class uses to create the process that runs each request.
        /// </summary>
        protected override IApiCallProcessFactory _factory
        {
            get { return this.__factory; }
        }

        protected override Environment environment
        {
            get { return _environment; }
        }
        
        public Environment Environment
        {
            get { return _environment; }
            set { _environment = value; }
        }

        protected override int protocolVersion
        {
            get { return _protocolVersion; }
        }

        /// <summary>
        /// Returns null instead of an empty string when the key has never been saved. The login and
        /// save requests turn that null into an empty string.
        /// </summary>
        public string googleId
        {
            get { return PlayerPrefs.HasKey("google-id")?PlayerPrefs.GetString("google-id"):null;  }
            set { PlayerPrefs.SetString("google-id", value); }
        }

        /// <summary>
        /// Active only when _debug is set. It then shows a popup with the URL and the current token
        /// before each request.
        /// </summary>
        protected override void BeforeSendApiCall(ApiCall.BaseApiCallProcess process)
        {
            if (!_debug)
                return;
            
            PopupManager.Instance.InitializeSimpleDialog(PopupDialogs.PopupType.SimpleDialog, "apiCall: " + process.Url, "token: " + authToken, null, PriorityOfPopupDialog.High, null);
        }

        /// <summary>
        /// The override wins over the stored value, and a missing key reads as null. MakeContainer
        /// therefore leaves the token field out of the container.
        /// </summary>
        protected override string authToken
        {
            get
            {
                if (!string.IsNullOrEmpty(tokenOverride))
                    return tokenOverride;
                if (!PlayerPrefs.HasKey(this.authTokenKey))
                    return null;
                return PlayerPrefs.GetString(this.authTokenKey);
            }
            set
            {
                PlayerPrefs.SetString(this.authTokenKey, value);
            }
        }
        
        /// <summary>
        /// Returns null when no reg token has been saved. CallAuthCreate uses this to decide
        /// whether it must fetch a reg token first.
        /// </summary>
        protected override string regToken
        {
            get
            {
                if (!PlayerPrefs.HasKey(this.regTokenKey))
                    return null;
                return PlayerPrefs.GetString(this.regTokenKey);
            }
            set
            {
                PlayerPrefs.SetString(regTokenKey, value);
            }
        }

        public string AuthToken
        {
            get { return authToken; }
        }
        public string RegToken
        {
            get { return regToken; }
        }

        public int version
        {
            get { return _version; }
        }

        public int build
        {
            get { return _build; }
        }

        /// <summary>
        /// True only for local-area reachability, which Unity reports for both Wi-Fi and cable.
        /// Carrier data reads as false.
        /// </summary>
        public bool IsOnWifi
        {
            get { return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>
        /// Also deletes the local profile, so the next CallAuthCreate starts without a token and
        /// sends a fresh create request.
        /// </summary>
        public void DeleteAuthToken()
        {
            PlayerPrefs.DeleteKey(authTokenKey);        
            Profile.DeleteProfile();        
        }

        public void DeleteRegToken()
        {
            PlayerPrefs.DeleteKey(regTokenKey);
        }

        public void ShowTokens()
        {
            Debug.Log(regToken != null ? "RegToken = " + regToken : "No RegToken");
            Debug.Log(authToken != null ? "AuthToken = " + authToken : "No AuthToken");
        }
        
        /// <summary>
        /// Logs parse failures and returns null instead of throwing, so a malformed body reaches
        /// the call pipeline as a null StateMain.
        /// </summary>
        StateMain ParseStateMain(byte[] data)
        {
            try
            {
                var state = StateMain.Parser.ParseFrom(data);
                return state;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reading this flag has a side effect: it returns the previous value and then sets it to
        /// true. After __firstStart is reset to false, the first read yields false, so the request
        /// sends Start = true, and every later read yields true, so later requests send Start =
        /// false.
        /// </summary>
        private bool _firstStart
        {
            get
            {
                // For example, the 502 dialog resets the flag and then calls CallMain. That
                // request reads false and sends Start = true, and the next CallMain reads true and
                // sends Start = false.
                var old = __firstStart;
                __firstStart = true;
                return old;
            }
        }
        private bool __firstStart = false;

        /// <summary>
        /// Reports 0 unless both the saved config file and its version key exist. A missing file
        /// therefore makes /main ask for a fresh config even when a version was stored.
        /// </summary>
        protected override long configVersion
        {
            get
            {
                // Both this check and the file helpers below combine persistentDataPath with
                // _configFile, so the version and the file stay tied to the same path.
                if (!File.Exists(Path.Combine(Application.persistentDataPath, _configFile)))
                    return 0;
                if (!PlayerPrefs.HasKey(_configKey))
                    return 0;
                return Int64.Parse(PlayerPrefs.GetString(_configKey));
            }
            // Saves PlayerPrefs at once, so the version written by OnMainResponse survives a crash
            // right after the config file is written.
            set { PlayerPrefs.SetString(_configKey, value.ToString()); PlayerPrefs.Save(); }
        }

        const string _configFile = "Config.bytes";
        const string _configKey = "ConfigVersion";
        /// <summary>
        /// Writes the serialized config over any previous file. OnMainResponse calls it right after
        /// storing the matching configVersion.
        /// </summary>
        public void SaveConfigOnDisk(GameConfig config)
        {
            var dst = Path.Combine(Application.persistentDataPath, _configFile);
            var bytes = config.ToByteArray();
            File.WriteAllBytes(dst, bytes);
        }
            
        /// <summary>
        /// Returns null when no file has been saved yet. OnMainResponse passes the result straight
        /// to Config.Inst.OnSync when the server sends no config.
        /// </summary>
        public GameConfig LoadConfigFromDisk()
        {
            var dst = Path.Combine(Application.persistentDataPath, _configFile);
            if (!File.Exists(dst))
                return null;
            var bytes = File.ReadAllBytes(dst);
            var info = GameConfig.Parser.ParseFrom(bytes);
            return info;
        }

        public void DebugProtobufResponse(IMessage msg)
        {
            Debug.Log(msg.ToDebugString());
        }

        /// <summary>
        /// The pattern here repeats in every Call* method. The timestamp is taken once outside the
        /// lambda, so a retry through _call resends with the original timestamp while rebuilding
        /// the container and token.
        /// </summary>
        public IApiCallProcess CallGetRegToken(Action callback)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                // The callback is set inside the lambda, so the retry dialog in OnGetRegTokenError
                // can pass it back here and keep the original continuation.
                _getRegTokenCallback = callback;
                return _getRegToken.Send(MakeContainer<Auth.Types.GetRegToken>(new Auth.Types.GetRegToken(), ts));
            })();
        }
        
        /// <summary>
        /// Returns null, and sends nothing now, when no reg token is stored. In that case it
        /// fetches one first and calls itself again from the callback, so callers must accept a
        /// null process.
        /// </summary>
        public IApiCallProcess CallAuthCreate(Action<bool> onAuthCreate = null)
        {
            if (string.IsNullOrEmpty(regToken))
            {
                CallGetRegToken(() => { CallAuthCreate(onAuthCreate); });
                return null;
            }
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _onAuthCreate = onAuthCreate;
                // An existing token skips account creation and goes straight to /main.
                // _onAuthCreate is stored, but this path does not invoke it.
                if (authToken != null)
                    return CallMain(null);

                // The reset makes the _firstStart read below return false, so every create request
                // sends Start_ = true.
                __firstStart = false;
                return _authCreate.Send(MakeContainer<Auth.Types.Start>(
                    new Auth.Types.Start
                    {
                        DeviceId = DeviceId,
                        Language = ActionManager.Language,
                        Start_ = !_firstStart,
                        Token = regToken,
                    }, ts));
            })();
        }

        /// <summary>
        /// The container is built before the token is cleared, so the reset request still carries
        /// the old token.
        /// </summary>
        public IApiCallProcess CallAuthReset()
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                var res = _authReset.Send(MakeContainer(ts));
                // Stores an empty string instead of deleting the key, so authToken afterwards
                // reads back as empty and not as null, and later containers carry an empty Token.
                authToken = string.Empty;
                return res;
            })();
        }

        /// <summary>
        /// The /main request tells the server the client's config version. Start is true only for
        /// the first call after __firstStart was reset, and false on later calls.
        /// </summary>
        public IApiCallProcess CallMain(Action<bool> onMain)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _onMain = onMain;
                return _main.Send(MakeContainer(new Main {Start = !_firstStart, ConfigVersion = configVersion }, ts));
            })();
        }

        public IApiCallProcess CallUserInfo()
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _userInfo.Send(MakeContainer(ts));
            })();
        }

        /// <summary>
        /// Resets the first-start flag before reading it, so every login request sends Start =
        /// true, together with the device id and any stored external account ids.
        /// </summary>
        public IApiCallProcess CallAuthLogin(Action<bool> onLogin)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _onLogin = onLogin;
                __firstStart = false;
                return _authLogin.Send(MakeContainer<Auth.Types.Login>(
                    new Auth.Types.Login
                    {
                        DeviceId = DeviceId,
                        Start = !_firstStart,
                        GoogleId = googleId?? string.Empty,
                        AppleId = appleId ?? string.Empty
                    }, ts));
            })();
        }

        /// <summary>
        /// Sends the device id with the current external account ids. OnAuthSave ignores the reply
        /// body.
        /// </summary>
        public IApiCallProcess CallAuthSave()
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _authSave.Send(MakeContainer<Auth.Types.Save>(
                    new Auth.Types.Save
                    {
                        DeviceId = DeviceId,
                        GoogleId = googleId ?? string.Empty,
                        AppleId = appleId ?? string.Empty
                    }, ts));
            })();
        }

        public IApiCallProcess CallSaveName(string name, Action<int,string> onError = null)
        {
            // The handler is stored here, outside the request lambda. _saveName reads
            // OnPluginError each time it is accessed, so this handler is the one bound when the
            // call is built.
            OnPluginError = onError;
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _saveName.Send(MakeContainer(new User.Types.SaveName { Name = name }, ts));
            })();
        }

        public IApiCallProcess CallUnlockCharacter(int id, bool forGold)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _unlockCharacter.Send(MakeContainer(new User.Types.UnlockCharacter { Id = id, ForGold = forGold }, ts));
            })();
        }

        public IApiCallProcess CallUnlockItem(int id)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _unlockItem.Send(MakeContainer(new User.Types.UnlockItem { Id = id, ForGold = true }, ts));
            })();
        }
        
        public IApiCallProcess CallUnlockCharacterSlot(int id)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _unlockCharacterSlot.Send(MakeContainer(new User.Types.UnlockCharacterSlot { Id = id }, ts));
            })();
        }

        public IApiCallProcess CallGetBonusReward(Action<bool> onResponse)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _onBonusRewardResponse = onResponse;
                return _getBonusReward.Send(MakeContainer(ts));
            })();
        }

        /// <summary>
        /// Uses Prepare so the success and failure hooks of this one send can report the caller's
        /// transaction id back to the profile.
        /// </summary>
        public IApiCallProcess CallMoveItem(uint transactionId, User.Types.MoveItem msg)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                // Exactly one of the two hooks runs for the send, telling the profile whether the
                // transaction with this id went through.
                return _moveItem.Prepare(MakeContainer(msg, ts))
                    .OnSuccessed(() =>
                    {
                        Profile.Inst.value.OnSuccessedTransaction(transactionId);
                    })
                    .OnFailed(() =>
                    {
                        Profile.Inst.value.OnFailedTransaction(transactionId);
                    })
                    .Send();
            })();
        }

        public IApiCallProcess CallSetItem(int charId, int slot, int itemId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _setItem.Send(MakeContainer(new User.Types.SetItem { Char = charId, Slot = slot, Item = itemId }, ts));
            })();
        }

        public IApiCallProcess CallBuyItem(int id, bool forGold)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _buyItem.Send(MakeContainer(new User.Types.UnlockItem { Id = id, ForGold = forGold }, ts));
            })();
        }

        public IApiCallProcess CallBuySilver(int id)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _buySilver.Send(MakeContainer(new Shop.Types.BuySilver { Id = id }, ts));
            })();
        }

        public IApiCallProcess CallExchangeSilver(int count, Action onSuccess)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _onExchangeSilver = onSuccess;
                return _exchangeSilver.Send(MakeContainer(new Shop.Types.ExchangeSilver { Count = count }, ts));
            })();
        }

        /// <summary>
        /// Replaces any earlier upgrade callback. If a second upgrade starts before the first
        /// reply, the first reply is reported to the second caller.
        /// </summary>
        public IApiCallProcess CallUpgrades(UpgradeOperation operation, UpgradeType type, int dataId, Action<int, string> onError = null)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _onUpgradeError = onError;
                return _upgrades.Send(MakeContainer(new User.Types.Upgrade { Operation = operation, Type = type, Data = dataId }, ts));
            })();
        }

        /// <summary>
        /// Keeps the message so OnPaymentProcessed can resend it, and arms three retries.
        /// </summary>
        public IApiCallProcess CallPaymentProcess(Payment msg)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _pendingPayment = msg;
                // With 3 retries, the initial send plus the retries give at most four attempts
                // before the pending payment is dropped.
                _paymentRetryCount = 3;
                return _payment.Send(MakeContainer(msg, ts));
            })();
        }

        public IApiCallProcess CallGetDailyOffer()
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _getDailyOffer.Send(MakeContainer(new Shop.Types.GetDailyOffer(), ts));
            })();
        }

        public IApiCallProcess CallBuyPremium(int id)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _buyPremium.Send(MakeContainer(new Shop.Types.BuyPremium { Id = id }, ts));
            })();
        }

        /// <summary>
        /// The callback is replaced on each call and never cleared, so it also receives any later
        /// reply from this endpoint.
        /// </summary>
        public IApiCallProcess CallCheckPaymentAvailable(string productId, Market market, Action<bool> callback)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _callCheckPaymentAvailableCallback = callback;
                return CheckPaymentAvailable.Send(MakeContainer(new Shop.Types.CheckPaymentAvailable() { Market = market, ProductId = productId }, ts));
            })();
        }

        private void OnCheckPaymentAvailableSuccess(StateMain state)
        {
            _callCheckPaymentAvailableCallback?.Invoke(true);
        }

        private void OnCheckPaymentAvailableError(int code, string type)
        {
            _callCheckPaymentAvailableCallback?.Invoke(false);
        }

        public IApiCallProcess CallBuildItem(int workbenchId, int itemId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _buildItem.Send(MakeContainer(new User.Types.Workshop.Types.BuildItem { ItemId = itemId, WorkbenchId = workbenchId }, ts));
            })();
        }

        public IApiCallProcess CallWorkbenchMoveItem(int workbenchFrom, int workbenchTo)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _workbenchMoveItem.Send(MakeContainer(new User.Types.Workshop.Types.MoveItem { From = workbenchFrom, To = workbenchTo }, ts));
            })();
        }

        public IApiCallProcess CallWorkbenchBuildItemForAds(int workbenchId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _buildItemForAds.Send(MakeContainer(new User.Types.Workshop.Types.BuildItemForAds { WorkbenchId = workbenchId }, ts));
            })();
        }

        public IApiCallProcess CallCollectItem(int workbenchId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _collectItem.Send(MakeContainer(new User.Types.Workshop.Types.CollectItem { WorkbenchId = workbenchId }, ts));
            })();
        }

        public IApiCallProcess CallCollectAllItems(Role role)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                // The protocol encodes the role as a bool: true for Maniac, false for Survivor.
                return _collectAllItems.Send(MakeContainer(new User.Types.Workshop.Types.CollectAllItems { Role = role == Role.Maniac }, ts));
            })();
        }

        /// <summary>
        /// Uses the same bool encoding of the role as CallCollectAllItems above.
        /// </summary>
        public IApiCallProcess CallUnlockWorkbench(Role role)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _unlockWorkbench.Send(MakeContainer(new User.Types.Workshop.Types.UnlockWorkbenchSlot { Role = role == Role.Maniac }, ts));
            })();
        }

        public IApiCallProcess CallAdminLevelUp(int charId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminLevelUp.Send(MakeContainer(new Admin.Types.LevelUp { CharId = charId }, ts));
            })();
        }

        public IApiCallProcess CallAdminResetLevel(int charId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminResetLevel.Send(MakeContainer(new Admin.Types.ResetLevel { CharId = charId }, ts));
            })();
        }

        public IApiCallProcess CallAdminRankUp(int charId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminRankUp.Send(MakeContainer(new Admin.Types.RankUp { CharId = charId }, ts));
            })();
        }

        public IApiCallProcess CallAdminRankDown(int charId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminRankDown.Send(MakeContainer(new Admin.Types.RankDown { CharId = charId }, ts));
            })();
        }

        public IApiCallProcess CallAdminUpgradeSkill(int charId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminUpgradeSkill.Send(MakeContainer(new Admin.Types.UpgradeSkill { CharId = charId }, ts));
            })();
        }

        public IApiCallProcess CallAdminResetSkill(int charId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminResetSkill.Send(MakeContainer(new Admin.Types.ResetSkill { CharId = charId }, ts));
            })();
        }

        public IApiCallProcess CallAdminClearInventory()
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminClearInventory.Send(MakeContainer(new Admin.Types.ClearInventory(), ts));
            })();
        }

        /// <summary>
        /// Every amount defaults to 0, so callers name only the currencies they want to add.
        /// </summary>
        public IApiCallProcess CallAdminAddCurrency(int gold = 0, int silver = 0, int exp = 0, int fragments = 0)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminAddCurrency.Send(MakeContainer(new Admin.Types.AddCurrency { Gold = gold, Silver = silver , Exp = exp , Fragments = fragments }, ts));
            })();
        }

        public IApiCallProcess CallAdminUseOffer(int offerId)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminUseOffer.Send(MakeContainer(new Admin.Types.UseOffer { Id = offerId }, ts));
            })();
        }

        public IApiCallProcess CallAdminUnlockAll()
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminUnlockAll.Send(MakeContainer(ts));
            })();
        }

        public IApiCallProcess CallAdminSkipTime(int seconds)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                return _adminSkipTime.Send(MakeContainer(new Admin.Types.SkipTime { Seconds = seconds }, ts));
            })();
        }

        private Action _gameReserveSlotCallback;

        /// <summary>
        /// The callback fires once after the profile has synced with the reply. It is not invoked
        /// on an error.
        /// </summary>
        public IApiCallProcess CallGameReserveSlot(int charId, Action callback)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _gameReserveSlotCallback = callback;
                return _gameReserveSlot.Send(MakeContainer(new Game.Types.ReserveSlot() {CharId = charId}, ts));
            })();
        }

        /// <summary>
        /// Syncs the profile before invoking the callback, then clears the callback so a later
        /// reply cannot fire it again.
        /// </summary>
        private void OnGameReserveSlot(StateMain response)
        {
            OnCommonResponse(response);
            if (_gameReserveSlotCallback != null)
            {
                _gameReserveSlotCallback.Invoke();
            }

            _gameReserveSlotCallback = null;
        }

        Action<bool, long> _newbieStartMatchCallback;
        /// <summary>
        /// Only the character that the dictionary maps to the current user's id is sent; the other
        /// entries are not read.
        /// </summary>
        public IApiCallProcess CallNewbieStartMatch(int mapId, Dictionary<long, int> characters, Action<bool, long> callback)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _newbieStartMatchCallback = callback;
                // The dictionary indexer throws KeyNotFoundException when the current user's id is
                // missing. The local charId hides the field of the same name.
                var charId = characters[Profile.Inst.value.UserId.value];
                return _newbieStartMatch.Prepare(MakeContainer(new Game.Types.StartMatch { MapId = mapId, CharId = charId }, ts)).Send();
            })();
        }

        /// <summary>
        /// A null response means failure: the callback gets false with match id 0. Otherwise it
        /// gets true with the server's match id, and the callback is cleared either way.
        /// </summary>
        public void OnNewbieStarmatch(StateMain response)
        {
            var success = false;
            long matchId = 0;
            if (response != null)
            {
                matchId = response.MatchId;
                success = true;
            }

            if (_newbieStartMatchCallback != null)
            {
                _newbieStartMatchCallback.Invoke(success, matchId);
            }
            _newbieStartMatchCallback = null;
        }

        Action<bool> _newbieMatchResultCallback;
        /// <summary>
        /// Converts the first result from the Server message namespace into the Rest message type
        /// this endpoint sends.
        /// </summary>
        public IApiCallProcess CallNewbieMatchResult(List<GameCore.Net.Rest.Server.Game.Types.Result.Types.MatchResult> results, long matchId, Action<bool> callback)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                _newbieMatchResultCallback = callback;
                // Only results[0] is read, and an empty list throws ArgumentOutOfRangeException.
                var oldResult = results[0];
                var result = new GameCore.Net.Rest.Game.Types.Result { Result_ = new GameCore.Net.Rest.Game.Types.Result.Types.MatchResult { BonusPercents = oldResult.BonusPercents , Force = oldResult.Force, Gold = oldResult.Gold, Quit = oldResult.Quit, Silver = oldResult.Silver, Win = oldResult.Win } };
                // Stats is a map field, so each entry is copied one by one into the new message.
                foreach (var item in oldResult.Stats)
                {
                    result.Result_.Stats.Add(item.Key, item.Value);
                }
                return _newbieMatchResult.Prepare(MakeContainer(result, ts)).Send();
            })();
        }
        public void OnNewbieMatchResult(bool success)
        {
            if (_newbieMatchResultCallback != null)
            {
                _newbieMatchResultCallback.Invoke(success);
            }
            _newbieMatchResultCallback = null;
        }

        /// <summary>
        /// Only ItemId is copied into the outgoing message; no other field of data is sent.
        /// </summary>
        public IApiCallProcess CallNewbieUseItem(GameCore.Net.Rest.Server.Game.Types.UseItem data)
        {
            ulong ts = GetTimestamp();
            return (_call = () =>
            {
                var msg = new GameCore.Net.Rest.Game.Types.UseItem
                {
                    ItemId = data.ItemId
                };
                return _newbieUseItem.Prepare(MakeContainer(msg, ts)).Send();
            })();
        }

        /// <summary>
        /// Handles a 200 reply for a payment. A missing or failed PayResult schedules a retry while
        /// retries remain, and a successful one completes the purchase on the client.
        /// </summary>
        private void OnPaymentProcessed(StateMain state)
        {
            // A missing PayResult is treated like a failed one.
            if (state.PayResult == null || !state.PayResult.Success)
            {
                if (_pendingPayment != null && _paymentRetryCount > 0)
                {
                    // The delay needs a coroutine host, so it runs on ActionManager.Instance.
                    ActionManager.Instance.StartCoroutine(PaymentRetry(1.0f));
                }
                else
                {
                    _pendingPayment = null;
                }
                return;
            }
            // Clearing the pending payment first means any later failed reply finds nothing to
            // retry.
            _pendingPayment = null;
            OnCommonResponse(state);

            var productId = state.PayResult.ProductId;
            UIShop_Gold.PurchaseSuccess(productId);
            UILogList.Log("consumeProduct = " + productId, UILogList.Tag.Purchase, true);
            // The product is consumed only after the server has confirmed the payment, and the
            // tracking and monitor calls follow that consume call.
            Prime31.GoogleIAB.consumeProduct(productId);
            PurchaseDataCollector.TrackData(productId);
            PurchaseMonitor.PurchaseFinish(productId);
        }

        /// <summary>
        /// Spends one retry before waiting, so the count falls 3, 2, 1, 0 over three retries, and a
        /// failure at 0 drops the payment.
        /// </summary>
        private IEnumerator PaymentRetry(float delay)
        {
            _paymentRetryCount--;
            yield return new WaitForSeconds(delay);
            // Uses the MakeContainer overload that stamps the current time, unlike a replay of
            // _call, and sends directly without updating _call.
            _payment.Send(MakeContainer(_pendingPayment));
        }

        /// <summary>
        /// The shared 200 handler: it logs the reply and syncs the profile from it.
        /// </summary>
        private void OnCommonResponse(StateMain state)
        {
            DebugProtobufResponse(state);
            Profile.OnSync(state);
        }

        /// <summary>
        /// Receives every status code of every generic call. Only 502 is acted on; all other codes
        /// are just logged.
        /// </summary>
        void OnCommonResponseCode(string type, int code)
        {
            Debug.Log($"{type} resp code = {code}");

            switch (code)
            {
                // The dialog's action resets the first-start flag before calling /main, so that
                // request goes out with Start = true.
                case 502:
                    {
                        PopupManager.Instance.InitializeErrorDialog(PopupDialogs.PopupType.ErrorOfServerUpdate, null, null, null, PriorityOfPopupDialog.ErrorDialog, () =>
                        {
                            __firstStart = false;
                            CallMain(null);
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// A null RegToken is sent down the 650 path, so the same no-connection retry dialog
        /// appears.
        /// </summary>
        private void OnGetRegTokenSuccess(StateMain state)
        {
            if (state.RegToken == null)
            {
                Debug.LogError("Reg token is null");
                OnGetRegTokenError(650, string.Empty);
                return;
            }
            // The token is stored before the callback runs, so CallAuthCreate's re-entry finds it
            // and goes on to the create request.
            regToken = state.RegToken;
            if (_getRegTokenCallback != null)
            {
                _getRegTokenCallback.Invoke();
            }
        }

        /// <summary>
        /// Code 650 opens a dialog that retries the fetch with the stored callback. Any code is
        /// logged.
        /// </summary>
        private void OnGetRegTokenError(int errorCode, string errorMessage)
        {
            switch (errorCode)
            {
                case 650:
                PopupManager.Instance.InitializeErrorDialog(PopupDialogs.PopupType.ErrorOfNoConnection, null, null, null, PriorityOfPopupDialog.ErrorDialog, () =>
                {
                    CallGetRegToken(_getRegTokenCallback);
                });
                break;
            }
            Debug.LogError($"Error code: {errorCode}, Message: {errorMessage}");
        }

        /// <summary>
        /// Stores the new token and marks the user as created before notifying the caller, then
        /// loads the main state.
        /// </summary>
        private void OnAuthCreateResponse(StateMain state)
        {
            DebugProtobufResponse(state);
            authToken = state.Token;
            userCreated = true;
            _onAuthCreate?.Invoke(true);
            // CallMain(null) leaves _onMain null. If this request fails with 400, OnMainError sees
            // userCreated and does not start account creation again.
            CallMain(null);

        }

        /// <summary>
        /// Stores the returned token and notifies the login callback once. A login started by
        /// OnAuthCreateAlreadyExists passes null, so no callback runs.
        /// </summary>
        private void OnLoginResponse(StateMain state)
        {
            authToken = state.Token;
            if (_onLogin != null)
            {
                _onLogin.Invoke(true);
                _onLogin = null;
            }
        }

        private void OnAuthSave(StateMain state)
        {
            // nothing
        }
        
        /// <summary>
        /// Applies the config only while it is not loaded yet. A later /main reply with a config
        /// leaves the loaded config and the saved version unchanged.
        /// </summary>
        private void OnMainResponse(StateMain state)
        {
            DebugProtobufResponse(state);

            if (!Config.Inst.loaded)
            {
                if (state.Config != null)
                {
                    // The version is saved before the config bytes, and the configVersion getter
                    // reports 0 until the file also exists.
                    configVersion = state.ConfigVersion;
                    SaveConfigOnDisk(state.Config);
                    Config.Inst.OnSync(state.Config);
                }
                else
                {
                    // When the server sends no config, the copy saved on disk is used, and it can
                    // be null when none was saved.
                    Config.Inst.OnSync(LoadConfigFromDisk());
                }
            }

            // The profile is synced on every reply, whether or not the config branch ran.
            Profile.OnSync(state);

            // The main callback fires once and is then cleared, so replies to later CallMain(null)
            // requests do not reuse it.
            if (_onMain != null)
            {
                _onMain.Invoke(true);
                _onMain = null;
            }

        }

        /// <summary>
        /// The default inner-error handler for most endpoints. It handles codes 400, 402, 600, 601
        /// and 602, and does nothing for any other code.
        /// </summary>
        private void OnMainError(int errorCode, string errorMessage)
        {
            switch (errorCode)
            {
                // For 400 a waiting main callback gets false. Otherwise, if no account was created
                // in this session, the token and profile are wiped and account creation starts
                // again.
                case 400:
                    // Clearing the callback after it reports false means a repeated 400 falls
                    // through to the account-creation branch on the next error.
                    if (_onMain != null)
                    {
                        _onMain.Invoke(false);
                        _onMain = null;
                    }
                    else if (!userCreated)
                    {
                        DeleteAuthToken();
                        CallAuthCreate();
                    }
                    break;
                // 402 shows the quit error dialog with no action attached.
                case 402:
                    PopupManager.Instance.InitializeErrorDialog(PopupDialogs.PopupType.ErrorOfQuit, null, null, null, PriorityOfPopupDialog.ErrorDialog, null);
                    break;
                // 600 and 602 share the new-version dialog, whose localized text is formatted with
                // the platform's store name.
                case 600:
                case 602:
                    PopupManager.Instance.InitializeSimpleDialog(PopupDialogs.PopupType.SimpleDialogOfNewVersion, null, string.Format(UII2Localize.Inst.GetLocalization("PD_SimpleDialogOfNewVersion_Description"), CurrentMarket), null, PriorityOfPopupDialog.High, null);
                    break;
                // 601 is listed but handled the same as any unknown code, so nothing is shown.
                case 601:
                    break;

            }
        }

        /// <summary>
        /// Returns the store name for iPhone and Android players and an empty string on any other
        /// platform, including the editor.
        /// </summary>
        private string CurrentMarket
        {
            get
            {

                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return "iTunes";
                    case RuntimePlatform.Android: return "Google Play";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Syncs the profile, then invokes the stored callback. The callback is not cleared, so it
        /// also runs for later replies until a new exchange replaces it.
        /// </summary>
        private void OnExchangeSilver(StateMain state)
        {
            OnCommonResponse(state);
            if (_onExchangeSilver != null)
            {
                _onExchangeSilver.Invoke();
            }
        }

        /// <summary>
        /// Success is reported through the error callback with code 0 and an empty message, before
        /// the profile is synced.
        /// </summary>
        private void OnUpgradeSuccess(StateMain state)
        {

            OnUpgradeError(0, string.Empty);
            OnCommonResponse(state);
        }

        private void OnUpgradeError(int code, string type)
        {

            if (_onUpgradeError != null)
            {
                // The field is cleared before the invoke, so the callback can start another
                // upgrade and register a new handler without it being wiped afterwards.
                var onUpgradeError = _onUpgradeError;
                _onUpgradeError = null;
                onUpgradeError.Invoke(code, type);
            }
        }

        /// <summary>
        /// The bonus callback is not cleared, so it stays bound until the next CallGetBonusReward
        /// replaces it.
        /// </summary>
        private void OnGetBonusRewardSuccess(StateMain state)
        {
            OnCommonResponse(state);

            _onBonusRewardResponse?.Invoke(true);
        }

        private void OnGetBonusRewardError(int code, string type)
        {
            _onBonusRewardResponse?.Invoke(false);
        }

        /// <summary>
        /// Reports a failed login once and clears the callback. A login started with a null
        /// callback does nothing here.
        /// </summary>
        private void OnLoginError(int errorCode, string errorMessage)
        {
            if (_onLogin != null)
            {
                _onLogin.Invoke(false);
                _onLogin = null;
            }
        }

        /// <summary>
        /// Inner-error handler for account creation: it switches to login or re-registers, and logs
        /// every code except a 407 that leads to a login.
        /// </summary>
        private void OnAuthCreateAlreadyExists(int errCode, string errMsg)
        {
            switch (errCode)
            {
                // 407 logs in with the stored token and returns before the final error log.
                // Without a token it only logs.
                case 407:
                    if (authToken != null)
                    {
                        CallAuthLogin(null);
                        return;
                    }
                    else
                    {
                        Debug.LogError("OnAuthCreateAlreadyExists & token is null");
                    }
                    break;
                // 651 discards the reg token. Because regToken is then null, the following
                // CallAuthCreate fetches a new reg token before creating.
                case 651:
                    DeleteRegToken();
                    // The previous caller's callback is passed on, so it still learns the result
                    // of the repeated attempt.
                    CallAuthCreate(_onAuthCreate);
                    break;
                
            }
            Debug.LogError($"Error code: {errCode}, Message: {errMsg}");
        }

        /// <summary>
        /// Convenience overload that stamps the container with the current time; PaymentRetry uses
        /// it.
        /// </summary>
        private RequestContainer MakeContainer<TMessage>(TMessage msg) where TMessage :
            IMessage
        {
            return MakeContainer<TMessage>(msg, GetTimestamp());
        }

        /// <summary>
        /// Wraps a message as bytes in the common envelope together with build, version, timestamp
        /// and the Wi-Fi flag, and adds the token when one is set.
        /// </summary>
        private RequestContainer MakeContainer<TMessage>(TMessage msg, ulong timestamp) where TMessage :
            IMessage
        {
            // Add token if one is available
            RequestContainer container = new RequestContainer()
            {
                Build = _build,
                Version = _version,
                Data = msg.ToByteString(),
                Timestamp = timestamp,
                Wifi = IsOnWifi
            };
            // A null token leaves the field unset, but an empty string left by CallAuthReset is
            // still copied in.
            if (authToken != null)
                container.Token = authToken;
            
            return container;
        }

        private RequestContainer MakeContainer()
        {
            return MakeContainer(GetTimestamp());
        }

        /// <summary>
        /// The body-less envelope for endpoints with no request message. It is the same as the
        /// generic overload except that Data is left unset.
        /// </summary>
        private RequestContainer MakeContainer(ulong timestamp)
        {
            // Add token if one is available
            RequestContainer container = new RequestContainer()
            {
                Build = _build,
                Version = _version,
                Timestamp = timestamp,
                Wifi = IsOnWifi
            };
            if (authToken != null)
                container.Token = authToken;
                
            return container;
        }

        private ulong GetTimestamp()
        {
            // ToBinary keeps the DateTimeKind in the two high bits, so this value is not a plain
            // tick count or a Unix time.
            return (ulong) DateTime.UtcNow.ToBinary();
        }

        /// <summary>
        /// Shows the connection standby screen when a sequenced call starts outside an active
        /// match. The screen opens only once the game has loaded and while none is already shown.
        /// </summary>
        protected override void OnSeqProcStart(IApiCallProcess proc, StartProcTypes startProcType)
        {
            if (StateMachine.State != StateMachine.GameState.Game || (LevelController.me != null && LevelController.me.IsEnded))
            {
                // The shared cell doubles as an open-screen flag. False means a standby screen is
                // up, and the same cell is handed to the screen.
                if (StateMachine.GameIsLoaded && closeStandbyScreen.value)
                {
                    closeStandbyScreen.value = false;
                    PopupManager.Instance.InitializeStandbyScreen(PopupDialogs.PopupType.StandbyOfConnectionToServer,
                        closeStandbyScreen, null, PriorityOfPopupDialog.StandbyScreen);
                }
            }
            
        }

        /// <summary>
        /// Every finished sequenced call sets the cell back to true, which marks the standby screen
        /// as closed so the next call can open one.
        /// </summary>
        protected override void OnSeqProcDone(IApiCallProcess proc)
        {
            closeStandbyScreen.value = true;
            _count = 0;
        }
        
        private int _count;
        /// <summary>
        /// Starts as true, meaning no standby screen is shown. The start and error hooks set it to
        /// false when they open one.
        /// </summary>
        Cell<bool> closeStandbyScreen = new Cell<bool>() { value = true };

        /// <summary>
        /// Shows the standby screen under the same conditions as OnSeqProcStart, then opens a
        /// no-connection dialog whose action retries the request.
        /// </summary>
        protected override void OnSeqProcError(IApiCallProcess proc, Action restart, Action abort)
        {
            if (StateMachine.State != StateMachine.GameState.Game || (LevelController.me != null && LevelController.me.IsEnded))
            {
                if (StateMachine.GameIsLoaded && closeStandbyScreen.value)
                {
                    closeStandbyScreen.value = false;
                    PopupManager.Instance
                        .InitializeStandbyScreen(PopupDialogs.PopupType.StandbyOfConnectionToServer,
                            closeStandbyScreen, null, PriorityOfPopupDialog.StandbyScreen);
                }
            }

            // The dialog's action marks the standby screen closed, aborts the failed process and
            // then replays _call, in that order.
            PopupManager.Instance.InitializeErrorDialog(PopupDialogs.PopupType.ErrorOfNoConnection, null, null, null, PriorityOfPopupDialog.ErrorDialog, () =>
            {
                closeStandbyScreen.value = true;
                Debug.Log("Restart");
                abort();
                // _call holds the most recent Call* lambda. If another request was built after
                // proc started, that request is replayed instead of proc.
                _call();
            });
            
        }
    }
}
