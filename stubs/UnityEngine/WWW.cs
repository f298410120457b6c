// Stand-in for the Unity engine's WWW downloader; not the real engine. It really reads file:// urls
// from disk and http:// / https:// urls over the network, on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Every property reads mDone, which Fetch sets only after it has stored the bytes or the
    /// error, so a caller that sees isDone true also sees that result. progress here jumps from 0
    /// to 1, unlike Unity, which reports fractional download progress.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient sClient = new HttpClient();

        private readonly CancellationTokenSource mCancel = new CancellationTokenSource();
        private volatile bool mDone;
        private volatile string mError;
        private volatile byte[] mBytes;

        public bool isDone { get { return mDone; } }
        public float progress { get { return mDone ? 1f : 0f; } }
        /// <summary>Null when the read succeeded (or is not done yet).</summary>
        public string error { get { return mDone ? mError : null; } }
        public byte[] bytes { get { return mDone ? mBytes ?? new byte[0] : null; } }
        public override bool keepWaiting { get { return !mDone; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                if (b == null) return null;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>A new blank texture when the read succeeded, else null.</summary>
        public Texture2D texture
        {
            get
            {
                if (!mDone || mError != null) return null;
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(mBytes);
                return tex;
            }
        }

        public WWW(string url)
        {
            Task.Run(() => Fetch(url));
        }

        private async Task Fetch(string url)
        {
            try {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
                    string path = url.Substring("file://".Length);
                    if (File.Exists(path)) mBytes = File.ReadAllBytes(path);
                    else mError = "404 Not Found";
                } else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                        || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
                    using (HttpResponseMessage response = await sClient.GetAsync(url, mCancel.Token)) {
                        string status = (int)response.StatusCode + " " + response.ReasonPhrase;
                        mBytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) mError = status;
                    }
                } else {
                    mError = "Unsupported URL: " + url;
                }
            } catch (Exception e) {
                mError = e.Message;
            }
            mDone = true;
        }
    }
}
