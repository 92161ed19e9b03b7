// Stand-in for the Unity engine: WWW and WWWForm (HTTP requests with HttpClient, started when made).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>GET, or POST when postData is given; a coroutine yielding it resumes once done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        string errorText, body;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Task.Run(() => Send(url, postData, headers));
        }

        /// <summary>null on a 2xx answer, else e.g. "404 Not Found" or the failure's message.</summary>
        public string error => done ? errorText : null;
        public string text => done ? body ?? "" : "";
        public override bool keepWaiting => !done;

        /// <summary>The request's own objects are released when it ends, so nothing is left to free here.</summary>
        public void Dispose() { }

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                using var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        else
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using HttpResponseMessage response = await client.SendAsync(request);
                body = Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync());
                int code = (int)response.StatusCode;
                errorText = code >= 200 && code < 300 ? null : code + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                errorText = e.Message;
            }
            finally { done = true; }
        }
    }

    /// <summary>Fields sent as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }
}
