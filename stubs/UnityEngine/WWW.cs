// Stand-in for Unity's WWW: a real HTTP GET through HttpClient, which follows http_proxy (engine not available here).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client_ = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> task_;
        readonly string url_;

        public WWW(string url)
        {
            url_ = url;
            task_ = Fetch(url);
        }

        static async Task<byte[]> Fetch(string url)
        {
            using (HttpResponseMessage r = await client_.GetAsync(url).ConfigureAwait(false))
            {
                r.EnsureSuccessStatusCode();
                return await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }
        }

        public string url { get { return url_; } }
        public bool isDone { get { return task_.IsCompleted; } }
        /// <summary>
        /// Goes straight from 0 to 1, while Unity's WWW reports fractional download progress in
        /// between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error
        {
            get
            {
                if (!task_.IsCompleted || task_.Status == TaskStatus.RanToCompletion) return null;
                Exception e = task_.Exception?.GetBaseException();
                return e != null ? e.Message : "Request cancelled";
            }
        }
        public byte[] bytes { get { return task_.Status == TaskStatus.RanToCompletion ? task_.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public void LoadImageIntoTexture(Texture2D tex) { } // nothing is drawn here
        /// <summary>
        /// Does nothing, while Unity's Dispose aborts an unfinished download.
        /// </summary>
        public void Dispose() { }
    }
}
