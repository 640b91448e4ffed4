// Stand-in for the Unity engine (networking): UploadHandler, the body of a request.
using System;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        private byte[] m_Data;

        protected UploadHandler(byte[] data)
        {
            m_Data = data ?? new byte[0];
        }

        public byte[] data { get { return m_Data; } }

        // Null means the request's own Content-Type header, else application/octet-stream.
        public string contentType { get; set; }

        public float progress { get; internal set; }

        public void Dispose()
        {
        }
    }
}
