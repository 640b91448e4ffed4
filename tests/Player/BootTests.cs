using System;
using System.IO;
using System.Linq;
using System.Threading;
using Backend;
using GameCore.Data;
using GameCore.Net.Rest;
using Google.Protobuf;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Player
{
    /// <summary>
    /// The client's start, as the player runs it: the scenes of player/, the backend stand-in in this process.
    /// </summary>
    public class BootTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));
        readonly GameBackend _backend = GameBackend.Start();

        public BootTests()
        {
            PlayerLoop.Reset();
            // A profile that an earlier test synced in this process ends, as the app's quit ends it.
            (Profile.Inst.value as Profile)?.Dispose();
            Application.SetPersistentDataPath(_dir);
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            _backend.Stop();
            Application.SetPersistentDataPath(null);
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void BootRegistersLogsInAndSyncsTheBackendsUser()
        {
            Scenes.Register(_backend.Url);
            SceneManager.LoadScene(Scenes.First);

            // The calls are real HTTP: each frame waits a little, so they answer within the frames.
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                if (Scenes.LoaderDone())
                    return true;
                Thread.Sleep(2);
                return false;
            }, 120f, 0.05f));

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
