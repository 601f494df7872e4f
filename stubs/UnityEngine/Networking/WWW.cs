// Stand-in for UnityEngine.WWW and Ping: the game's servers can't be had; local file:// URLs are read, every other
// download fails after one frame with an error; a ping answers from an address of this machine only.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private bool m_Done;
        private string m_Error;
        private byte[] m_Bytes = new byte[0];

        public WWW(string url) : this(url, (byte[])null, null) { }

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

        public override bool keepWaiting => !m_Done;

        public bool isDone => m_Done;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];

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
        // The round trip in milliseconds once answered, -1 until then.
        public int time => isDone ? 0 : -1;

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
