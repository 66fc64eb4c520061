// Stand-in for UnityEngine.WWWForm: form fields, encoded as application/x-www-form-urlencoded.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        // The request body: name=value pairs joined by '&', each part escaped as WWW.EscapeURL does.
        internal byte[] data
        {
            get
            {
                StringBuilder body = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in fields)
                {
                    if (body.Length > 0)
                        body.Append('&');
                    body.Append(WWW.EscapeURL(pair.Key)).Append('=').Append(WWW.EscapeURL(pair.Value ?? string.Empty));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }
    }
}
