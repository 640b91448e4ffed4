// Stand-in for the game backend (the REST server that RestClient calls): the users it keeps in memory, one
// per device, the StateMain it answers to each call of the client and the ResponseContainer to each call of the
// match server. It applies no game rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.Protobuf;
using GameCore.Net.Rest;
using Server = GameCore.Net.Rest.Server;

namespace Backend
{
    public class BackendState
    {
        /// <summary>
        /// The inner error that makes RestClient drop its auth token and sign in again.
        /// </summary>
        public const int ErrorUnknownToken = 400;

        /// <summary>
        /// The inner error that makes RestClient drop its reg token and fetch a new one.
        /// </summary>
        public const int ErrorUnknownRegToken = 651;

        readonly StateMain _data;
        readonly HashSet<string> _regTokens = new HashSet<string>();
        readonly Dictionary<string, StateUser> _usersByDevice = new Dictionary<string, StateUser>();
        readonly Dictionary<string, StateUser> _usersByToken = new Dictionary<string, StateUser>();
        readonly Dictionary<long, string> _tokensByUser = new Dictionary<long, string>();
        long _lastUserId;
        long _lastMatchId;

        /// <summary>
        /// The data file is a StateMain in protobuf JSON (the starting user, the GameConfig and its
        /// configVersion, the shop's price lists) after leading // comment lines.
        /// </summary>
        public BackendState(string dataFile)
        {
            var json = string.Join("\n", File.ReadAllLines(dataFile).SkipWhile(line => line.StartsWith("//")));
            _data = JsonParser.Default.Parse<StateMain>(json);
        }

        /// <summary>
        /// The user that the container's token names, or null.
        /// </summary>
        public StateUser UserOf(RequestContainer container)
        {
            StateUser user;
            return _usersByToken.TryGetValue(container.Token, out user) ? user : null;
        }

        public StateMain Answer(string path, RequestContainer container, IMessage request)
        {
            switch (path)
            {
                case "/auth/getRegToken":
                    var regToken = NewToken();
                    _regTokens.Add(regToken);
                    return new StateMain { RegToken = regToken, Time = Now() };
                case "/auth/create":
                    var start = (Auth.Types.Start) request;
                    if (!_regTokens.Contains(start.Token))
                        return Error(ErrorUnknownRegToken, "unknown reg token");
                    return SignIn(start.DeviceId);
                case "/auth/login":
                    return SignIn(((Auth.Types.Login) request).DeviceId);
            }

            var user = UserOf(container);
            if (user == null)
                return Error(ErrorUnknownToken, "unknown token");

            switch (path)
            {
                case "/main":
                    var main = _data.Clone();
                    main.User = user;
                    main.Time = Now();
                    if (((Main) request).ConfigVersion == _data.ConfigVersion)
                        main.Config = null;
                    return main;
                case "/newbie/startMatch":
                    return new StateMain { MatchId = ++_lastMatchId, Time = Now() };
                default:
                    return new StateMain { User = user, Time = Now() };
            }
        }

        /// <summary>
        /// The match server's call: the user of a client's token, a new match id for a match's start; the rest
        /// is taken as it is.
        /// </summary>
        public Server.ResponseContainer AnswerServer(string path, IMessage request)
        {
            switch (path)
            {
                case "/server/getUserInfo":
                    StateUser user;
                    if (!_usersByToken.TryGetValue(((Server.Game.Types.GetUserInfo) request).Token, out user))
                        return new Server.ResponseContainer { ErrorCode = ErrorUnknownToken, ErrorData = "unknown token" };
                    return new Server.ResponseContainer { Data = ServerUser(user).ToByteString() };
                case "/server/startMatch":
                    return new Server.ResponseContainer { Data = new Server.StateMatch { MatchId = ++_lastMatchId }.ToByteString() };
                default:
                    return new Server.ResponseContainer();
            }
        }

        /// <summary>
        /// The user as the match server takes it: each character's slots hold the user's items, with the count the
        /// user has of each (as the client links them).
        /// </summary>
        static Server.StateUser ServerUser(StateUser user)
        {
            var server = new Server.StateUser { Id = user.Id, Name = user.Name, Newbie = user.Newbie, DailyGoldAvailable = user.DailyGoldAvailable };
            server.ItemLevels.Add(user.ItemLevels);
            foreach (var pair in user.Characters)
            {
                var character = pair.Value;
                var state = new Server.StateCharacter
                {
                    Id = character.Id, Level = character.Level, League = character.League, SkillLevel = character.SkillLevel, Slots = character.Slots
                };
                foreach (var slot in character.Items.OrderBy(item => item.Key))
                {
                    var held = user.ItemsSurvivor.Values.Concat(user.ItemsManiac.Values).FirstOrDefault(item => item.Id == slot.Value.Id) ?? slot.Value;
                    state.Items.Add(new Server.StateItem { Id = held.Id, Count = held.Count, Unlimited = held.Unlimited });
                }
                server.Characters.Add(pair.Key, state);
            }
            return server;
        }

        /// <summary>
        /// Finds the device's user, or makes one from the data file's starting user.
        /// </summary>
        StateMain SignIn(string deviceId)
        {
            StateUser user;
            if (!_usersByDevice.TryGetValue(deviceId, out user))
            {
                user = _data.User.Clone();
                user.Id = ++_lastUserId;
                // The data file's work begun "seconds ago" (a start time of 0 or less) begins that long before now.
                foreach (var workbench in user.SurvivorWorkbenches.Values.Concat(user.ManiacWorkbenches.Values))
                {
                    if (workbench.ItemId > 0 && workbench.StartTime <= 0)
                        workbench.StartTime += Now();
                }
                var token = NewToken();
                _usersByDevice[deviceId] = user;
                _usersByToken[token] = user;
                _tokensByUser[user.Id] = token;
            }
            return new StateMain { Token = _tokensByUser[user.Id], User = user, Time = Now() };
        }

        static StateMain Error(int code, string descript)
        {
            return new StateMain { Error = code, Descript = descript, Time = Now() };
        }

        static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Server time in Unix seconds, as the client's timers count it.
        /// </summary>
        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
