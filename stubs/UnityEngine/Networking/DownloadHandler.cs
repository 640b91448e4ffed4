// Stand-in for the Unity engine (networking): DownloadHandler, where a response body goes.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private byte[] m_Data;

        public bool isDone { get; private set; }

        public byte[] data { get { return GetData(); } }

        public string text { get { return GetText(); } }

        protected virtual byte[] GetData()
        {
            return m_Data;
        }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        }

        // Called once with the whole body when the response has been read.
        internal void Complete(byte[] body)
        {
            m_Data = body ?? new byte[0];
            isDone = true;
        }

        public virtual void Dispose()
        {
        }
    }
}
