using UnityEngine;
using System;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using GameCore.UI;

namespace Net
{
    /// <summary>
    /// Queues tracker and session requests in a static list and sends them one at a time from a
    /// coroutine started in Awake.
    /// </summary>
    public class StatisticRequest : MonoBehaviour
    {
        static Dictionary<int, float> dictSendStatistick = new Dictionary<int, float>();
        static List<RequestClass> listRequests = new List<RequestClass>();

        public static void Send(int id)
        {
            Send(id, 0, 0);
        }

        public static void Send(int id, int param_1)
        {
            Send(id, param_1, 0);
        }

        public static void Send(int id, int param_1, int param_2)
        {
            float timeNow = Time.realtimeSinceStartup;
            // Repeats of the same id within 0.1 s of the last accepted call are dropped. Calls
            // with other ids are not affected.
            if (dictSendStatistick.ContainsKey(id)
                && (timeNow - dictSendStatistick[id]) < 0.1f)
            {
                Debug.LogWarning("Dont send double message");
                return;
            }

            // The timestamp is stored before the token check, so a call made without a token still
            // starts the 0.1 s window.
            if (!dictSendStatistick.ContainsKey(id))
            {
                dictSendStatistick.Add(id, timeNow);
            }
            else
            {
                dictSendStatistick[id] = timeNow;
            }

            UILogList.Log("Track statistick = " + id.ToString() + " // " + DateTime.Now.ToLongTimeString(), UILogList.Tag.None, true);

            // Without a token the event is only logged and never queued.
            if (NetSystem.token == null)
                return;

            RequestClass request = new RequestClass("api/tracker", null, ResponseMain);
            request.AddToken();
            request.AddParamsGet("eventId", id.ToString());
            request.AddParamsGet("param1", param_1.ToString());
            request.AddParamsGet("param2", param_2.ToString());

            listRequests.Add(request);
        }

        public static void SendNewSession()
        {
            RequestClass request = new RequestClass("api/main", null, ResponseMain);
            request.AddToken();
            request.AddParamsGet("start", "1");

            listRequests.Add(request);
        }

        void Awake()
        {
            StartCoroutine(Process());
        }

        static MiniJSON.JSONObject json = null;

        IEnumerator Process()
        {
            int trySendCount = 0;

            while (true)
            {
                // Waits while the queue is empty or NetSystem has its own requests pending, so
                // tracker traffic never overlaps them.
                while (listRequests.Count <= 0 || NetSystem.inst.listRequestCount > 0)
                    yield return new WaitForSeconds(0.5f);

                bool isSuccess = false;
                // The head of the queue stays in the list until it succeeds or runs out of
                // retries.
                RequestClass currentRequest = listRequests[0];
                {
                    string url = NetSystem.inst.urlServer + currentRequest.GetUrlWithGetParams();
                    WWWForm form = currentRequest.GetFormParams();
                    WWW downloader = null;

                    if (form != null)
                        downloader = new WWW(url, form);
                    else
                        downloader = new WWW(url);

                    float timeRequestStart = Time.realtimeSinceStartup;

                    UILogList.Log("SEND URL = " + url, UILogList.Tag.Request, true);

                    // The request is given up after 3 s, checked every 0.1 s.
                    float maxTime = 3f;

                    while (!downloader.isDone)
                    {
                        if (Time.realtimeSinceStartup - timeRequestStart >= maxTime)
                        {
                            Debug.LogError("Request TimeOut [" + url + "]");
                            break;
                        }
                        yield return new WaitForSeconds(0.1f);
                    }

                    if (string.IsNullOrEmpty(downloader.error))
                    {
                        // A response counts as success even if the JSON is null or CheckError
                        // reports an error, so such requests are not retried.
                        isSuccess = downloader.isDone;

                        if (isSuccess)
                        {
                            UILogList.Log("REQUEST = " + downloader.text + " = " + isSuccess.ToString(), UILogList.Tag.Request, true);

                            json = JSONObject.Parse(downloader.text);
                            if (json != null)
                            {
                                if (NetSystem.CheckError(json) == false)
                                {
                                    if (currentRequest.action != null)
                                        currentRequest.action();

                                    if (currentRequest.onFinish.Count > 0)
                                        EventDelegate.Execute(currentRequest.onFinish);
                                }
                            }
                            else
                                UILogList.Log("JSON = NULL", UILogList.Tag.Request, true);
                        }
                        else
                        {
                            UILogList.Log("WWW ERROR = isDone = " + downloader.isDone.ToString() + " = " + downloader.progress.ToString(), UILogList.Tag.Request, true);
                        }
                    }
                    else
                    {
                        UILogList.Log("WWW ERROR = " + downloader.error, UILogList.Tag.Request, true);
                    }
                }


                // The counter starts at 0, so a failing request is tried three times before it is
                // removed.
                if (isSuccess || trySendCount >= 2)
                {
                    trySendCount = 0;
                    if (listRequests.Count > 0)
                    {
                        if (listRequests.Contains(currentRequest))
                            listRequests.Remove(currentRequest);
                    }
                }
                else
                    trySendCount++;

                yield return new WaitForSeconds(0.05f);
            }
        }


        static void ResponseMain()
        {

        }
    }

}
