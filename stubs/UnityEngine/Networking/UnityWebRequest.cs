// Stand-in for UnityEngine.Networking.UnityWebRequest & co: the game's servers can't be had; file:// URLs are read, other requests end after one frame with a connection error.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest() { method = kHttpVerbGET; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWW.EscapeURL(postData ?? string.Empty))));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }

        public string url { get; set; }
        public string method { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            NetFrames.NextFrame(Finish);
            return m_Operation;
        }

        /// <summary>
        /// The request's method and upload body play no part here: a POST is read like a GET, and
        /// uploadedBytes reports the body's length though nothing is sent, unlike Unity, which
        /// sends the method and body to the server.
        /// </summary>
        private void Finish()
        {
            if (isDone) return;
            byte[] data = NetFrames.Fetch(url, out string err);
            if (data != null)
            {
                result = Result.Success;
                responseCode = 200;
                downloadedBytes = (ulong)data.Length;
                uploadedBytes = (ulong)(uploadHandler?.data?.Length ?? 0);
                downloadHandler?.Receive(data);
            }
            else
            {
                result = Result.ConnectionError;
                error = err;
                downloadHandler?.Receive(null);
            }
            isDone = true;
            m_Operation.Complete();
        }

        public void Abort()
        {
            if (isDone || m_Operation == null) return;
            result = Result.ConnectionError;
            error = "Request aborted";
            isDone = true;
            m_Operation.Complete();
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }

    public class DownloadHandler : IDisposable
    {
        private byte[] m_Data;

        public bool isDone { get; private set; }
        public byte[] data => GetData();

        protected virtual byte[] GetData() => m_Data;

        // The request's end: its body (null when it failed).
        internal virtual void Receive(byte[] body)
        {
            m_Data = body;
            isDone = true;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }


    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
            contentType = "application/octet-stream";
        }
    }
}
