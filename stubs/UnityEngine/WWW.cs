// Stand-in for the Unity engine's WWW and WWWForm: real HTTP requests, the response headers
// keyed in capitals as the engine gives them, error set for a failed request or status.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Only response.Headers is read, so content headers such as Content-Type and Content-Length
    /// never reach responseHeaders in this stub, unlike Unity, whose responseHeaders include them.
    /// </summary>
    public class WWW
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly Task _request;
        private byte[] _bytes = new byte[0];
        private string _error;
        private Dictionary<string, string> _responseHeaders;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null)
            {
                request.Content = form.Content();
            }
            _request = Task.Run(() => Send(request));
        }

        private void Send(HttpRequestMessage request)
        {
            try
            {
                HttpResponseMessage response = Client.Send(request);
                _bytes = response.Content.ReadAsByteArrayAsync().Result;
                Dictionary<string, string> headers = new Dictionary<string, string>();
                foreach (KeyValuePair<string, HeaderStringValues> header in response.Headers.NonValidated)
                {
                    headers[header.Key.ToUpperInvariant()] = header.Value.ToString();
                }
                _responseHeaders = headers;
                if (!response.IsSuccessStatusCode)
                {
                    _error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                _error = e.GetBaseException().Message;
            }
        }

        // The host's frame waits for a request that a coroutine waits on.
        internal void Wait()
        {
            _request.Wait(TimeSpan.FromSeconds(30));
        }

        public bool isDone
        {
            get { return _request.IsCompleted; }
        }

        public string error
        {
            get { return isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? _bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return isDone ? _responseHeaders : null; }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(bytes);
                return texture;
            }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, byte[]>> _files = new List<KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            _files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
        }

        // A form with binary data goes as multipart, as the engine sends it.
        internal HttpContent Content()
        {
            if (_files.Count == 0)
            {
                return new FormUrlEncodedContent(_fields);
            }
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in _fields)
            {
                content.Add(new StringContent(field.Value), field.Key);
            }
            foreach (KeyValuePair<string, byte[]> file in _files)
            {
                content.Add(new ByteArrayContent(file.Value), file.Key, "file.dat");
            }
            return content;
        }
    }
}
