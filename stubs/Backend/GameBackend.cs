// Stand-in for the game backend (the REST server that RestClient calls): an HTTP server on 127.0.0.1 that reads
// the RequestContainer of each POST, prints the path and the inner message as JSON on one line, and answers a
// StateMain (see BackendState); the match server's calls (the /server/* paths) come and are answered in the server
// protocol's containers. Started alone by Program, or in-process by the client's start and by tests.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using GameCore.Net.Rest;

namespace Backend
{
    public class GameBackend : IDisposable
    {
        /// <summary>
        /// The data file beside the stand-in's assembly.
        /// </summary>
        public static string DefaultDataFile
        {
            get { return Path.Combine(AppContext.BaseDirectory, "backend-data.json"); }
        }

        readonly HttpListener _listener = new HttpListener();
        readonly BackendState _state;
        readonly Thread _thread;

        /// <summary>
        /// The base URL of the calls, without a trailing slash (RestClient appends "/main", ...).
        /// </summary>
        public string Url { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// The lines printed so far, one a request, for a test to read (lock it while reading).
        /// </summary>
        public readonly System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();

        GameBackend(int port, string dataFile)
        {
            _state = new BackendState(dataFile ?? DefaultDataFile);
            Port = port != 0 ? port : FreePort();
            Url = "http://127.0.0.1:" + Port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "Backend stand-in" };
            _thread.Start();
        }

        /// <summary>
        /// Starts the server on the port (0: a free one) with the data file (null: the default one).
        /// </summary>
        public static GameBackend Start(int port = 0, string dataFile = null)
        {
            return new GameBackend(port, dataFile);
        }

        public void Stop()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[backend] " + context.Request.Url.AbsolutePath + " failed: " + e.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        void Handle(HttpListenerContext context)
        {
            // The client names one path with a trailing space ("/user/workbench/collectAllItem ").
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim();
            if (context.Request.HttpMethod != "POST")
            {
                Console.WriteLine("[backend] " + context.Request.HttpMethod + " " + path + ": only POST is answered");
                context.Response.StatusCode = 405;
                return;
            }

            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            if (BackendCalls.ServerMessages.ContainsKey(path))
            {
                HandleServer(context, path, body.ToArray());
                return;
            }
            var container = RequestContainer.Parser.ParseFrom(body.ToArray());

            MessageParser parser;
            IMessage request = null;
            string shown;
            if (!BackendCalls.Messages.TryGetValue(path, out parser))
                shown = "(unknown path, " + container.Data.Length + " bytes of data)";
            else if (parser == null)
                shown = "(no message)";
            else
            {
                request = parser.ParseFrom(container.Data);
                shown = JsonFormatter.Default.Format(request);
            }

            StateMain answer;
            lock (_state)
                answer = _state.Answer(path, container, request);

            var line = "[backend] POST " + path + " " + shown;
            if (container.Token.Length > 0)
                line += " token=" + container.Token;
            if (answer.Error != 0)
                line += " -> error " + answer.Error + " (" + answer.Descript + ")";
            Answer(context, line, answer);
        }

        /// <summary>
        /// A call of the match server: the server protocol's RequestContainer, answered by its ResponseContainer.
        /// </summary>
        void HandleServer(HttpListenerContext context, string path, byte[] body)
        {
            var container = GameCore.Net.Rest.Server.RequestContainer.Parser.ParseFrom(body);
            var request = BackendCalls.ServerMessages[path].ParseFrom(container.Data);
            GameCore.Net.Rest.Server.ResponseContainer answer;
            lock (_state)
                answer = _state.AnswerServer(path, request);

            var line = "[backend] POST " + path + " " + JsonFormatter.Default.Format(request);
            if (answer.ErrorCode != 0)
                line += " -> error " + answer.ErrorCode + " (" + answer.ErrorData + ")";
            Answer(context, line, answer);
        }

        /// <summary>
        /// Prints the request's line and sends the answer.
        /// </summary>
        void Answer(HttpListenerContext context, string line, IMessage answer)
        {
            Console.WriteLine(line);
            lock (Log)
                Log.Add(line);

            var bytes = answer.ToByteArray();
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
