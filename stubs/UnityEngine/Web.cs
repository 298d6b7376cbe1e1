// Engine stand-in (not Unity): WWW and WWWForm over real HTTP. With STANDIN_SERVER set (http://127.0.0.1:PORT)
// every request goes there instead of the host that the code names, path and query kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>src/ imports the namespace and uses nothing in it.</summary>
    internal static class Unused { }
}

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        internal byte[] Encode()
        {
            return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? string.Empty))));
        }
    }

    public class WWW : IWaitable
    {
        /// <summary>
        /// Requests here fail after 30 seconds, while Unity's WWW sets no timeout of its own.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<KeyValuePair<Task, DateTime>> pending = new List<KeyValuePair<Task, DateTime>>();
        byte[] body;
        volatile bool done;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form)
            : this(url, form.Encode(), new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" }) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var task = Send(Redirect(url), postData, headers ?? new Dictionary<string, string>());
            lock (pending) pending.Add(new KeyValuePair<Task, DateTime>(task, DateTime.UtcNow));
        }

        internal static string Redirect(string url)
        {
            var server = Environment.GetEnvironmentVariable("STANDIN_SERVER");
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out var uri)) return url;
            return server.TrimEnd('/') + uri.PathAndQuery;
        }

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData is null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData is not null)
                {
                    request.Content = new ByteArrayContent(postData);
                    foreach (var h in headers.Where(h => h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                foreach (var h in headers.Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var response = await client.SendAsync(request).ConfigureAwait(false);
                body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
                body = new byte[0];
            }
            finally { done = true; }
        }

        /// <summary>
        /// Waits for the requests in flight, each up to three seconds after it started, so that a test's game time
        /// does not outrun the network; a request that the server leaves unanswered then times out in game time.
        /// </summary>
        internal static void WaitForPending()
        {
            KeyValuePair<Task, DateTime>[] tasks;
            lock (pending) { pending.RemoveAll(t => t.Key.IsCompleted); tasks = pending.ToArray(); }
            foreach (var t in tasks)
            {
                var left = t.Value.AddSeconds(3) - DateTime.UtcNow;
                if (left > TimeSpan.Zero) t.Key.Wait(left);
            }
        }

        public bool isDone { get { return done; } }
        public string error { get; private set; }
        public byte[] bytes { get { return done ? body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        bool IWaitable.Done { get { return done; } }
    }
}
