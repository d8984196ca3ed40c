// Stand-in for Unity's WWW: a real HTTP GET/POST (System.Net.Http) in the background, file:// read from disk; `yield return www` waits for it.
// While a request runs, frames take their real time (see Engine.Frame), so the game's time-outs are real seconds.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient _client = new HttpClient();

        internal static int s_Pending;
        volatile bool _isDone;
        byte[] _bytes = new byte[0];
        Texture2D _texture;

        public string url { get; private set; }
        public bool isDone { get { return _isDone; } }
        public string error { get; private set; }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }

        public Texture2D texture
        {
            get
            {
                if (_texture == null) { _texture = new Texture2D(2, 2); _texture.LoadImage(_bytes); }
                return _texture;
            }
        }

        public override bool keepWaiting { get { return !_isDone; } }

        public WWW(string url) : this(url, null) { }

        // With post data the request is a POST, form-encoded as Unity sends it; without, a GET.
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            System.Threading.Interlocked.Increment(ref s_Pending);
            Task.Run(() => Fetch(postData));
        }

        async Task Fetch(byte[] postData)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                    _bytes = File.ReadAllBytes(uri.LocalPath);
                else
                {
                    HttpResponseMessage response;
                    if (postData == null)
                        response = await _client.GetAsync(uri);
                    else
                    {
                        var content = new ByteArrayContent(postData);
                        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                        response = await _client.PostAsync(uri, content);
                    }
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            _isDone = true;
            System.Threading.Interlocked.Decrement(ref s_Pending);
        }

        // Nothing native is held here.
        public void Dispose() { }

        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
    }
}
