// Stand-in for UnityEngine.Networking (Unity engine): UnityWebRequest doing real HTTP GETs, polled from coroutines.
using System;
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
        static int inFlight;
        internal static int InFlight { get { return Volatile.Read(ref inFlight); } }

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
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
            if (operation is not null) return operation;
            operation = new UnityWebRequestAsyncOperation(this);
            Interlocked.Increment(ref inFlight);
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            string target = Resolve(url);
            Task.Run(() => Run(target));
            return operation;
        }

        // No scheme: http:// as Unity assumes (not rewritten). With $WEB_SERVICES_URL set,
        // http(s)://HOST/PATH?Q goes to $WEB_SERVICES_URL/HOST/PATH?Q.
        static string Resolve(string url)
        {
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            if (scheme < 0) return "http://" + url;
            string services = Environment.GetEnvironmentVariable("WEB_SERVICES_URL");
            if (string.IsNullOrEmpty(services)) return url;
            if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                return services.TrimEnd('/') + "/" + url.Substring(scheme + 3);
            return url;
        }

        async Task Run(string target)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, target))
                {
                    foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (var response = await http.SendAsync(request, cancel.Token).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                        long responseCode = (long)response.StatusCode;
                        if (downloadHandler is not null) downloadHandler.data = body;
                        if (responseCode >= 400)
                        {
                            result = Result.ProtocolError;
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                        else
                        {
                            result = Result.Success;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = aborted ? "Request aborted" : "Request timeout";
            }
            catch (HttpRequestException e)
            {
                result = Result.ConnectionError;
                error = e.HttpRequestError == HttpRequestError.NameResolutionError
                    ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e is UriFormatException || e is InvalidOperationException ? "Cannot resolve destination host" : "Unknown Error";
            }
            finally
            {
                done = true;
                Interlocked.Decrement(ref inFlight);
            }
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
