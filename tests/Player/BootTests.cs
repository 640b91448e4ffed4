/*
 * Registers, logs in and loads the main state through a player session, then checks that the
 * client's profile holds the name, level, gold and silver of the user in the backend's default
 * data file.
 */
using System.IO;
using System.Linq;
using Backend;
using GameCore.Data;
using GameCore.Net.Rest;
using Google.Protobuf;
using Xunit;

namespace Game.Tests.Player
{
    /// <summary>
    /// The client's start, as the player runs it.
    /// </summary>
    public class BootTests
    {
        [Fact]
        public void BootRegistersLogsInAndSyncsTheBackendsUser()
        {
            using (var player = new PlayerSession())
            {
                player.Request("/auth/getRegToken");
                player.Request("/auth/create");
                player.Request("/main");
                // Leading lines that start with // are skipped so that only the JSON body reaches
                // the protobuf parser.
                var json = string.Join("\n", File.ReadAllLines(GameBackend.DefaultDataFile).SkipWhile(line => line.StartsWith("//")));
                var user = JsonParser.Default.Parse<StateMain>(json).User;
                var profile = Profile.Inst.value;
                Assert.Equal(user.Name, profile.UserName.value);
                Assert.Equal(user.Level, profile.Level.value);
                Assert.Equal(user.Balance.Gold, profile.Gold.value);
                Assert.Equal(user.Balance.Silver, profile.Silver.value);
            }
        }
    }
}
