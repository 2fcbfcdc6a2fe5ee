// Stand-in for YunvaIM (the YunVa voice chat SDK): a singleton that always answers success.
// Recording writes a small file at the given path and measures the held time; sending a voice
// message to a channel delivers IM_CHANNEL_MESSAGE_NOTIFY to the listeners, as the channel would.
using System;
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
        public string messageBody;     // the voice file path / url
        public uint voiceDuration;     // ms
        public string attach;          // the sender's expand
    }

    public class YunVaImSDK : MonoSingleton<YunVaImSDK>
    {
        string userId = string.Empty;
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
            ImChannelLoginResp resp = new ImChannelLoginResp { result = 0, wildcard = new List<string>(wildcard) };
            if (loginResponse != null)
                loginResponse(resp);
            if (channelLoginResponse != null)
                channelLoginResponse(resp);
        }

        public void LoginChannel(int operate, string wildcard, Action<ImChannelLoginResp> response)
        {
            response(new ImChannelLoginResp { result = 0, wildcard = new List<string> { wildcard } });
        }

        public void LogoutChannel(int operate, string wildcard, Action<ImChannelLoginResp> response)
        {
            response(new ImChannelLoginResp { result = 0, wildcard = new List<string> { wildcard } });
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
            response(new ImChannelSendMsgResp());
            EventListenerManager.Invoke(ProtocolEnum.IM_CHANNEL_MESSAGE_NOTIFY, new ImChannelMessageNotify
            {
                nickname = userId,
                ext1 = userId,
                messageBody = voiceFilePath,
                voiceDuration = (uint)voiceDurationTime,
                attach = expand,
            });
        }

        public void RecordStartPlayRequest(string filePath, string url, string ext, Action<ImRecordFinishPlayResp> response)
        {
            response(new ImRecordFinishPlayResp());
        }
    }
}
