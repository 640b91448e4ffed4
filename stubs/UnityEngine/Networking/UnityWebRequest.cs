// Stand-in for the Unity engine (networking): UnityWebRequest, real HTTP through HttpClient.
// The request runs in the background; isDone, the response and the error are set together when it
// ends, and callers poll isDone or yield the operation that SendWebRequest returns.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Runs the request on a background task through one shared HttpClient, then sets code,
    /// headers, error and result together. Until then the getters give their in-progress values.
    /// Unlike Unity, where the request advances with the player loop, here the download handler is
    /// completed and isDone turns true on a worker thread.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            /// <summary>
            /// Run never sets DataProcessingError, so this value does not occur in this stub.
            /// </summary>
            DataProcessingError,
        }

        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> m_ResponseHeaders;
        private CancellationTokenSource m_Cancel;
        private UnityWebRequestAsyncOperation m_Operation;
        private volatile bool m_Done;
        private bool m_Aborted;
        private string m_Error;
        private long m_ResponseCode;
        private Result m_Result = Result.InProgress;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url) : this()
        {
            this.url = url;
        }

        public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri)
        {
        }

        public UnityWebRequest(string url, string method) : this(url)
        {
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }

        public Uri uri
        {
            get { return new Uri(url); }
            set { url = value.AbsoluteUri; }
        }

        public string method { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        // Seconds; 0 waits for ever.
        public int timeout { get; set; }

        public bool chunkedTransfer { get; set; }

        public bool useHttpContinue { get; set; }

        /// <summary>
        /// Stored but never read, like chunkedTransfer and useHttpContinue. Redirects follow
        /// HttpClient's own handling rather than this limit, and the default here is 0 rather than
        /// Unity's 32.
        /// </summary>
        public int redirectLimit { get; set; }

        public bool disposeDownloadHandlerOnDispose { get; set; } = true;

        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public bool isDone { get { return m_Done; } }

        public bool isModifiable { get { return m_Cancel == null; } }

        public Result result { get { return m_Done ? m_Result : Result.InProgress; } }

        public bool isNetworkError { get { return result == Result.ConnectionError || result == Result.DataProcessingError; } }

        public bool isHttpError { get { return result == Result.ProtocolError; } }

        // The old name of isNetworkError.
        public bool isError { get { return isNetworkError; } }

        public string error { get { return m_Done ? m_Error : null; } }

        public long responseCode { get { return m_Done ? m_ResponseCode : 0; } }

        /// <summary>
        /// Jumps from 0 to 1 when the request ends, with no values in between, unlike Unity, which
        /// reports the fraction received while downloading.
        /// </summary>
        public float downloadProgress { get { return m_Done ? 1f : 0f; } }

        /// <summary>
        /// Reads 1 as soon as the request is sent, before the body has gone out, unlike Unity,
        /// which reports upload progress as it happens.
        /// </summary>
        public float uploadProgress { get { return m_Done || m_Cancel != null ? 1f : 0f; } }

        public ulong downloadedBytes
        {
            get
            {
                byte[] body = m_Done && downloadHandler != null ? downloadHandler.data : null;
                return body == null ? 0UL : (ulong)body.Length;
            }
        }

        public ulong uploadedBytes
        {
            get { return m_Cancel != null && uploadHandler != null && uploadHandler.data != null ? (ulong)uploadHandler.data.Length : 0UL; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbDELETE);
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD);
        }

        // The string is URL-escaped and sent as a form body.
        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] data = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(WWWForm.Escape(postData));
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(data));
            request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return request;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData == null ? null : formData.data));
            if (formData != null)
            {
                foreach (KeyValuePair<string, string> header in formData.headers)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        request.uploadHandler.contentType = header.Value;
                    else
                        request.SetRequestHeader(header.Key, header.Value);
                }
            }
            return request;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        }

        public static string EscapeURL(string s)
        {
            return WWWForm.Escape(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null)
                throw new ArgumentException("Cannot set a Request header with a null");
            if (!isModifiable)
                throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            m_RequestHeaders[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            string value;
            return m_RequestHeaders.TryGetValue(name, out value) ? value : null;
        }

        public string GetResponseHeader(string name)
        {
            Dictionary<string, string> headers = GetResponseHeaders();
            string value;
            return headers != null && headers.TryGetValue(name, out value) ? value : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return m_Done ? m_ResponseHeaders : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a request more than once");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            m_Cancel = new CancellationTokenSource();
            if (timeout > 0)
                m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            Task.Run(Run);
            return m_Operation;
        }

        // The old name of SendWebRequest.
        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        public void Abort()
        {
            if (m_Cancel == null || m_Done)
                return;
            m_Aborted = true;
            m_Cancel.Cancel();
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose && downloadHandler != null)
                downloadHandler.Dispose();
            if (disposeUploadHandlerOnDispose && uploadHandler != null)
                uploadHandler.Dispose();
        }

        private async Task Run()
        {
            Result outcome;
            string failure = null;
            long code = 0;
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            byte[] body = null;
            try
            {
                using (HttpRequestMessage message = CreateMessage())
                using (HttpResponseMessage response = await Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, m_Cancel.Token).ConfigureAwait(false))
                {
                    code = (long)response.StatusCode;
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                        headers[header.Key] = string.Join(", ", header.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                        headers[header.Key] = string.Join(", ", header.Value);
                    body = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token).ConfigureAwait(false);
                    if (code >= 400)
                    {
                        outcome = Result.ProtocolError;
                        failure = "HTTP/" + response.Version.ToString(2) + " " + code + " " + response.ReasonPhrase;
                    }
                    else
                        outcome = Result.Success;
                }
            }
            catch (OperationCanceledException)
            {
                outcome = Result.ConnectionError;
                failure = m_Aborted ? "Request aborted" : "Request timeout";
            }
            catch (HttpRequestException e)
            {
                outcome = Result.ConnectionError;
                failure = e.InnerException is System.Net.Sockets.SocketException && ((System.Net.Sockets.SocketException)e.InnerException).SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                outcome = Result.ConnectionError;
                failure = e.Message;
            }
            if (downloadHandler != null && outcome != Result.ConnectionError)
                downloadHandler.Complete(body);
            m_ResponseCode = code;
            m_ResponseHeaders = headers;
            m_Error = failure;
            m_Result = outcome;
            m_Done = true;
        }

        private HttpRequestMessage CreateMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            byte[] data = uploadHandler == null ? null : uploadHandler.data;
            string contentType = null;
            if (data != null)
            {
                message.Content = new ByteArrayContent(data);
                message.Content.Headers.Remove("Content-Type");
                contentType = uploadHandler.contentType ?? GetRequestHeader("Content-Type") ?? "application/octet-stream";
                message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            foreach (KeyValuePair<string, string> header in m_RequestHeaders)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase) && contentType != null)
                    continue;
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return message;
        }
    }
}
