// Stand-in for YunvaIM (the YunVa voice chat SDK): a singleton over the voice channel host of the servers'
// stand-in (yunva.example, through http_proxy). Login joins the channels it names, LoginChannel/LogoutChannel
// join and leave one; recording writes a small file at the given path and measures the held time; a voice
// message is uploaded with its file to its channel; what the channel holds for the user is fetched every
// second and handed to the listeners as IM_CHANNEL_MESSAGE_NOTIFY in the frames; playing a url fetches it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace YunvaIM
{
    // The SDK's own enum of its native calls (CmdChannel.cs's delegate names it); the stand-in makes no native calls.
    public enum CmdChannel { }

    public enum ProtocolEnum
    {
        IM_CHANNEL_MESSAGE_NOTIFY,
    }

    public delegate void Callback<T>(T arg);

    public static class EventListenerManager
    {
        static readonly Dictionary<ProtocolEnum, List<Callback<object>>> listeners = new Dictionary<ProtocolEnum, List<Callback<object>>>();

        public static void AddListener(ProtocolEnum protocol, Callback<object> callback)
        {
            if (!listeners.ContainsKey(protocol))
                listeners[protocol] = new List<Callback<object>>();
            listeners[protocol].Add(callback);
        }

        internal static void Invoke(ProtocolEnum protocol, object data)
        {
            if (!listeners.ContainsKey(protocol))
                return;
            foreach (Callback<object> callback in listeners[protocol].ToArray())
                callback(data);
        }
    }

    // A MonoBehaviour made on its own GameObject on first use.
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return _instance;
            }
        }
    }

    public class ImChannelLoginResp
    {
        public int result;
        public List<string> wildcard = new List<string>();
    }

    public class ImRecordStopResp
    {
        public string strfilepath;
        public uint time;   // held time in ms
    }

    public class ImSpeechStopResp
    {
        public int result;
        public string text;
    }

    public class ImChannelSendMsgResp
    {
    }

    public class ImRecordFinishPlayResp
    {
    }

    public class ImChannelMessageNotify
    {
        public string nickname;        // the sender's uid (the code parses it as one)
        public string ext1;            // the sender's uid
        public string messageBody;     // the message's url on the channel host
        public uint voiceDuration;     // ms
        public string attach;          // the sender's expand
    }

    public class YunVaImSDK : MonoSingleton<YunVaImSDK>
    {
        const string Channel = "http://yunva.example/";
        string userId = string.Empty;
        bool fetching;
        string recordPath;
        float recordStartTime;

        public int YunVa_Init(int context, int appId, string path, bool isTest, bool oversea)
        {
            return 0;
        }

        // userInfo is the JSON {"nickname":..., "uid":...} of the game's user.
        public void YunVaOnLogin(string userInfo, string gameServerId, string[] wildcard, int readStatus,
            Action<ImChannelLoginResp> loginResponse, Action<ImChannelLoginResp> channelLoginResponse)
        {
            userId = (string)JObject.Parse(userInfo)["uid"];
            if (!fetching)
            {
                fetching = true;
                StartCoroutine(Fetch());
            }
            Join("login", wildcard, resp =>
            {
                if (loginResponse != null)
                    loginResponse(resp);
                if (channelLoginResponse != null)
                    channelLoginResponse(resp);
            });
        }

        public void LoginChannel(int operate, string wildcard, Action<ImChannelLoginResp> response)
        {
            Join("login", new[] { wildcard }, response);
        }

        public void LogoutChannel(int operate, string wildcard, Action<ImChannelLoginResp> response)
        {
            Join("logout", new[] { wildcard }, response);
        }

        void Join(string what, string[] wildcard, Action<ImChannelLoginResp> response)
        {
            WWWForm form = Form();
            foreach (string w in wildcard)
                form.AddField("wildcard", w);
            StartCoroutine(Post(what, form, www => response(new ImChannelLoginResp { result = www.error == null ? 0 : 1, wildcard = new List<string>(wildcard) })));
        }

        WWWForm Form()
        {
            WWWForm form = new WWWForm();
            form.AddField("uid", userId);
            return form;
        }

        // a request to the channel host; done is told its answer in the frames
        IEnumerator Post(string what, WWWForm form, Action<WWW> done)
        {
            WWW www = new WWW(Channel + what, form);
            yield return www;
            done(www);
        }

        // what the channel holds for the user, every second
        IEnumerator Fetch()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                yield return Post("fetch", Form(), www =>
                {
                    if (www.error != null)
                        return;
                    foreach (JToken m in JArray.Parse(www.text))
                    {
                        EventListenerManager.Invoke(ProtocolEnum.IM_CHANNEL_MESSAGE_NOTIFY, new ImChannelMessageNotify
                        {
                            nickname = (string)m["uid"],
                            ext1 = (string)m["uid"],
                            messageBody = (string)m["url"],
                            voiceDuration = (uint)m["duration"],
                            attach = (string)m["expand"],
                        });
                    }
                });
            }
        }

        public void RecordStartRequest(string filePath, string ext)
        {
            recordPath = filePath;
            recordStartTime = Time.time;
        }

        public void RecordStopRequest(Action<ImRecordStopResp> response)
        {
            if (recordPath == null)
                return;
            string path = recordPath;
            recordPath = null;
            File.WriteAllText(path, "#!AMR\n");
            uint held = (uint)((Time.time - recordStartTime) * 1000f);
            if (response != null)
                response(new ImRecordStopResp { strfilepath = path, time = held });
        }

        // Speech to text: nothing is recognised here.
        public void SpeechStartRequest(string filePath, string ext, Action<ImSpeechStopResp> response, int type, string url)
        {
            response(new ImSpeechStopResp { result = 0, text = string.Empty });
        }

        public void SendChannelVoiceMessage(string voiceFilePath, int voiceDurationTime, string wildcard, string text,
            Action<ImChannelSendMsgResp> response, string expand, string flag)
        {
            WWWForm form = Form();
            form.AddField("wildcard", wildcard);
            form.AddField("duration", voiceDurationTime.ToString());
            form.AddField("expand", expand);
            form.AddField("file", Convert.ToBase64String(File.ReadAllBytes(voiceFilePath)));
            StartCoroutine(Post("send", form, www => response(new ImChannelSendMsgResp())));
        }

        // a file plays at once (nothing is heard here); a url is fetched first
        public void RecordStartPlayRequest(string filePath, string url, string ext, Action<ImRecordFinishPlayResp> response)
        {
            if (string.IsNullOrEmpty(url))
                response(new ImRecordFinishPlayResp());
            else
                StartCoroutine(Get(url, response));
        }

        IEnumerator Get(string url, Action<ImRecordFinishPlayResp> response)
        {
            yield return new WWW(url);
            response(new ImRecordFinishPlayResp());
        }
    }
}
