/*
 * Exercises RestClient end to end over real HTTP against TestServer, a loopback listener on a free
 * port. The constructor resets the player loop and points the persistent data path at a fresh temp
 * directory. It then registers and loads a scene whose RestClientCarrier holds a RestClient aimed
 * at the server's URL, and ticks once. Dispose resets the loop, stops the listener and deletes the
 * directory. Each test sets Answer, starts a call and runs frames through Frames until it is done.
 * It then inspects the recorded requests and the Profile state synced from the answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameCore.Data;
using GameCore.Net.Rest;
using Google.Protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Net
{
    // RestClient's calls over real HTTP to a listener on 127.0.0.1 that answers each call with the StateMain
    // the test gives (or drops the connection when the answer is null). The player loop is global: tests that run
    // it share the "PlayerLoop" collection, so they don't run at the same time.
    [Collection("PlayerLoop")]
    public class RestClientTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        /// <summary>
        /// xUnit builds a new instance per test, so each test writes into its own fresh directory.
        /// </summary>
        private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "rest-tests-" + Guid.NewGuid().ToString("N"));

        public RestClientTests()
        {
            PlayerLoop.Reset();
            Directory.CreateDirectory(_dataDir);
            Application.SetPersistentDataPath(_dataDir);
            // The scene holds the carrier with the client's settings; the base URL is the listener's.
            SceneManager.RegisterScene("RestClientTests", () =>
                new GameObject("RestClient").AddComponent<RestClientCarrier>().RestClient = new RestClient { apiUrl = _server.Url });
            SceneManager.LoadScene("RestClientTests");
            PlayerLoop.Tick(0.02f);
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            _server.Dispose();
            // This is a recursive delete, so whatever files the client saved go too.
            Directory.Delete(_dataDir, true);
        }

        [Fact]
        public void SaveName_PostsTheNameInARequestContainer_AndSyncsTheAnswer()
        {
            _server.Answer = (path, container) => UserState("Freddy");

            var process = RestClient.Inst.CallSaveName("Freddy");

            Assert.True(Frames(() => process.IsDone));
            var request = _server.Requests.Single();
            Assert.Equal("/user/saveName", request.Path);
            Assert.Equal(RestBase.ContentType, request.ContentType);
            var container = RequestContainer.Parser.ParseFrom(request.Body);
            // No auth token has been obtained in this test, so the container's token is empty.
            Assert.Equal("", container.Token);
            Assert.Equal(RestClient.Inst.build, container.Build);
            Assert.NotEqual(0UL, container.Timestamp);
            // The container's Data holds the serialized SaveName message.
            Assert.Equal("Freddy", User.Types.SaveName.Parser.ParseFrom(container.Data).Name);
            // The answer's user state is synced into the profile.
            Assert.Equal("Freddy", Profile.Inst.value.UserName.value);
        }

        [Fact]
        public void ACallThatLosesItsConnection_IsSentAgain()
        {
            // Serve adds a request before calling Answer, so the first call sees Count 1 and is
            // dropped unanswered; the resend gets the user state.
            _server.Answer = (path, container) => _server.Requests.Count == 1 ? null : UserState("Jason");

            var process = RestClient.Inst.CallUserInfo();

            Assert.True(Frames(() => process.IsDone));
            Assert.Equal(new[] { "/user/info", "/user/info" }, _server.Requests.Select(r => r.Path));
            // The resend carries the same bytes, timestamp included.
            Assert.Equal(_server.Requests[0].Body, _server.Requests[1].Body);
            Assert.Equal("Jason", Profile.Inst.value.UserName.value);
        }

        [Fact]
        public void AnInnerError_GoesToTheCallersHandler_AndIsNotSentAgain()
        {
            // The error travels in an HTTP 200 answer, inside StateMain.
            _server.Answer = (path, container) => new StateMain { Error = 5, Descript = "name taken" };
            var errors = new List<string>();

            var process = RestClient.Inst.CallSaveName("Freddy", (code, msg) => errors.Add(code + " " + msg));

            Assert.True(Frames(() => process.IsDone));
            // An extra 0.5 s with a condition that never holds leaves time for any resend to show
            // up; the false result is ignored.
            Frames(() => false, 0.5f);
            Assert.Equal(new[] { "5 name taken" }, errors);
            Assert.Single(_server.Requests);
        }

        // Two creates are queued; the first gives the auth token, so the 407 (the device has an account) of
        // the second leads to a login, which replaces the token.
        [Fact]
        public void Error407OfAuthCreate_WithATokenStored_LeadsToLogin()
        {
            var creates = 0;
            _server.Answer = (path, container) =>
            {
                switch (path)
                {
                    case "/auth/getRegToken":
                        return new StateMain { RegToken = "reg-1" };
                    case "/auth/create":
                        // The first create gets token auth-1 and the second gets 407.
                        return ++creates == 1 ? new StateMain { Token = "auth-1" } : new StateMain { Error = 407, Descript = "exists" };
                    case "/auth/login":
                        return new StateMain { Token = "auth-2" };
                    default:
                        // Any other path, such as /main, gets a user state.
                        return UserState("Freddy");
                }
            };
            var regToken = false;
            RestClient.Inst.CallGetRegToken(() => regToken = true);
            // The registration token must arrive before the creates are sent.
            Assert.True(Frames(() => regToken));

            RestClient.Inst.CallAuthCreate();
            RestClient.Inst.CallAuthCreate();

            Assert.True(Frames(() => RestClient.Inst.AuthToken == "auth-2"));
            // The order is fixed, including the /main call between the second create and the
            // login.
            Assert.Equal(new[] { "/auth/getRegToken", "/auth/create", "/auth/create", "/main", "/auth/login" },
                _server.Requests.Select(r => r.Path));
            var login = Auth.Types.Login.Parser.ParseFrom(RequestContainer.Parser.ParseFrom(_server.Requests[4].Body).Data);
            // The login must identify the device by RestClient.DeviceId.
            Assert.Equal(RestClient.DeviceId, login.DeviceId);
        }

        private static StateMain UserState(string name)
        {
            // A user with an empty Balance message.
            return new StateMain { User = new StateUser { Id = 1, Name = name, Balance = new StateUser.Types.Balance() } };
        }

        // Runs frames until the condition holds, letting the HTTP answers arrive between frames.
        private static bool Frames(Func<bool> condition, float seconds = 20f)
        {
            return PlayerLoop.RunUntil(() =>
            {
                // A 2 ms sleep each frame gives the server thread time to answer.
                Thread.Sleep(2);
                return condition();
            }, seconds, 0.02f);
        }

        // A tiny HTTP/1.1 server: one request a connection; a null answer closes the connection unanswered.
        private sealed class TestServer : IDisposable
        {
            /// <summary>
            /// The server thread adds to the list under its lock; tests read it after the call is
            /// done.
            /// </summary>
            public readonly List<(string Path, string ContentType, byte[] Body)> Requests = new List<(string, string, byte[])>();
            /// <summary>
            /// This is called on the server thread with the path and the parsed container; null
            /// means the connection is closed unanswered.
            /// </summary>
            public Func<string, RequestContainer, StateMain> Answer;
            public readonly string Url;
            /// <summary>
            /// Port 0 lets the OS choose a free port, which the constructor reads back for Url.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public TestServer()
            {
                _listener.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port;
                // A background thread does not keep the test process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        // Stopping the listener makes this throw, which ends the thread.
                        client = _listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    using (client)
                    {
                        var stream = client.GetStream();
                        var reader = new BinaryReader(stream);
                        var head = new List<byte>();
                        // Bytes are read one at a time until the last four are CR LF CR LF, the
                        // end of the HTTP header.
                        while (!head.Skip(Math.Max(0, head.Count - 4)).SequenceEqual(new byte[] { 13, 10, 13, 10 }))
                            head.Add(reader.ReadByte());
                        var lines = System.Text.Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
                        // Header names are lowercased; the value is whatever follows the first
                        // colon, trimmed.
                        var headers = lines.Skip(1).Where(l => l.Contains(':')).ToDictionary(
                            l => l.Substring(0, l.IndexOf(':')).ToLowerInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
                        // Every request must carry Content-Length, and exactly that many body
                        // bytes are read.
                        var body = reader.ReadBytes(int.Parse(headers["content-length"]));
                        // "POST /user/saveName HTTP/1.1" gives "/user/saveName".
                        var path = lines[0].Split(' ')[1];
                        lock (Requests)
                            Requests.Add((path, headers["content-type"], body));
                        var answer = Answer(path, RequestContainer.Parser.ParseFrom(body));
                        if (answer == null)
                            continue;
                        var bytes = answer.ToByteArray();
                        // The answer is closed after one reply, matching the one request per
                        // connection.
                        var status = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(status, 0, status.Length);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }

            public void Dispose()
            {
                _listener.Stop();
            }
        }
    }
}
