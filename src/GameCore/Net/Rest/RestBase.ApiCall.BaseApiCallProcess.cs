using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Net.Rest
{
    public abstract partial class RestBase
    {
        public partial class ApiCall
        {
            /// <summary>
            /// One send of a call. A subclass does the transport in Process and reports what happened
            /// through the methods below, which run the call's handlers. A process ends done (a response
            /// came), failed (no response after its attempts) or disposed (aborted, or dropped by its
            /// owner). Its own OnSuccessed handlers run for a response that the call handles without an
            /// inner error; its OnFailed handlers when it ends any other way.
            /// </summary>
            public abstract class BaseApiCallProcess : IApiCallProcess
            {
                protected readonly string _uri;
                protected readonly string _msg;
                protected readonly WWWForm _form;
                protected readonly byte[] _data;
                protected readonly string _header;
                protected readonly float _timeout;
                protected readonly int _innerSuccessCode;
                protected bool _successed;
                protected int _sendAttemptNumber;

                private readonly ApiCall _call;
                private readonly Cell<bool> _disposed = new Cell<bool>();
                private readonly List<Action> _onSuccessed = new List<Action>();
                private readonly List<Action> _onFailed = new List<Action>();
                private bool _done;
                private bool _ended;
                private object _parsed;
                private string _innerDescription;
                private int _innerCode;

                protected BaseApiCallProcess(ApiCall call, string msg, string header) : this(call, header)
                {
                    _msg = msg;
                }

                protected BaseApiCallProcess(ApiCall call, WWWForm form, string header) : this(call, header)
                {
                    _form = form;
                }

                protected BaseApiCallProcess(ApiCall call, byte[] data, string header) : this(call, header)
                {
                    _data = data;
                }

                private BaseApiCallProcess(ApiCall call, string header)
                {
                    _call = call;
                    _uri = call._url;
                    _header = header;
                    _timeout = call._timeout;
                    _innerSuccessCode = call._innerSuccessCode;
                }

                public string Url
                {
                    get { return _uri; }
                }

                /// <summary>
                /// True once a response came, or once the process was disposed: either way it is over.
                /// </summary>
                public bool IsDone
                {
                    get { return _done || _disposed.value; }
                    protected set { _done = value; }
                }

                public ICell<bool> Disposed
                {
                    get { return _disposed; }
                }

                internal bool Sequenced
                {
                    get { return _call._sequenced; }
                }

                internal bool Completed
                {
                    get { return _done; }
                }

                /// <summary>
                /// True while the client's routine runs Process.
                /// </summary>
                internal bool Running { get; set; }

                public abstract IEnumerator Process();

                public BaseApiCallProcess OnSuccessed(Action handler)
                {
                    _onSuccessed.Add(handler);
                    return this;
                }

                public BaseApiCallProcess OnFailed(Action handler)
                {
                    _onFailed.Add(handler);
                    return this;
                }

                public IApiCallProcess Send()
                {
                    _call._rest.Send(this);
                    return this;
                }

                public void Dispose()
                {
                    if (_disposed.value)
                        return;
                    _disposed.value = true;
                    if (!_done)
                        End(_onFailed);
                    _call._rest.Leave(this);
                }

                protected void OnGenericResponse(int code)
                {
                    if (_call._onGenericResponse != null)
                        _call._onGenericResponse(code);
                }

                protected void TryParse(byte[] data)
                {
                    _parsed = _call._parser != null ? _call._parser(data) : null;
                }

                /// <summary>
                /// The inner result code of the parsed body; the success code when the call reads none.
                /// </summary>
                protected int TryGetInnerError()
                {
                    if (_call._innerErrorGetter == null)
                        return _innerSuccessCode;
                    _innerCode = _call._innerErrorGetter(_parsed);
                    _innerDescription = _call._innerDescriptionGetter(_parsed);
                    return _innerCode;
                }

                /// <summary>
                /// A response without an inner error: the process succeeded if the call handles this code.
                /// </summary>
                protected void OnResponse(int code)
                {
                    End(_call._responseHandlers.ContainsKey(code) ? _onSuccessed : _onFailed);
                }

                protected void OnResponseWithParsedObject(int code)
                {
                    foreach (ResponseHandler handler in Handlers(code))
                    {
                        if (handler.Type != typeof(string) && handler.Type.IsInstanceOfType(_parsed))
                            handler.Invoke(_parsed);
                    }
                }

                protected void OnResponse(int code, string text)
                {
                    foreach (ResponseHandler handler in Handlers(code))
                    {
                        if (handler.Type == typeof(string))
                            handler.Invoke(text);
                    }
                }

                protected void OnInnerError()
                {
                    End(_onFailed);
                    if (_call._onGenericInnerError != null)
                        _call._onGenericInnerError(_innerCode, _innerDescription);
                    else
                        Debug.Log($"{_uri}: inner error {_innerCode} {_innerDescription}");
                }

                protected void OnError(string error)
                {
                    Debug.Log($"{_uri}: no response after {_sendAttemptNumber} attempts: {error}");
                    if (_call._onError != null)
                        _call._onError(error);
                }

                protected void OnTimeout()
                {
                    OnError("Timeout");
                }

                private List<ResponseHandler> Handlers(int code)
                {
                    List<ResponseHandler> handlers;
                    return _call._responseHandlers.TryGetValue(code, out handlers) ? handlers : new List<ResponseHandler>();
                }

                /// <summary>
                /// Runs the process's own success or failure handlers, once.
                /// </summary>
                private void End(List<Action> handlers)
                {
                    if (_ended)
                        return;
                    _ended = true;
                    foreach (Action handler in handlers)
                        handler();
                }
            }
        }
    }
}
