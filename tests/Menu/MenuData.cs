using System;
using System.IO;
using System.Linq;
using System.Threading;
using Game.Tests.Player;
using Backend;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Shop;
using Google.Protobuf;

namespace Game.Tests.Menu
{
    /// <summary>
    /// The backend stand-in's starting state, and answers that a server applying the game's rules would give
    /// (the stand-in answers the user unchanged), synced into the client as RestClient syncs an answer.
    /// </summary>
    static class MenuData
    {
        /// <summary>
        /// The client as the player starts it, with the statics of the upgrades controller and the character
        /// screen as a fresh start of the app has them.
        /// </summary>
        public static PlayerSession Start()
        {
            return new PlayerSession(typeof(UpgradesController), typeof(UICharacterSelection), typeof(UICharacterSelection_InventoryElement),
                typeof(UICharacterSelection_ItemAnchor), typeof(UIWorkShop_Machine), typeof(UIWorkShop_Item));
        }

        public static StateMain Starting()
        {
            var json = string.Join("\n", File.ReadAllLines(GameBackend.DefaultDataFile).SkipWhile(line => line.StartsWith("//")));
            return JsonParser.Default.Parse<StateMain>(json);
        }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Lets the answers of the calls sent so far come (real HTTP) and be handled.
        /// </summary>
        public static void Settle(PlayerSession player)
        {
            Thread.Sleep(300);
            player.Tick(0.1f);
        }

        /// <summary>
        /// Syncs the starting user, changed by the action, as the answer of a call made now.
        /// </summary>
        public static void Answer(Action<StateUser> change)
        {
            var user = Starting().User;
            change(user);
            Profile.OnSync(new StateMain { User = user, Time = Now() });
        }
    }
}
