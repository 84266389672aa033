// Stands in for Unity's UnityWebRequest: a real HTTP GET on a background task, with its timeout.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly Task task;
        internal UnityWebRequestAsyncOperation(Task task) { this.task = task; }
        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new() { Timeout = Timeout.InfiniteTimeSpan };
        readonly string uri;
        readonly CancellationTokenSource cancel = new();

        UnityWebRequest(string uri) { this.uri = uri; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        /// <summary>Seconds; 0 waits without limit.</summary>
        public int timeout { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Unity's UnityWebRequest throws if sent a second time; this stub starts another
            // request on each call, sharing one cancellation source.
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            return new UnityWebRequestAsyncOperation(Task.Run(Send));
        }

        async Task Send()
        {
            try
            {
                using var response = await client.GetAsync(uri, cancel.Token);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                if (response.IsSuccessStatusCode) result = Result.Success;
                else
                {
                    result = Result.ProtocolError;
                    error = $"HTTP/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (OperationCanceledException) { result = Result.ConnectionError; error = "Request timeout"; }
            catch (Exception e) { result = Result.ConnectionError; error = e.Message; }
        }

        /// <summary>Abandons a request still in progress.</summary>
        public void Dispose() => cancel.Cancel();
    }
}
