/*
 * Runs a push-to-talk voice chat panel on the YunVa IM SDK. A press starts recording to an .amr
 * file and starts a 9-second countdown. Dragging far enough cancels the take. When the countdown
 * ends, the recording is either discarded or run through speech recognition, logged in ChatList
 * and ReceivedMsgs, optionally played back, and sent to the channel named by Wildcard. Incoming
 * channel voice messages are stored per sender in dicspeakHistory and played. All coroutines run
 * on VelnetraSDK.Self.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using YunvaIM;

public class Ui_game_speak : UIBase
{

    /// <summary>
    /// Last voice clip per speaker: Url is a local path or remote URL, and Time is the duration
    /// that ResetVoice treats as milliseconds.
    /// </summary>
    public class speakHistory
    {
        public string Url = string.Empty;
        public int Time;
    }

	#region Ui-ui
	/// <summary>
	/// Length of the latest own recording as reported by the SDK; values under 600 are dropped
	/// before sending.
	/// </summary>
	private int Duration;
	
	private int CurChatIndex;

	private bool haveSend;

	/// <summary>
	/// Channel id built by LoginChannel and used by sends and logout; LogoutChanneIE empties it.
	/// </summary>
	string Wildcard = string.Empty;

	/// <summary>
	/// Own recordings add a placeholder here that recognition later overwrites; incoming messages
	/// add their attach field.
	/// </summary>
	List<string> ChatList = new List<string>();
	string FilePath = string.Empty;
	string MsgTime = string.Empty;

	public List<string> ReceivedMsgs = new List<string>();

	/// <summary>
	/// Set once a drag passes 100 units; showAni then stops recording without sending.
	/// </summary>
	private bool IsBreak;

	private GameObject obj_show;
	private GameObject obj_break;
	private UITexture sp_showAni;

	private UISlider sl_speak;
	private float sliderVal;
	Vector2 offset = Vector2.zero;

	public Dictionary<int, speakHistory> dicspeakHistory = new Dictionary<int, speakHistory>();

	#endregion

	/// <summary>
	/// StaticHide checks the field directly, so it never creates the panel just to hide it.
	/// </summary>
	private static Ui_game_speak self = null;
	public static void StaticHide()
	{
		if (self != null)
		{
			self.Hide();
		}
	}
	/// <summary>
	/// Creates and loads the single instance on first access, so LoadGame and its tick subscription
	/// run once.
	/// </summary>
	public static Ui_game_speak Self
	{
		get
		{
			if (self == null)
			{
				self = new Ui_game_speak();
				self.LoadGame();
			}
			return self;
		}
	}

public Ui_game_speak() {}
	

	protected override void LoadGame()
	{
		formName = "game_speak";
		base.LoadGame();

		VelnetraSDK.Self.OnTimeTickCount += Self_OnTimeTickCount;

		#region Ui-init
		obj_show = TranSelf.FindChild ("root/show").gameObject;
		obj_break = TranSelf.FindChild ("root/break").gameObject;
		sp_showAni = TranSelf.FindChild ("root/Slider/Foreground").GetComponent<UITexture> ();
		obj_show.SetActive (false);
		obj_break.SetActive (false);

		sl_speak = TranSelf.FindChild("root/show/Slider").GetComponent<UISlider>();

		#endregion
	}

	/// <summary>
	/// Each tick while visible, moves the slider forward by 0.2 and wraps it to 0 once it passes 1,
	/// giving a looping bar.
	/// </summary>
	void Self_OnTimeTickCount ()
	{
		
		if (Visible) 
		{
			if (sliderVal > 1f)
				sliderVal = 0f;
			
			sl_speak.value = sliderVal;
			
			sliderVal += 0.2f;	
		}

	}

	/// <summary>
	/// Ends when the panel hides, for example on release, or after 9 seconds.
	/// </summary>
	IEnumerator showAni()
	{
		float beginTime = Time.time;
		float dTime = 0;
		
		obj_show.SetActive (true);
		obj_break.SetActive (false);
		SoundHelper.Self.SetVoice(true);
		
		while (Visible && dTime < 9f) 
		{
			dTime = Time.time - beginTime;
			
			// Drains the fill from 1 to 0; at dTime 4.5 it is InverseLerp(1,0,0.5) = 0.5.
			sp_showAni.fillAmount = Mathf.InverseLerp(1f,0f,dTime/9f);
			
			yield return 1;
		}
		
		SoundHelper.Self.SetVoice(false);
		Hide ();
		
		// Only takes longer than 1 second that were not cancelled go through processing; the rest
		// are stopped with no callback.
		if (dTime > 1) 
		{
			if (!IsBreak) 
			{
				this.RecordStopRequest ();
			}
			else
			{
				YunVaImSDK.instance.RecordStopRequest(null);
			}
		} 
		else 
		{
			YunVaImSDK.instance.RecordStopRequest(null);
		}
		
	}

	/// <summary>
	/// Releasing only hides the panel; showAni sees Visible false on its next frame and stops the
	/// recording.
	/// </summary>
	public void startSpeak(bool press)
	{
		offset = Vector2.zero;
		if (press) {
			try {
				IsBreak = false;
				Show ();
				VelnetraSDK.Self.StartCoroutine (showAni ());	
				// File-time ticks give each recording its own file name.
				FilePath = string.Format ("{0}/{1}.amr", Application.persistentDataPath, System.DateTime.Now.ToFileTime ());
				YunVaImSDK.instance.RecordStartRequest (FilePath, string.Empty);
			} catch (System.Exception e) {
				Debug.LogError (string.Format ("err YunvaIM,RecordStartRequest,errcode={0}", e.Message));
			}
		} else {
			Hide ();
		}
	}


	/// <summary>
	/// Drag deltas add up; for example (60,0) then (0,90) give a length of about 108, which is over
	/// 100 and cancels. Later drags are ignored.
	/// </summary>
	public void OnDrag_sp_Voice(Vector2 delta)
	{
		if (!IsBreak && Visible)
		{
			offset += delta;
			if (Vector2.Distance(Vector2.zero, offset) > 100)
			{
				IsBreak = true;
				obj_show.SetActive (false);
				obj_break.SetActive (true);
			}
		}
	}

	public override void Show()
	{
		base.Show();
	}
	
	public override void Hide()
	{
		base.Hide();
	}

	/// <summary>
	/// Acts only when playOtherSpeak is 0. The sender key comes from int.Parse(nickname), which
	/// throws on non-numeric text.
	/// </summary>
	public void OnChannelMessageNotify(object data)
	{
		if(GlobalData.Self.settingConfig.playOtherSpeak == 0)
		{
			ImChannelMessageNotify notify = data as ImChannelMessageNotify;
			string nickname = notify.nickname;
			string msgTime = notify.attach;
			string openId = notify.ext1;
			string filePath = notify.messageBody;
			int duration = int.Parse (notify.voiceDuration.ToString ());
			
			if(dicspeakHistory.ContainsKey(int.Parse(nickname)))
			{
				dicspeakHistory[int.Parse(nickname)] = new speakHistory{ Url = filePath, Time = duration };
			}
			else
			{
				dicspeakHistory.Add(int.Parse(nickname),new speakHistory{ Url = filePath, Time = duration });
			}
			
			ChatList.Add(msgTime);
			
			VelnetraSDK.Self.CurrGameSDK.ShowSpeaker(int.Parse(nickname));

			VelnetraSDK.Self.StartCoroutine(PlayAudio(string.Empty,filePath,duration));
		}
	}

	/// <summary>
	/// Waits one frame, turns the voice flag on, schedules ResetVoice, then plays either the local
	/// file or the URL.
	/// </summary>
	public IEnumerator PlayAudio(string file, string url, int duration)
	{
		yield return 1;

		SoundHelper.Self.SetVoice(true);
		VelnetraSDK.Self.StartCoroutine(ResetVoice(duration));
		
		YunVaImSDK.instance.RecordStartPlayRequest(file, url, string.Empty, (data)=>
		                                           {
		});
	}

	/// <summary>
	/// Turns the duration into seconds, for example 2500 becomes 2.5, then clears the voice flag
	/// and the speaker icon.
	/// </summary>
	IEnumerator ResetVoice(int duration)
	{
		float seconds = duration/1000f;

		yield return new WaitForSeconds (seconds);

		SoundHelper.Self.SetVoice(false);
		VelnetraSDK.Self.CurrGameSDK.HideSpeaker();
	}
	
	/// <summary>
	/// Prefixes the room id, so baofangid 12 gives "307512"; the SDK call is deferred one frame.
	/// </summary>
	public void LoginChannel(int baofangid)
	{
		try 
		{
			Wildcard = string.Format("{0}{1}",3075,baofangid);
			VelnetraSDK.Self.StartCoroutine(_LoginChannel(Wildcard));
		} 
		catch (System.Exception e) 
		{
			Debug.LogError (string.Format ("err YunvaIM,LoginChannel,errcode={0}", e.Message));
		}
	}

	IEnumerator _LoginChannel(string wildcard)
	{
		yield return 1;
		LoginChannelIE(wildcard);
	}

	void LoginChannelIE(string wildcard)
	{
		try {
			YunVaImSDK.instance.LoginChannel(2, wildcard, (data) => 
			                                 {
				if (data.result == 0) 
				{
					string c = string.Empty;

					foreach (string s in data.wildcard) 
					{
						c += string.Format (" {0} ", s);
					}
				}
			});
		} catch (System.Exception e) {
			Debug.LogError (string.Format ("err YunvaIM,LoginChannel,errcode={0}", e.Message));
		}
	}
	
	/// <summary>
	/// ChatList is cleared at once, but the logout call and the Wildcard reset happen a frame later
	/// with the value captured here.
	/// </summary>
	public void LogoutChannel()
	{
		try 
		{
			VelnetraSDK.Self.StartCoroutine(_LogoutChannel(Wildcard));
			if (ChatList.Count > 0)
			{
				ChatList.Clear();
			}
		} 
		catch (System.Exception e) 
		{
			Debug.LogError (string.Format ("err YunvaIM,LogoutChannel,errcode={0}", e.Message));
		}
	}

	IEnumerator _LogoutChannel(string wildcard)
	{
		yield return 1;
		LogoutChanneIE(wildcard);
	}


	void LogoutChanneIE(string wildcard)
	{
		try {
			YunVaImSDK.instance.LogoutChannel(2, wildcard, (data) => {
				if (data.result == 0) {
					string c = string.Empty;
					foreach (string s in data.wildcard) {
						c += string.Format (" {0} ", s);
					}
				}
			});

			// Cleared as soon as the request is issued, without waiting for its callback.
			Wildcard = string.Empty;
		} 
		catch (System.Exception e) 
		{
			Debug.LogError (string.Format ("err YunvaIM,LogoutChannel,errcode={0}", e.Message));
		}

	}
	
	/// <summary>
	/// Same recording start as startSpeak, but without the panel or countdown.
	/// </summary>
	public void RecordStartRequest()
	{
		try {
			FilePath = string.Format ("{0}/{1}.amr", Application.persistentDataPath, System.DateTime.Now.ToFileTime ());
			YunVaImSDK.instance.RecordStartRequest (FilePath, string.Empty);
		} catch (System.Exception e) {
			Debug.LogError (string.Format ("err YunvaIM,RecordStartRequest,errcode={0}", e.Message));
		}
	}
	
	/// <summary>
	/// Stop, then recognise, then optionally play locally and record history, then send. Each step
	/// runs inside the previous SDK callback.
	/// </summary>
	void RecordStopRequest()
	{
		try {
			string totext = "正在识别语音！";
			YunVaImSDK.instance.RecordStopRequest ((data) => {
				if (!string.IsNullOrEmpty (data.strfilepath)) {
					FilePath = data.strfilepath;
					Duration = int.Parse(data.time.ToString());
					if(Duration<600){return;}
					MsgTime = System.DateTime.Now.ToShortTimeString();

					// Keeps the placeholder's index for the recognition callback; the Count check
					// covers the list being cleared by logout in the meantime.
					int chatIdx = ChatList.Count;
					ChatList.Add(totext);
					
					// The recognised text, or fallback text on failure, is used for ReceivedMsgs,
					// ChatList and the sent message.
					YunVaImSDK.instance.SpeechStartRequest(FilePath,string.Empty,(speech)=>
					{
						if (speech.result == 0) 
						{
							totext = speech.text;
							
						} 
						else 
						{
							totext = "语音消息...";
						}

						ReceivedMsgs.Add(string.Format("{0}:{1}", GlobalData.Self.LoginUserInfo.nick, totext));
						if (chatIdx < ChatList.Count)
						{
							ChatList[chatIdx] = totext;
						}

						// Local playback and history under the user's own uid happen only when
						// playOwnSpeak is 0. Sending happens either way.
						if(GlobalData.Self.settingConfig.playOwnSpeak == 0)
						{
							VelnetraSDK.Self.CurrGameSDK.ShowSpeaker(GlobalData.Self.LoginUserInfo.uid);
							
							VelnetraSDK.Self.StartCoroutine(PlayAudio(FilePath,string.Empty,Duration));
							
							
							if(dicspeakHistory.ContainsKey(GlobalData.Self.LoginUserInfo.uid))
							{
								dicspeakHistory[GlobalData.Self.LoginUserInfo.uid] = new speakHistory{ Url = FilePath, Time = Duration };
							}
							else
							{
								dicspeakHistory.Add(GlobalData.Self.LoginUserInfo.uid,new speakHistory{ Url = FilePath, Time = Duration });
							}
						}

						YunVaImSDK.instance.SendChannelVoiceMessage(FilePath, Duration, Wildcard, totext, (sent) => 
						{
						}, MsgTime, "is flag");
					},0,string.Empty);
				}
			});
		} catch (System.Exception e) {
			Debug.LogError (string.Format ("err YunvaIM,RecordStopRequest,errcode={0}", e.Message));
		}
	}
}
