// Stand-in for UnityEngine.WWW, WWWForm and Ping: the game's servers can't be had; local file:// URLs are read, every other
// download fails after one frame with an error; a ping answers from an address of this machine only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private bool m_Done;
        private string m_Error;
        private byte[] m_Bytes = new byte[0];
        private AssetBundle m_Bundle;
        private bool m_BundleLoaded;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            NetFrames.NextFrame(Finish);
        }

        private void Finish()
        {
            byte[] data = NetFrames.Fetch(m_Url, out m_Error);
            if (data != null) m_Bytes = data;
            m_Done = true;
        }

        // Nothing is ever cached here (Caching.IsVersionCached is false): this is a plain download.
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) => new WWW(url);

        public override bool keepWaiting => !m_Done;

        public string url => m_Url;
        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : 0f;
        public float uploadProgress => m_Done ? 1f : 0f;
        public int bytesDownloaded => m_Done ? m_Bytes.Length : 0;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];
        public string text => m_Done ? Encoding.UTF8.GetString(m_Bytes) : string.Empty;
        public Dictionary<string, string> responseHeaders => new Dictionary<string, string>();

        // Images are not decoded here: like Unity for data that is no image, an 8x8 placeholder texture.
        public Texture2D texture => new Texture2D(8, 8);
        public Texture2D textureNonReadable => texture;

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Done || m_Error != null) return null;
                if (!m_BundleLoaded)
                {
                    m_BundleLoaded = true;
                    m_Bundle = AssetBundle.LoadFromMemory(m_Bytes);
                }
                return m_Bundle;
            }
        }

        public void Dispose() { }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

        // Form URL encoding: letters, digits and -_.* kept, space as '+', anything else %XX of its bytes.
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return string.Empty;
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);

        public static string UnEscapeURL(string s, Encoding e)
        {
            if (string.IsNullOrEmpty(s)) return s;
            var bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < s.Length && IsHex(s[i + 1]) && IsHex(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(e.GetBytes(c.ToString()));
            }
            return e.GetString(bytes.ToArray());
        }

        private static bool IsHex(char c) => (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
    }

    public class WWWForm
    {
        private readonly List<string> m_Names = new List<string>();
        private readonly List<byte[]> m_Values = new List<byte[]>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_Types = new List<string>();
        private readonly string m_Boundary = "stand-in-boundary-" + Guid.NewGuid().ToString("N");
        private bool m_HasFiles;

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName);
            m_Values.Add(e.GetBytes(value ?? string.Empty));
            m_FileNames.Add(null);
            m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_HasFiles = true;
            m_Names.Add(fieldName);
            m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = m_HasFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (!m_HasFiles)
                {
                    var sb = new StringBuilder();
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) sb.Append('&');
                        sb.Append(WWW.EscapeURL(m_Names[i])).Append('=').Append(WWW.EscapeURL(Encoding.UTF8.GetString(m_Values[i])));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                for (int i = 0; i < m_Names.Count; i++)
                {
                    string head = "--" + m_Boundary + "\r\nContent-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\""
                        + (m_FileNames[i] != null ? "; filename=\"" + m_FileNames[i] + "\"" : string.Empty) + "\r\n\r\n";
                    byte[] hb = Encoding.UTF8.GetBytes(head);
                    ms.Write(hb, 0, hb.Length);
                    ms.Write(m_Values[i], 0, m_Values[i].Length);
                    ms.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] end = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
                ms.Write(end, 0, end.Length);
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// A ping to an address of this machine (loopback or one of its interfaces) comes back on the next frame; one to any
    /// other address never does (isDone stays false, time -1). No packet is sent.
    /// </summary>
    public sealed class Ping
    {
        private readonly int m_Frame;
        private readonly bool m_Local;

        public Ping(string address)
        {
            ip = address;
            m_Frame = Time.frameCount;
            m_Local = IsThisMachine(address);
        }

        public string ip { get; }
        public bool isDone => m_Local && Time.frameCount > m_Frame;
        public int time => isDone ? 0 : -1;

        public void DestroyPing() { }

        private static bool IsThisMachine(string address)
        {
            System.Net.IPAddress parsed;
            if (!System.Net.IPAddress.TryParse(address, out parsed))
            {
                return false;
            }
            if (System.Net.IPAddress.IsLoopback(parsed))
            {
                return true;
            }
            foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var unicast in nic.GetIPProperties().UnicastAddresses)
                {
                    if (unicast.Address.Equals(parsed))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
