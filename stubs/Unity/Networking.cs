// Stand-in for UnityEngine.Networking (Unity engine): UnityWebRequest doing real HTTP GETs, polled from coroutines.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();
        static int inFlight;
        internal static int InFlight { get { return Volatile.Read(ref inFlight); } }

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        bool done;
        volatile bool aborted;
        UnityWebRequestAsyncOperation operation;

        public string url { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return done; } }

        [Obsolete("UnityWebRequest.isNetworkError is deprecated. Use (UnityWebRequest.result == UnityWebRequest.Result.ConnectionError) instead.")]
        public bool isNetworkError { get { return result == Result.ConnectionError; } }

        [Obsolete("UnityWebRequest.isHttpError is deprecated. Use (UnityWebRequest.result == UnityWebRequest.Result.ProtocolError) instead.")]
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() };
        }

        // Form encoding: space becomes '+'.
        public static string EscapeURL(string s) { return s is null ? null : WebUtility.UrlEncode(s); }

        public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Calling this a second time returns the same operation in this stub; Unity instead
            // throws an InvalidOperationException, because a request can only be sent once.
            if (operation is not null) return operation;
            operation = new UnityWebRequestAsyncOperation(this);
            Interlocked.Increment(ref inFlight);
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            string target = Resolve(url);
            Task.Run(() => Run(target));
            return operation;
        }

        // No scheme: http:// as Unity assumes. With $WEB_SERVICES_URL set, the services'
        // https://HOST/PATH?Q goes to $WEB_SERVICES_URL/HOST/PATH?Q; any other address is used as it is.
        static string Resolve(string url)
        {
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            if (scheme < 0) return "http://" + url;
            string services = Environment.GetEnvironmentVariable("WEB_SERVICES_URL");
            if (string.IsNullOrEmpty(services) || !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) return url;
            return services.TrimEnd('/') + "/" + url.Substring(scheme + 3);
        }

        // The answer is fetched on a worker thread; result, error, text and isDone are set later, on
        // the main thread between frames (CompleteFinished), as Unity completes a request.
        async Task Run(string target)
        {
            Result answer;
            string message = null;
            byte[] body = null;
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, target))
                {
                    foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (var response = await http.SendAsync(request, cancel.Token).ConfigureAwait(false))
                    {
                        body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                        long responseCode = (long)response.StatusCode;
                        if (responseCode >= 400)
                        {
                            answer = Result.ProtocolError;
                            message = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                        else
                        {
                            answer = Result.Success;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                answer = Result.ConnectionError;
                message = aborted ? "Request aborted" : "Request timeout";
            }
            catch (HttpRequestException e)
            {
                answer = Result.ConnectionError;
                message = e.HttpRequestError == HttpRequestError.NameResolutionError
                    ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                answer = Result.ConnectionError;
                message = e is UriFormatException || e is InvalidOperationException ? "Cannot resolve destination host" : "Unknown Error";
            }
            finished.Enqueue(() =>
            {
                result = answer;
                error = message;
                if (downloadHandler is not null) downloadHandler.data = body;
                done = true;
            });
            Interlocked.Decrement(ref inFlight);
        }

        internal static void CompleteFinished()
        {
            while (finished.TryDequeue(out Action complete)) complete();
        }

        public void Dispose()
        {
            if (operation is null || done) return;
            aborted = true;
            cancel.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public override bool isDone { get { return webRequest.isDone; } }
        /// <summary>
        /// Progress here is only 0 until the request completes and then 1. Unity reports fractional
        /// progress between 0 and 1 while the response is downloading.
        /// </summary>
        public override float progress { get { return webRequest.isDone ? 1f : 0f; } }
    }

    public class DownloadHandler
    {
        internal byte[] data;

        // The body as UTF-8 text, also for 4xx/5xx answers.
        public virtual string text { get { return data is null ? "" : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        // Width and height from the PNG header; any other body gives a 2x2 texture.
        public Texture2D texture
        {
            get
            {
                if (data is null) return null;
                bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G'
                    && data[12] == (byte)'I' && data[13] == (byte)'H' && data[14] == (byte)'D' && data[15] == (byte)'R';
                return png ? new Texture2D(ReadInt(16), ReadInt(20)) : new Texture2D(2, 2);
            }
        }

        int ReadInt(int at) { return (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3]; }

        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
