// Stand-in of Android.Webkit (a web view that follows the redirects of loopback pages and tells its client; other addresses are never fetched) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    [Register("android/webkit/WebSettings", DoNotGenerateAcw = true)]
    public class WebSettings : Java.Lang.Object
    {
        /// <summary>
        /// No page script ever runs in this stub, so this switch changes nothing here, while on
        /// Android it turns JavaScript on.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }

        public bool SaveFormData { get; set; } = true;

        public bool SavePassword { get; set; } = true;
    }

    [Register("android/webkit/WebViewClient", DoNotGenerateAcw = true)]
    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Timeout = -8,
    }

    [Register("android/webkit/WebChromeClient", DoNotGenerateAcw = true)]
    public class WebChromeClient : Java.Lang.Object
    {
    }

    [Register("android/webkit/CookieManager", DoNotGenerateAcw = true)]
    public sealed class CookieManager : Java.Lang.Object
    {
        CookieManager()
        {
        }

        public static CookieManager Instance { get; } = new CookieManager();

        internal CookieContainer Cookies { get; private set; } = new CookieContainer();

        public void RemoveAllCookie()
        {
            Cookies = new CookieContainer();
        }
    }

    [Register("android/webkit/WebView", DoNotGenerateAcw = true)]
    public class WebView : ViewGroup
    {
        WebViewClient client = new WebViewClient();
        int loadGeneration;

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public string Title { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client ?? new WebViewClient();
        }

        /// <summary>
        /// The chrome client is dropped, so it never gets the progress, title or dialog calls that
        /// Android's WebView makes to it.
        /// </summary>
        public void SetWebChromeClient(WebChromeClient client)
        {
        }

        // Fetches a loopback page off the UI thread (other URLs only get the two calls); each URL of the redirect chain gets OnPageStarted, the last one OnPageFinished.
        public void LoadUrl(string url)
        {
            int generation = ++loadGeneration;
            Device.Post(() => Start(url, generation));
        }

        void Start(string url, int generation)
        {
            if (generation != loadGeneration)
            {
                return;
            }
            Url = url;
            client.OnPageStarted(this, url, null);
            Task.Run(() => Fetch(url)).ContinueWith(t => Device.Post(() => Arrived(url, generation, t)));
        }

        void Arrived(string url, int generation, Task<Tuple<string, string>> fetch)
        {
            if (generation != loadGeneration)
            {
                return;
            }
            if (fetch.IsFaulted)
            {
                // Any failure, a timeout included, is reported as Connect, whereas Android passes
                // the code that fits, such as Timeout or HostLookup.
                client.OnReceivedError(this, ClientError.Connect, fetch.Exception.GetBaseException().Message, url);
                client.OnPageFinished(this, url);
                return;
            }
            var next = fetch.Result.Item1;
            if (next != null)
            {
                if (!client.ShouldOverrideUrlLoading(this, next))
                {
                    Start(next, generation);
                }
                return;
            }
            Title = fetch.Result.Item2;
            client.OnPageFinished(this, url);
        }

        // (redirect target or null, page title)
        static async Task<Tuple<string, string>> Fetch(string url)
        {
            var uri = new System.Uri(url);
            if (uri.Scheme != "http" && uri.Scheme != "https" || !uri.IsLoopback)
            {
                // A page that is not fetched finishes normally, with its URL as the title and no
                // error.
                return Tuple.Create<string, string>(null, url);
            }
            var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = CookieManager.Instance.Cookies };
            using (var http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) })
            using (var response = await http.GetAsync(uri))
            {
                int code = (int)response.StatusCode;
                if (code >= 300 && code < 400 && response.Headers.Location != null)
                {
                    return Tuple.Create<string, string>(new System.Uri(uri, response.Headers.Location).ToString(), null);
                }
                var body = await response.Content.ReadAsStringAsync();
                int start = body.IndexOf("<title>", StringComparison.OrdinalIgnoreCase);
                int end = start < 0 ? -1 : body.IndexOf("</title>", start, StringComparison.OrdinalIgnoreCase);
                var title = end > start ? WebUtility.HtmlDecode(body.Substring(start + 7, end - start - 7).Trim()) : url;
                return Tuple.Create<string, string>(null, title);
            }
        }
    }
}
