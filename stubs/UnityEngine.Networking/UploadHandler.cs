// Stand-in for UnityEngine.Networking.UploadHandler and UploadHandlerRaw (Unity networking): the request body and its content type.
using System;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler : IDisposable
    {
        private readonly byte[] m_Data;

        protected UploadHandler(byte[] data)
        {
            m_Data = data;
        }

        public byte[] data
        {
            get { return m_Data; }
        }

        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
            : base(data)
        {
        }
    }
}
