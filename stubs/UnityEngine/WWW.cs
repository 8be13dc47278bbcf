// Stand-in for Unity's WWW: a real HTTP GET through HttpClient; with no server it ends with its error set.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> request;
        public WWW(string url)
        {
            this.url = url;
            request = client.GetStringAsync(url);
        }
        public string url { get; }
        public bool isDone => request.IsCompleted;
        public string text => request.IsCompletedSuccessfully ? request.Result : "";
        public string error => request.IsFaulted ? request.Exception.GetBaseException().Message : null;
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    // Named by a using directive only; the app loads no scene by name.
    public static class SceneManager { }
}

namespace UnityEngine.Assertions.Must
{
    // Named by a using directive only.
    public static class MustExtensions { }
}
