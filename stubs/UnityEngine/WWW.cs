// Stand-in of the Unity engine (UnityEngine): WWW, real HTTP done at once in the constructor (so frame-driven runs repeat), and EscapeURL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Runs the whole HTTP request synchronously inside the constructor, with a 15-second timeout,
    /// unlike Unity's WWW, which downloads in the background. Because of this, isDone and progress
    /// are fixed at true and 1. Dispose has an empty body here, whereas Unity's disposes of the
    /// request.
    /// </summary>
    public class WWW : IDisposable
    {
        const int TimeoutMs = 15000;

        public string url { get; }
        public bool isDone => true;
        public float progress => 1f;
        /// null on success; else the HTTP status ("404 Not Found") or the connection failure.
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        /// GET.
        public WWW(string url) : this(url, null, null) { }

        /// POST of postData with the given headers (GET when postData is null).
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = request.ReadWriteTimeout = TimeoutMs;
                if (postData != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    foreach (var h in headers ?? new Dictionary<string, string>())
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = h.Value;
                        else if (string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) request.UserAgent = h.Value;
                        else if (string.Equals(h.Key, "Accept", StringComparison.OrdinalIgnoreCase)) request.Accept = h.Value;
                        else if (!string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) request.Headers[h.Key] = h.Value;
                    }
                    request.ContentLength = postData.Length;
                    using (var body = request.GetRequestStream()) body.Write(postData, 0, postData.Length);
                }
                using (var response = (HttpWebResponse)request.GetResponse()) bytes = Read(response);
            }
            catch (WebException e) when (e.Response is HttpWebResponse r)
            {
                using (r) { bytes = Read(r); error = (int)r.StatusCode + " " + r.StatusDescription; }
            }
            catch (Exception e) { error = e.Message; }
        }

        static byte[] Read(WebResponse response)
        {
            using (var s = response.GetResponseStream())
            using (var m = new MemoryStream()) { s.CopyTo(m); return m.ToArray(); }
        }

        public void Dispose() { }

        const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        /// Percent-encodes as Unity does: UTF-8 bytes, space as '+'.
        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                if (b == ' ') sb.Append('+');
                else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("X2"));
                else sb.Append((char)b);
            }
            return sb.ToString();
        }
    }
}
