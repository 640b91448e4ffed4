using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace GameCore.Net.Rest
{
    /// <summary>
    /// Sends one REST call with UnityWebRequest. It resends on transport errors or timeouts, and
    /// reports the HTTP and inner result codes.
    /// </summary>
    public class ApiCallUWRProcess : RestBase.ApiCall.BaseApiCallProcess
    {
        public class Factory : IApiCallProcessFactory
        {
            public RestBase.ApiCall.BaseApiCallProcess Create(RestBase.ApiCall call, string msg, string header)
            {
                return new ApiCallUWRProcess(call, msg, header);
            }

            public RestBase.ApiCall.BaseApiCallProcess Create(RestBase.ApiCall call, WWWForm form, string header)
            {
                return new ApiCallUWRProcess(call, form, header);
            }

            public RestBase.ApiCall.BaseApiCallProcess Create(RestBase.ApiCall call, byte[] data, string header)
            {
                return new ApiCallUWRProcess(call, data, header);
            }
        }

        /// <summary>
        /// One stopwatch is shared by every instance, and each send restarts it.
        /// </summary>
        private static Stopwatch _timeoutWatch = new Stopwatch();

        public ApiCallUWRProcess(RestBase.ApiCall call, string msg, string header) : base(call, msg, header)
        {
        }

        public ApiCallUWRProcess(RestBase.ApiCall call, WWWForm form, string header) : base(call, form, header)
        {
        }

        public ApiCallUWRProcess(RestBase.ApiCall call, byte[] data, string header) : base(call, data, header)
        {
        }

        public override IEnumerator Process()
        {
            _successed = false;

            // Up to three sends. Only the last failed one reports OnError or OnTimeout.
            int attempts = 3; //3 attempts

            while (!_successed && attempts > 0)
            {
                attempts--;

                System.Func<UnityWebRequest> uwrCreator;
                if(_data != null)
                    uwrCreator = () =>
                    {
                        // A bare UnityWebRequest has no handlers, so raw data gets its upload and
                        // download handlers and the POST method set below.
                        return new UnityWebRequest(_uri);
                    };
                else if (_form != null)
                    uwrCreator = () =>
                    {
                        return UnityWebRequest.Post(_uri, _form);
                    };
                else
                    uwrCreator = () =>
                    {
                        return UnityWebRequest.Post(_uri, _msg);
                    };

                using (UnityWebRequest uwr = uwrCreator())
                {
                    if (_data != null) {
                        uwr.uploadHandler = new UploadHandlerRaw(_data);
                        uwr.downloadHandler = new DownloadHandlerBuffer();
                        uwr.method = UnityWebRequest.kHttpVerbPOST;
                    }
                    uwr.chunkedTransfer = false;
                    // _header replaces the content type for every body kind, including forms.
                    uwr.uploadHandler.contentType = _header;
                    _timeoutWatch.Stop();
                    _timeoutWatch.Reset();
                    _timeoutWatch.Start();

                    Debug.Log($"Send: content-type = {uwr.uploadHandler.contentType}, uri: {_uri}, data length = {uwr.uploadHandler.data.Length}");
                    uwr.Send();
                    _sendAttemptNumber++;

                    bool isTimeout = false;

                    // _timeout is in seconds. Example: a value of 10 allows 10000 ms per attempt.
                    while (!(isTimeout = _timeoutWatch.ElapsedMilliseconds > _timeout * 1000) && !uwr.isDone && !uwr.isError)
                    {
                        // A disposed call stops at once and runs no callbacks.
                        if (Disposed.value)
                            yield break;
                        yield return new WaitForEndOfFrame();
                    }

                    if (Disposed.value)
                        yield break;

                    // Only transport errors and timeouts are retried. Any completed response,
                    // whatever its HTTP code, ends the loop below.
                    if (uwr.isError || (!uwr.isDone && isTimeout))
                    {
                        if (attempts <= 0)
                        {
                            if (uwr.isError)
                            {
                                Debug.Log($"UWR Error");
                                OnError(uwr.error);
                            }
                            else if (!uwr.isDone)
                            {
                                if (isTimeout)
                                {
                                    Debug.Log($"UWR Timeout");
                                    OnTimeout();
                                }
                            }

                            yield break;
                        }
                        else
                        {
                            Debug.Log($"UWR Resend");
                        }
                    }
                    else
                    {
                        Debug.Log($"UWR Done");

                        IsDone = true;
                        
                        // Runs for every completed response, before the body is parsed.
                        OnGenericResponse((int)uwr.responseCode);

                        TryParse(uwr.downloadHandler.data);

                        int innerCode = TryGetInnerError();

                        Debug.Log($"InnerCode: {innerCode}");

                        // Success needs the parsed inner code to match _innerSuccessCode. A
                        // mismatch calls OnInnerError and is never resent.
                        if (innerCode == _innerSuccessCode)
                        {
                            int code = (int)uwr.responseCode;

                            OnResponse(code);
                            OnResponseWithParsedObject(code);
                            OnResponse(code, uwr.downloadHandler.text);

                            _successed = true;
                        }
                        else
                            OnInnerError();
                        
                        yield break;
                    }
                }
            }
        }
    }
}
