// Stand-in for the BestHTTP package (HTTP client used by Login.cs), written from the game's calls.
// Requests are sent with HttpClient on a background task; their callbacks are queued and run on the
// game thread by HTTPManager.OnUpdate(), which the engine's player loop calls once per step.
// The setting GAME_SERVER (environment variable, a base URL such as http://127.0.0.1:5080) replaces
// the scheme, host and port of every request; without it requests go out as written.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public enum HTTPRequestStates { Initial, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public string DataAsText { get; internal set; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
    }

    public class HTTPRequest
    {
        readonly Uri uri;
        readonly HTTPMethods method;
        readonly Action<HTTPRequest, HTTPResponse> callback;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, byte[]>> binaryFields = new List<KeyValuePair<string, byte[]>>();

        public HTTPRequest(Uri uri, Action<HTTPRequest, HTTPResponse> callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, Action<HTTPRequest, HTTPResponse> callback)
        {
            this.uri = uri;
            this.method = method;
            this.callback = callback;
        }

        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public Exception Exception { get; private set; }

        /// <summary>The body as bytes (used when no UploadStream is set).</summary>
        public byte[] RawData { get; set; }
        /// <summary>The body as a stream; it takes precedence over RawData and the form fields.</summary>
        public Stream UploadStream { get; set; }

        public void AddHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        /// <summary>A multipart form field, sent only when neither UploadStream nor RawData is set.</summary>
        public void AddBinaryData(string fieldName, byte[] content) => binaryFields.Add(new KeyValuePair<string, byte[]>(fieldName, content));

        public void Send()
        {
            State = HTTPRequestStates.Processing;
            Interlocked.Increment(ref HTTPManager.inFlight);
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    response = await HTTPManager.SendAsync(this);
                    State = HTTPRequestStates.Finished;
                }
                catch (TaskCanceledException e)
                {
                    Exception = e;
                    State = HTTPRequestStates.TimedOut;
                }
                catch (Exception e)
                {
                    Exception = e;
                    State = HTTPRequestStates.Error;
                }
                HTTPManager.finished.Enqueue(() => callback?.Invoke(this, response));
                Interlocked.Decrement(ref HTTPManager.inFlight);
            });
        }

        internal HttpRequestMessage BuildMessage()
        {
            var msg = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, HTTPManager.Redirect(uri));
            if (UploadStream != null)
                msg.Content = new StreamContent(UploadStream);
            else if (RawData != null)
                msg.Content = new ByteArrayContent(RawData);
            else if (binaryFields.Count > 0)
            {
                var form = new MultipartFormDataContent();
                foreach (var f in binaryFields)
                    form.Add(new ByteArrayContent(f.Value), f.Key, f.Key);
                msg.Content = form;
            }
            foreach (var h in headers)
            {
                if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    if (msg.Content == null) continue;
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else
                {
                    msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return msg;
        }
    }

    public static class HTTPManager
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        internal static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();
        internal static int inFlight;

        /// <summary>Requests sent whose answers have not arrived yet (their callbacks are not queued).</summary>
        public static int Pending => Volatile.Read(ref inFlight);

        /// <summary>Runs the callbacks of finished requests; call it on the game thread once per step.</summary>
        public static void OnUpdate()
        {
            while (finished.TryDequeue(out var action))
                action();
        }

        internal static Uri Redirect(Uri uri)
        {
            var server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server)) return uri;
            var target = new Uri(server);
            return new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
        }

        internal static async Task<HTTPResponse> SendAsync(HTTPRequest request)
        {
            using var msg = request.BuildMessage();
            using var res = await client.SendAsync(msg);
            return new HTTPResponse
            {
                StatusCode = (int)res.StatusCode,
                Message = res.ReasonPhrase,
                DataAsText = await res.Content.ReadAsStringAsync(),
            };
        }
    }
}
