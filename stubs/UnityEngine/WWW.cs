// Stand-in for UnityEngine.WWW: a GET request over System.Net.Http.HttpClient (which follows the HTTP_PROXY setting); a coroutine can wait on it.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient s_Client = new HttpClient();

        readonly string m_Url;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        volatile bool m_IsDone;

        public WWW(string url)
        {
            m_Url = url;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.GetAsync(m_Url))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_IsDone = true;
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        /// <summary>Null while the request runs or when it succeeded; else what went wrong.</summary>
        public string error
        {
            get { return m_IsDone ? m_Error : null; }
        }

        public string text
        {
            get { return m_IsDone ? Encoding.UTF8.GetString(m_Bytes) : ""; }
        }
    }
}
