// Stand-in for Unity's UnityEngine.Networking web request (a real HTTP GET on a background task).
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Finish() => SetDone();
    }

    public class UnityWebRequest : IDisposable
    {
        // Stand-in only: maps a requested URL to the one actually fetched (tests point it at a local server).
        public static Func<string, string> UrlMap = url => url;

        private readonly string _url;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private Task<string> _task;
        private UnityWebRequestAsyncOperation _operation;

        private UnityWebRequest(string url)
        {
            _url = url;
        }

        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(UrlMap(uri));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _operation = new UnityWebRequestAsyncOperation();
            _task = Task.Run(() => Fetch(_url, _cancel.Token));
            Engine.Later(Poll);
            return _operation;
        }

        // Gives the error text, or null on success.
        private static async Task<string> Fetch(string url, CancellationToken token)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                using (HttpResponseMessage response = await client.GetAsync(url, token))
                {
                    return response.IsSuccessStatusCode
                        ? null
                        : $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e)
            {
                return e is TaskCanceledException ? "Request timeout" : e.Message;
            }
        }

        // The result is taken on the frame loop's thread, at the start of the first frame after it arrived.
        private void Poll()
        {
            if (!_task.IsCompleted)
            {
                Engine.Later(Poll);
                return;
            }
            error = _task.Result;
            _operation.Finish();
        }

        public void Dispose() => _cancel.Cancel();
    }
}
