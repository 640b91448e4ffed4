using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using MiniJSON;
using pdollar;
using System.Linq;
using GameCore.UI;

namespace Net
{
    /// <summary>
    /// Scene singleton that sends queued requests one at a time, oldest first, from a coroutine
    /// started in Awake.
    /// </summary>
    public class NetSystem : MonoBehaviour
    {
        /// <summary>
        /// Приложение в GooglePlay
        /// </summary>
        public const string AppIdAndroid = "market://details?id=YOUR_PACKAGE_ID";
        public const string AppIdIOS = "https://itunes.apple.com/ru/app/horrorfield/idYOUR_APP_ID";
        /// <summary>
        /// Источник установки если не определен
        /// </summary>
        public const string UnknownInstallSourceToGoogleUTMSource = "install_outside";
        public static JSONObject json;
        private static NetSystem instValue = null;
        private List<RequestClass> listRequests = new List<RequestClass>();
        public static string OutsideRef
        {
            get
            {
                // "%3d" is the URL-encoded "=", so the referrer reads "utm_source=install_outside"
                // once decoded.
                return AppIdAndroid + "&referrer=utm_source" + "%3d" + UnknownInstallSourceToGoogleUTMSource;
            }
        }
        #region Properties
        public string urlServer
        {
            get
            {
                return GameCore.Net.Rest.RestClient.Inst.apiUrl;
            }
        }

        public string apiAuth
        {
            get
            {
                return "/api/v2/auth";
            }
        }

        public static string token
        {
            get
            {
                return GameCore.Net.Rest.RestClient.Inst.AuthToken;
            }
        }

        public static NetSystem inst
        {
            get
            {
                // Looks up a root-level object named NetSystem once and caches its component for
                // later calls.
                if (NetSystem.instValue == null)
                {
                    NetSystem.instValue = GameObject.Find("/NetSystem").GetComponent<NetSystem>();
                }
                return NetSystem.instValue;
            }
        }
        #endregion

        #region Methods
        public static void GoToMarket(bool fromOutside = false)
        {
            if (fromOutside)
            {
                Application.OpenURL(NetSystem.OutsideRef);
            }
            else
            {
                Application.OpenURL(NetSystem.AppIdAndroid);
            }
        }

        public void AddRequest(RequestClass newRequest)
        {
            // The queue head stays in the list while it is being sent, so its tag also blocks a
            // duplicate that is in flight.
            foreach (RequestClass request in listRequests)
            {
                // Queued requests with a null or empty tag never block anything; a new request is
                // rejected only when its tag equals a queued non-empty tag.
                if(!String.IsNullOrEmpty(request.tag))
                if (String.Compare(request.tag, newRequest.tag) == 0)
                {
                    Debug.LogError("Дублирование запроса");
                    UILogList.Log("ДУБЛИРОВАНИЕ ЗАПРОСА. ЗАПРОС НЕ ДОБАВЛЕН", tag: UILogList.Tag.Request);
                    return;
                }
            }
            UILogList.Log("NET SYSTEM = ЗАПРОС ДОБАВЛЕН В ОЧЕРЕДЬ = " + newRequest.url, tag: UILogList.Tag.Request);
            listRequests.Add(newRequest);
        }

        private void Awake()
        {
            StartCoroutine(this.Process());
        }

        System.Collections.IEnumerator Process()
        {
            int trySendCount = 0;
            while (true)
            {
                // Polls the empty queue twice a second.
                while (listRequests.Count <= 0)
                {
                    yield return new WaitForSeconds(0.5f);
                    
                }
                bool isSuccess = false;
                RequestClass currentRequest = listRequests[0];
                {
                    string url = urlServer + currentRequest.GetUrlWithGetParams();
                    WWWForm form = currentRequest.GetFormParams();
                    WWW downloader = null;

                    if (form == null)
                    {
                        downloader = new WWW(url);
                    }
                    else
                    {
                        downloader = new WWW(url, form);
                    }           

                    float timeRequestStart = Time.realtimeSinceStartup;
                    UILogList.Log("SEND URL = " + url, tag: UILogList.Tag.Request);

                    // Timeout in seconds, measured in real time. URLs containing "pay" past
                    // position 0 get 15 seconds.
                    float maxTime = 3f;
                    if (url.IndexOf("pay") > 0) 
                    {
                        maxTime = 15f;
                    }

                    while (!downloader.isDone)
                    {
                        if ((Time.realtimeSinceStartup - timeRequestStart) >= maxTime) // time out!
                        {
                            Debug.LogError("Request TimeOut [" + url + "]");
                            // On timeout the download is left unfinished, so isSuccess stays false
                            // and this counts as a failed try.
                            break;
                        }
                        yield return new WaitForSeconds(0.1f);
                    }
                    if (String.IsNullOrEmpty(downloader.error))
                    {
                        // Success here means the transfer finished without a transport error. A
                        // null JSON or a server "error" still removes the request, but its
                        // callbacks do not run.
                        isSuccess = downloader.isDone;
                        if (isSuccess)
                        {
                            UILogList.Log("REQUEST = " + currentRequest.url + ", RESPONSE = " + downloader.text + " = " + isSuccess, tag: UILogList.Tag.Request);
                            // The static json field holds the latest reply, so callbacks can read
                            // it until the next reply overwrites it.
                            json = JSONObject.Parse(downloader.text);
                            if (json != null)
                            {
                                if (!CheckError(json))
                                {
                                    if (currentRequest.action != null)
                                        currentRequest.action();
                                    if(currentRequest.onFinish.Count > 0) {
                                        EventDelegate.Execute(currentRequest.onFinish);
                                    }
                                }
                            }
                            else
                            {
                                UILogList.Log("JSON = NULL", tag: UILogList.Tag.Request);
                            }
                        }
                        else
                        {
                            UILogList.Log("WWW ERROR = isDone = " + downloader.isDone + " = " + downloader.progress, tag: UILogList.Tag.Request);
                        }                        
                    }
                    else
                    {
                        UILogList.Log("WWW ERROR = " + downloader.error, tag: UILogList.Tag.Request);
                    }
                }
                // trySendCount is checked before it is incremented. A request is therefore sent at
                // most three times: failures one and two raise the count to 1 and 2, and the third
                // drops the request.
                if (isSuccess || trySendCount >= 2)
                {
                    trySendCount = 0;
                    if (listRequests.Count > 0)
                        if (listRequests.Contains(currentRequest))
                        {
                            listRequests.Remove(currentRequest);
                        }
                }
                else
                {
                    trySendCount++;
                }
                // Short pause between sends, even straight after a failure.
                yield return new WaitForSeconds(0.05f);
            }
        }

        public static bool CheckError(JSONObject response)
        {
            // Any "error" key counts as a failure, whatever its value.
            if (response.ContainsKey("error"))
            {
                Debug.LogError("Server send error: " + response.GetString("error"));
                return true;
            }
            return false;
        }
        #endregion
    }

    public class RequestClass
    {
        public string url;
        public string tag;
        public List<EventDelegate> onFinish = new List<EventDelegate>();
        Dictionary<string, string> getParams;
        Dictionary<string, string> postParams;
        public Action action;
        #region Constructor
        public RequestClass(string url)
        {
            this.url = url;
            this.tag = null;
            this.action = null;
        }

        public RequestClass(string url, string tag, Action action)
        {
            this.url = url;
            this.tag = tag;
            this.action = action;
        }
        #endregion
        public void AddToken()
        {
            // Adds the auth token only when one exists. It never replaces a "token" that was
            // already added.
            if(!String.IsNullOrEmpty(NetSystem.token))
                AddParamsPost("token", NetSystem.token);
        }

        public void AddParamsGet(string key, string value)
        {
            if (getParams == null)
            {
                getParams = new Dictionary<string, string>();
            }
            // If a key is added twice, the first value is kept.
            if (!getParams.ContainsKey(key))
            {
                getParams.Add(key, value);
            }
        }

        public void AddParamsPost(Dictionary<string, string> dict)
        {
            if (postParams == null)
            {
                postParams = new Dictionary<string, string>();
            }
            foreach (string key in dict.Keys.ToList())
            {
                // Dictionary.Add throws on a key that is already present, unlike the single-pair
                // overload.
                postParams.Add(key, dict[key]);
            }
        }

        public void AddParamsPost(string key, string value)
        {
            if (postParams == null)
            {
                postParams = new Dictionary<string, string>();
            }
            if (!postParams.ContainsKey(key))
            {
                postParams.Add(key, value);
            }
        }

        public string GetUrlWithGetParams()
        {
            if (getParams == null || getParams.Count == 0)
            {
                return url;
            }

            string log = "Get params [";
            string urlWithParams = url;
            foreach (string key in getParams.Keys.ToList())
            {
                // A "?" at index 0 is treated as absent. Example: url "/a" with k=1, m=2 becomes
                // "/a?k=1&m=2".
                if (urlWithParams.IndexOf("?") <= 0)
                    urlWithParams += "?";
                else
                    urlWithParams += "&";
                urlWithParams += key + "=" + getParams[key];
                log += "[" + key + "=" + getParams[key] + "] ";
            }
            log += "]";

            return urlWithParams;
        }

        public WWWForm GetFormParams()
        {
            if (postParams == null || postParams.Count == 0)
            {
                // A null form makes the caller send a GET. Any POST parameter turns the request
                // into a POST.
                return null;
            }
            string log = "Post params [";
            WWWForm form = new WWWForm();
            foreach (string key in postParams.Keys.ToList())
            {
                // Null values are left out of the form.
                if (postParams[key] != null)
                {
                    form.AddField(key, postParams[key]);
                    // The token value is masked in the log.
                    log += "[" + key + "=" + (key == "token" ? "***" : postParams[key]) + "] ";
                }
            }
            log += "]";

            GameCore.UI.UILogList.Log("URL = " + url + " = " + log, tag: UILogList.Tag.Request);

            return form;
        }
    }
}
