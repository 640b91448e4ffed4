// Stand-in for the game backend (the REST server that RestClient calls): the paths of RestClient's calls and of
// the match server's (PluginGameHost's), and the message each one carries in its RequestContainer's data, so the
// stand-in can print what the client or the server sent.
using System.Collections.Generic;
using Google.Protobuf;
using GameCore.Net.Rest;
using Server = GameCore.Net.Rest.Server;

namespace Backend
{
    /// <summary>
    /// The request message of each path (null: the container carries no message).
    /// </summary>
    public static class BackendCalls
    {
        public static readonly Dictionary<string, MessageParser> Messages = new Dictionary<string, MessageParser>
        {
            { "/auth/getRegToken", Auth.Types.GetRegToken.Parser },
            { "/auth/create", Auth.Types.Start.Parser },
            { "/auth/login", Auth.Types.Login.Parser },
            { "/auth/save", Auth.Types.Save.Parser },
            { "/auth/reset", null },
            { "/main", Main.Parser },
            { "/user/info", null },
            { "/user/saveName", User.Types.SaveName.Parser },
            { "/user/unlockCharacter", User.Types.UnlockCharacter.Parser },
            { "/user/unlockItem", User.Types.UnlockItem.Parser },
            { "/user/unlockCharacterSlot", User.Types.UnlockCharacterSlot.Parser },
            { "/user/getBonusReward", null },
            { "/user/moveItem", User.Types.MoveItem.Parser },
            { "/user/setItem", User.Types.SetItem.Parser },
            { "/user/upgrade", User.Types.Upgrade.Parser },
            { "/user/workbench/buildItem", User.Types.Workshop.Types.BuildItem.Parser },
            { "/user/workbench/buildItemForAds", User.Types.Workshop.Types.BuildItemForAds.Parser },
            { "/user/workbench/moveItem", User.Types.Workshop.Types.MoveItem.Parser },
            { "/user/workbench/collectItem", User.Types.Workshop.Types.CollectItem.Parser },
            { "/user/workbench/collectAllItem", User.Types.Workshop.Types.CollectAllItems.Parser },
            { "/user/workbench/unlockWorkbench", User.Types.Workshop.Types.UnlockWorkbenchSlot.Parser },
            { "/shop/buyItem", User.Types.UnlockItem.Parser },
            { "/shop/buySilver", Shop.Types.BuySilver.Parser },
            { "/shop/exchangeSilver", Shop.Types.ExchangeSilver.Parser },
            { "/shop/getDailyOffer", Shop.Types.GetDailyOffer.Parser },
            { "/shop/buyPremium", Shop.Types.BuyPremium.Parser },
            { "/shop/checkPayment", Shop.Types.CheckPaymentAvailable.Parser },
            { "/payment", Payment.Parser },
            { "/admin/levelUp", Admin.Types.LevelUp.Parser },
            { "/admin/resetLevel", Admin.Types.ResetLevel.Parser },
            { "/admin/rankUp", Admin.Types.RankUp.Parser },
            { "/admin/rankDown", Admin.Types.RankDown.Parser },
            { "/admin/clearInventory", Admin.Types.ClearInventory.Parser },
            { "/admin/upgradeSkill", Admin.Types.UpgradeSkill.Parser },
            { "/admin/resetSkill", Admin.Types.ResetSkill.Parser },
            { "/admin/addCurrency", Admin.Types.AddCurrency.Parser },
            { "/admin/useOffer", Admin.Types.UseOffer.Parser },
            { "/admin/unlockAll", null },
            { "/admin/skipTime", Admin.Types.SkipTime.Parser },
            { "/game/reserveSlot", Game.Types.ReserveSlot.Parser },
            { "/newbie/startMatch", Game.Types.StartMatch.Parser },
            { "/newbie/result", Game.Types.Result.Parser },
            { "/newbie/useItem", Game.Types.UseItem.Parser },
        };

        /// <summary>
        /// The request message of each path of the match server's calls, in the server protocol.
        /// </summary>
        public static readonly Dictionary<string, MessageParser> ServerMessages = new Dictionary<string, MessageParser>
        {
            { "/server/getUserInfo", Server.Game.Types.GetUserInfo.Parser },
            { "/server/startMatch", Server.Game.Types.StartMatch.Parser },
            { "/server/useItem", Server.Game.Types.UseItem.Parser },
            { "/server/result", Server.Game.Types.Result.Parser },
            { "/server/matchStats", Server.Game.Types.MatchStats.Parser },
        };
    }
}
