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
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<Task> pending = new List<Task>();
        byte[] body;
        volatile bool done;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form)
            : this(url, form.Encode(), new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" }) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var task = Send(Redirect(url), postData, headers ?? new Dictionary<string, string>());
            lock (pending) pending.Add(task);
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

        /// <summary>Waits (up to ten seconds) for the requests in flight, so that a test's game time does not outrun them.</summary>
        internal static void WaitForPending()
        {
            Task[] tasks;
            lock (pending) { pending.RemoveAll(t => t.IsCompleted); tasks = pending.ToArray(); }
            if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(10));
        }

        public bool isDone { get { return done; } }
        public string error { get; private set; }
        public byte[] bytes { get { return done ? body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        bool IWaitable.Done { get { return done; } }
    }
}
