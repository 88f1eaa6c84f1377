// Stand-in for the Unity engine: WWW and WWWForm, real HTTP. A request for one of the game's own server
// hosts (*.example) goes to the address in the environment variable GAME_SERVER (the server stand-in on
// this machine); without it, or for any other host, it fails as an unreachable server does. The request
// completes before the constructor returns, so a coroutine that yields it resumes on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        public string url { get; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public bool isDone => true;
        public override bool keepWaiting => false;

        public WWW(string url) : this(url, (byte[])null, "application/octet-stream") { }
        public WWW(string url, WWWForm form) : this(url, form.data, "application/x-www-form-urlencoded") { }
        public WWW(string url, byte[] postData) : this(url, postData, "application/octet-stream") { }

        WWW(string url, byte[] postData, string contentType)
        {
            this.url = url;
            var target = Redirect(url);
            Engine.Write("[www] " + (postData == null ? "GET " : "POST ") + url + (target == null ? " -> unreachable" : " -> " + target));
            if (target == null)
            {
                error = "Cannot resolve destination host";
                return;
            }
            try
            {
                HttpResponseMessage response;
                if (postData == null) response = client.GetAsync(target).GetAwaiter().GetResult();
                else
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
                    response = client.PostAsync(target, content).GetAwaiter().GetResult();
                }
                bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        /// <summary>The address on the server stand-in for a game host, else null.</summary>
        static string Redirect(string url)
        {
            var server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.Host.EndsWith(".example")) return null;
            return server.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
        }

        /// <summary>A blank texture with the size that a PNG header gives (8 by 8 for anything else, as Unity does).</summary>
        public Texture2D texture
        {
            get
            {
                bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
                return png ? new Texture2D(BigEndian(16), BigEndian(20)) : new Texture2D(8, 8);
            }
        }

        int BigEndian(int at) => bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public void Dispose() { }
    }
}
