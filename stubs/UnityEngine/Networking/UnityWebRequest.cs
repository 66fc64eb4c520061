// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP GET and form POST requests made with
// HttpClient; Send returns an operation that is done when the response body has been read.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();

        readonly string method;
        readonly byte[] body;
        Task exchange;

        UnityWebRequest(string url, string method, byte[] body)
        {
            this.url = url;
            this.method = method;
            this.body = body;
        }

        public string url { get; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        // Set when the request could not be made or answered (not for HTTP error statuses).
        internal string NetworkError { get; private set; }

        internal long ResponseCode { get; private set; }

        internal string ReasonPhrase { get; private set; }

        internal bool IsFinished => exchange != null && exchange.IsCompleted;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", null);
        }

        // Posts the form as application/x-www-form-urlencoded.
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST", formData.data);
        }

        public AsyncOperation Send()
        {
            // A second Send reuses the running exchange; Unity's UnityWebRequest can only be sent
            // once and throws if sent again.
            if (exchange == null)
                exchange = Task.Run(Exchange);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Exchange()
        {
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), new Uri(url)))
                {
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    using (HttpResponseMessage response = await client.SendAsync(message).ConfigureAwait(false))
                    {
                        byte[] received = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        ResponseCode = (long)response.StatusCode;
                        ReasonPhrase = response.ReasonPhrase;
                        downloadHandler.SetData(received);
                    }
                }
            }
            catch (Exception e)
            {
                // The error text is the .NET exception message, not Unity's own wording.
                NetworkError = e.Message;
            }
        }
    }
}
