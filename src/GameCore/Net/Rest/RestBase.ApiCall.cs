using System;
using System.Collections.Generic;
using GameCore.Net.Rest.Binders;
using Google.Protobuf;

namespace GameCore.Net.Rest
{
    public abstract partial class RestBase
    {
        /// <summary>
        /// One REST call: its URL and what to do with its answers, set once with the builder methods.
        /// Every send makes a new process with the call's settings.
        /// </summary>
        public partial class ApiCall : IApiCallWithProto, IApiCallGenericResponseHandlerBinder, IApiCallTimeoutBinder
        {
            private class ResponseHandler
            {
                public Type Type;
                public Action<object> Invoke;
            }

            private readonly RestBase _rest;
            private readonly string _url;
            private bool _sequenced;
            private float _timeout = 10;
            private Func<byte[], object> _parser;
            private readonly Dictionary<int, List<ResponseHandler>> _responseHandlers = new Dictionary<int, List<ResponseHandler>>();
            private Action<int> _onGenericResponse;
            private Action<string> _onError;
            private int _innerSuccessCode;
            private Func<object, int> _innerErrorGetter;
            private Func<object, string> _innerDescriptionGetter;
            private Action<int, string> _onGenericInnerError;

            private ApiCall(RestBase rest, string url)
            {
                _rest = rest;
                _url = url;
            }

            public static ApiCall Create(RestBase rest, string url)
            {
                return new ApiCall(rest, url);
            }

            /// <summary>
            /// The call's processes wait their turn in the client's queue.
            /// </summary>
            public ApiCall SequencedCall()
            {
                _sequenced = true;
                return this;
            }

            /// <summary>
            /// The body of every response is given to the parser; the typed handlers get what it
            /// returns.
            /// </summary>
            public ApiCall ParseBinary(Func<byte[], object> parser)
            {
                _parser = parser;
                return this;
            }

            public ApiCall DontParse()
            {
                _parser = null;
                return this;
            }

            /// <summary>
            /// A handler of the responses with this HTTP code. A handler of string gets the body as
            /// text; any other gets the parsed body when it is a T.
            /// </summary>
            public ApiCall OnResponse<T>(int code, Action<T> handler)
            {
                List<ResponseHandler> handlers;
                if (!_responseHandlers.TryGetValue(code, out handlers))
                    _responseHandlers[code] = handlers = new List<ResponseHandler>();
                handlers.Add(new ResponseHandler { Type = typeof(T), Invoke = o => handler((T)o) });
                return this;
            }

            /// <summary>
            /// Called with the HTTP code of every response, before the body is parsed.
            /// </summary>
            public ApiCall OnGenericResponse(Action<int> handler)
            {
                _onGenericResponse = handler;
                return this;
            }

            /// <summary>
            /// Called when a process got no response: a transport error or a timeout of its last attempt.
            /// </summary>
            public ApiCall OnError(Action<string> handler)
            {
                _onError = handler;
                return this;
            }

            /// <summary>
            /// Seconds an attempt may wait for its response.
            /// </summary>
            public ApiCall SetTimeout(float seconds)
            {
                _timeout = seconds;
                return this;
            }

            /// <summary>
            /// Reads the inner result code (and its description) from a parsed T; a code other than
            /// successCode is an inner error: the response handlers are not called, OnGenericInnerError is.
            /// </summary>
            public ApiCall SetInnerErrorGetter<T>(int successCode, Func<T, int> codeGetter, Func<T, string> descriptionGetter)
            {
                _innerSuccessCode = successCode;
                _innerErrorGetter = o => o is T ? codeGetter((T)o) : successCode;
                _innerDescriptionGetter = o => o is T ? descriptionGetter((T)o) : string.Empty;
                return this;
            }

            public ApiCall OnGenericInnerError(Action<int, string> handler)
            {
                _onGenericInnerError = handler;
                return this;
            }

            public IApiCallProcess Send(RequestContainer container)
            {
                return Prepare(container).Send();
            }

            /// <summary>
            /// The process of one send, not sent yet, so that handlers of its own can be added.
            /// </summary>
            public BaseApiCallProcess Prepare(RequestContainer container)
            {
                return _rest._factory.Create(this, container.ToByteArray(), ContentType);
            }
        }
    }
}
