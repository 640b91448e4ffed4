// Stand-in for the Unity engine (networking): WWW, the old HTTP class, run on UnityWebRequest.
// An HTTP status of 400 or more is an error, as in Unity ("404 Not Found").
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest m_Request;

        public WWW(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public WWW(string url, WWWForm form)
        {
            m_Request = UnityWebRequest.Post(url, form);
            m_Request.SendWebRequest();
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string verb = postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST;
            m_Request = new UnityWebRequest(url, verb, new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                    m_Request.SetRequestHeader(header.Key, header.Value);
            }
            m_Request.SendWebRequest();
        }

        public string url { get { return m_Request.url; } }

        public bool isDone { get { return m_Request.isDone; } }

        public override bool keepWaiting { get { return !m_Request.isDone; } }

        public float progress { get { return m_Request.downloadProgress; } }

        public float uploadProgress { get { return m_Request.uploadProgress; } }

        public int bytesDownloaded { get { return (int)m_Request.downloadedBytes; } }

        public string error
        {
            get
            {
                if (!m_Request.isDone)
                    return null;
                if (m_Request.isNetworkError)
                    return m_Request.error;
                if (m_Request.responseCode >= 400)
                    return m_Request.responseCode + " " + ReasonPhrase(m_Request.responseCode);
                return null;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!m_Request.isDone || m_Request.downloadHandler == null)
                    return new byte[0];
                return m_Request.downloadHandler.data ?? new byte[0];
            }
        }

        public string text
        {
            // This stub always decodes the body as UTF-8, whereas Unity's WWW decodes through its
            // download handler, which uses the charset from the Content-Type header when one is
            // present.
            get { return m_Request.isDone ? Encoding.UTF8.GetString(bytes) : ""; }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var headers = new Dictionary<string, string>();
                Dictionary<string, string> received = m_Request.GetResponseHeaders();
                if (received == null)
                    return headers;
                foreach (KeyValuePair<string, string> header in received)
                    headers[header.Key.ToUpperInvariant()] = header.Value;
                headers["STATUS"] = "HTTP/1.1 " + m_Request.responseCode + " " + ReasonPhrase(m_Request.responseCode);
                return headers;
            }
        }

        public static string EscapeURL(string s)
        {
            return WWWForm.Escape(s);
        }

        public static string UnEscapeURL(string s)
        {
            return UnityWebRequest.UnEscapeURL(s);
        }

        public void Dispose()
        {
            m_Request.Dispose();
        }

        private static string ReasonPhrase(long code)
        {
            return new System.Net.Http.HttpResponseMessage((System.Net.HttpStatusCode)code).ReasonPhrase;
        }
    }
}
