// Stand-in for UnityEngine.WWW and WWWForm: real HTTP (GET, form-encoded POST) through one HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Requests run on the thread pool through one shared HttpClient; error-status replies still
    /// fill text.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        public string text { get; private set; } = "";
        /// <summary>
        /// Empty rather than null on success here; Unity's WWW gives null.
        /// </summary>
        public string error { get; private set; } = "";
        readonly int frame = Time.frameCount;
        // As in the engine, never done in the frame that made the request.
        public bool isDone => task.IsCompleted && Time.frameCount > frame;

        public WWW(string url) { task = Task.Run(() => Send(() => client.GetAsync(url))); }
        public WWW(string url, WWWForm form) { task = Task.Run(() => Send(() => client.PostAsync(url, new FormUrlEncodedContent(form.fields)))); }

        async Task Send(Func<Task<HttpResponseMessage>> request)
        {
            try
            {
                using (HttpResponseMessage r = await request())
                {
                    string body = await r.Content.ReadAsStringAsync();
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + (r.ReasonPhrase ?? r.StatusCode.ToString());
                    text = body;
                }
            }
            catch (Exception e) { error = e.Message; }
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}
