// Stand-in for the Unity engine (UnityEngine.WWW, WWWForm): real HTTP requests through HttpClient, waitable from coroutines.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in _fields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    /// <summary>
    /// The request starts at once; the stand-in's frame loop waits (in real time, up to a bound) for requests in flight,
    /// so that the stand-in's fast clock does not run past the network.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly List<WWW> InFlight = new List<WWW>();
        private readonly Task _task;
        private byte[] _bytes = Array.Empty<byte>();
        private string _error;
        private volatile bool _done;

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                _error = "Malformed URL: " + url;
                _done = true;
                _task = Task.CompletedTask;
                return;
            }
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            // each request on its own connection, as the engine's: a server restarted on the same port is met afresh
            request.Headers.ConnectionClose = true;
            string contentType = "application/x-www-form-urlencoded";
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = h.Value;
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
            }
            if (request.Content != null)
            {
                request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            lock (InFlight)
            {
                InFlight.Add(this);
            }
            _task = Run(request);
        }

        /// <summary>A finished answer given by a stand-in service, without the network.</summary>
        internal WWW(string url, string answer, string error)
        {
            this.url = url;
            _bytes = Encoding.UTF8.GetBytes(answer ?? "");
            _error = error;
            _done = true;
            _task = Task.CompletedTask;
        }

        private async Task Run(HttpRequestMessage request)
        {
            try
            {
                using HttpResponseMessage response = await Client.SendAsync(request).ConfigureAwait(false);
                _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                _error = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                _done = true;
                lock (InFlight)
                {
                    InFlight.Remove(this);
                }
            }
        }

        /// <summary>Waits (real time, up to maxSeconds) for the requests in flight.</summary>
        internal static void WaitInFlight(double maxSeconds)
        {
            Task[] tasks;
            lock (InFlight)
            {
                tasks = InFlight.ConvertAll(w => w._task).ToArray();
            }
            if (tasks.Length > 0)
            {
                Task.WaitAll(tasks, TimeSpan.FromSeconds(maxSeconds));
            }
        }

        public string url { get; }

        public bool isDone
        {
            get { return _done; }
        }

        public float progress
        {
            // Progress here is only 0 before the request finishes and 1 after, unlike Unity, which
            // reports the download's fraction as it goes.
            get { return _done ? 1f : 0f; }
        }

        public string error
        {
            get { return _done ? _error : null; }
        }

        public byte[] bytes
        {
            get { return _done ? _bytes : Array.Empty<byte>(); }
        }

        public string text
        {
            get { return _done ? Encoding.UTF8.GetString(_bytes) : ""; }
        }

        public override bool keepWaiting
        {
            get { return !_done; }
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where disposing a WWW aborts the
        /// request and frees its resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
