// Stand-in for UnityGameFramework.Runtime's web request component and its events (real HTTP POST), headless.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using GameFramework;
using GameFramework.Event;

namespace UnityGameFramework.Runtime
{
    public sealed class WebRequestSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestSuccessEventArgs).GetHashCode();
        private byte[] m_Bytes;

        public override int Id => EventId;
        public int SerialId { get; private set; }
        public string WebRequestUri { get; private set; }
        public object UserData { get; private set; }
        public byte[] GetWebResponseBytes() => m_Bytes;

        public static WebRequestSuccessEventArgs Create(int serialId, string webRequestUri, byte[] webResponseBytes, object userData)
        {
            var e = ReferencePool.Acquire<WebRequestSuccessEventArgs>();
            e.SerialId = serialId; e.WebRequestUri = webRequestUri; e.m_Bytes = webResponseBytes; e.UserData = userData;
            return e;
        }

        public override void Clear()
        {
            SerialId = 0; WebRequestUri = null; m_Bytes = null; UserData = null;
        }
    }

    public sealed class WebRequestFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestFailureEventArgs).GetHashCode();

        public override int Id => EventId;
        public int SerialId { get; private set; }
        public string WebRequestUri { get; private set; }
        public string ErrorMessage { get; private set; }
        public object UserData { get; private set; }

        public static WebRequestFailureEventArgs Create(int serialId, string webRequestUri, string errorMessage, object userData)
        {
            var e = ReferencePool.Acquire<WebRequestFailureEventArgs>();
            e.SerialId = serialId; e.WebRequestUri = webRequestUri; e.ErrorMessage = errorMessage; e.UserData = userData;
            return e;
        }

        public override void Clear()
        {
            SerialId = 0; WebRequestUri = null; ErrorMessage = null; UserData = null;
        }
    }

    public sealed class WebRequestComponent : GameFrameworkComponent
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);
        private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, ConnectTimeout = Timeout }) { Timeout = Timeout };

        private sealed class Pending
        {
            public int SerialId;
            public string Uri;
            public object UserData;
            public Task<(byte[] Bytes, string Error)> Task;
        }

        private readonly List<Pending> m_Pending = new List<Pending>();
        private int m_Serial;

        public int AddWebRequest(string webRequestUri, byte[] postData, object userData)
        {
            var p = new Pending { SerialId = ++m_Serial, Uri = webRequestUri, UserData = userData };
            // This is always a POST with a JSON content type, and a null postData is sent as an
            // empty body. UGF sends a GET when there is no post data.
            p.Task = Task.Run(() => Post(webRequestUri, postData));
            m_Pending.Add(p);
            return p.SerialId;
        }

        // Runs on a worker: the body bytes on 2xx, else an error message.
        private static async Task<(byte[], string)> Post(string uri, byte[] postData)
        {
            try
            {
                using var content = new ByteArrayContent(postData ?? Array.Empty<byte>());
                content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json; charset=utf-8");
                using HttpResponseMessage response = await s_Client.PostAsync(uri, content).ConfigureAwait(false);
                byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return response.IsSuccessStatusCode ? (bytes, null) : (null, "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (TaskCanceledException) { return (null, "Request timeout"); }
            catch (Exception e) { return (null, e.Message); }
        }

        // Finishes the pending requests in the order they were added and fires their events.
        private void Update()
        {
            if (m_Pending.Count == 0) return;
            Pending[] now = m_Pending.ToArray();
            m_Pending.Clear();
            EventComponent events = GameEntry.GetComponent<EventComponent>();
            foreach (Pending p in now)
            {
                (byte[] bytes, string error) = p.Task.Wait(Timeout) ? p.Task.Result : (null, "Request timeout");
                GameEventArgs e = error == null
                    ? WebRequestSuccessEventArgs.Create(p.SerialId, p.Uri, bytes, p.UserData)
                    : WebRequestFailureEventArgs.Create(p.SerialId, p.Uri, error, p.UserData);
                if (events != null) events.Fire(this, e);
                else Log.Warning("Web request '{0}' finished with no event component.", p.Uri);
            }
        }
    }
}
