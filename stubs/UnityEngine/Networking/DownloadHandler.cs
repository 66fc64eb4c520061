// Stand-in for UnityEngine.Networking.DownloadHandler: the received body, read as UTF-8 text.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        byte[] data;

        // Empty until the body has arrived.
        public string text
        {
            get
            {
                if (data == null)
                    return string.Empty;
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        internal byte[] Bytes
        {
            get { return data; }
        }

        internal void SetData(byte[] body)
        {
            data = body;
        }
    }
}
