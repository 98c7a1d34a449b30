// Stand-in for UnityEngine.Networking.DownloadHandler, DownloadHandlerBuffer and DownloadHandlerAssetBundle (Unity networking): hold the response body that UnityWebRequest received.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        private volatile byte[] m_Data;

        public byte[] data
        {
            get { return GetData(); }
        }

        public string text
        {
            get { return GetText(); }
        }

        protected virtual byte[] GetData()
        {
            return m_Data;
        }

        // UTF-8 as Unity decodes it, a leading byte order mark dropped.
        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            if (bytes == null)
            {
                return null;
            }
            string s = Encoding.UTF8.GetString(bytes);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }

        // Called by UnityWebRequest (on its worker thread) with the whole body.
        internal virtual void ReceiveData(byte[] body)
        {
            m_Data = body;
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // Asset bundles are not built for this platform: the bundle is always null and the raw bytes are not exposed, as in Unity.
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public DownloadHandlerAssetBundle(string url, uint version, uint crc)
        {
        }

        public AssetBundle assetBundle
        {
            get { return null; }
        }

        protected override byte[] GetData()
        {
            throw new NotSupportedException("Raw data access is not supported for asset bundles");
        }

        protected override string GetText()
        {
            throw new NotSupportedException("String access is not supported for asset bundles");
        }
    }
}
