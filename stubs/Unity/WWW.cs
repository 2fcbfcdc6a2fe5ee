// Stand-in for UnityEngine (the Unity engine): WWW and WWWForm — real HTTP with HttpClient (which honours
// http_proxy), started at construction on a background task; a coroutine yielding a WWW waits for isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = true, Proxy = HttpClient.DefaultProxy });

        byte[] responseBytes = new byte[0];
        string responseError;
        volatile bool done;

        public WWW(string url)
        {
            Start(() => client.GetAsync(url));
        }

        // POST, form urlencoded
        public WWW(string url, WWWForm form)
        {
            Start(() => client.PostAsync(url, new FormUrlEncodedContent(form.fields)));
        }

        void Start(Func<Task<HttpResponseMessage>> send)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await send())
                    {
                        responseBytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) responseError = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    responseError = e.GetBaseException().Message;
                }
                done = true;
            });
        }

        public bool isDone { get { return done; } }

        // null when the request succeeded
        public string error { get { return done ? responseError : null; } }

        public string text { get { return done ? Encoding.UTF8.GetString(responseBytes) : ""; } }
    }
}
