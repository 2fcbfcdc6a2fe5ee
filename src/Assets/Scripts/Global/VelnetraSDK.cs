/*
 * Drives game start-up and bridges Unity and the native platform. Awake fixes the frame rate and
 * publishes Self. Start loads settings, sound and the voice IM SDK, then GetStartInfo fills
 * GlobalData from the packet info and calls CheckUpdate. The update response either loads the game
 * (room list, then a login screen or CallLogin) or shows an upgrade prompt. At run time Update
 * raises OnReturnClick for Escape and OnTimeTickCount about once a second. CallPlatform_API calls
 * into an Android class, and PlatCallUnity3d_API turns incoming JSON into EventCallUnity3d events.
 */
using YunvaIM;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public delegate void CommonEventsPlatData(PlatRetData data);
public delegate void CommonEventsVoid();

public class VelnetraSDK : MonoBehaviour
{
	//游戏SDK接口
	public IGameSDK CurrGameSDK;
	public IGameReplay CurrGameReplay;
	//事件
	public event CommonEventsPlatData EventCallUnity3d;
	//秒定时器,为了防止瞎jb乱用定时器，在这里做全局统一的秒定时器，使用方式&&Start“注册”中使用的事件注册
	public event CommonEventsVoid OnTimeTickCount;

	/// <summary>
	/// Raised from Update when Escape is pressed, which is what the Android back key maps to in
	/// Unity.
	/// </summary>
	public event CommonEventsVoid OnReturnClick;

  //当前SDK
	private static VelnetraSDK self;

  //初始化语音
	public static int InitResult = -1;
	/// <summary>
	/// Time.time of the last tick; it starts at 0, so the first tick comes once a second of game
	/// time has passed.
	/// </summary>
	private float lastTickTime;
  /// <summary>
  /// Filled only by StartGPS, together with latitude and longitude.
  /// </summary>
  private string openstate = string.Empty;
	//GPS信息 纬度
	private string latitude = string.Empty;
	//GPS信息 经度
	private string longitude = string.Empty;
	//GPS信息 状态
	private LocationServiceStatus state = LocationServiceStatus.Initializing;

	//GPS
	private IEnumerator StartGPS()
	{
		// Gives up if location is disabled by the user, if it still initializes after 20
		// one-second waits, or if it reports Failed; otherwise the values are read through
		// HallMsg.GetGps, not Input.location.
		if (!Input.location.isEnabledByUser)
		{
			yield break;
		}
		// Desired accuracy and update distance, both 10 m.
		Input.location.Start(10.0f,10.0f);
		int maxWait = 20;
		while(Input.location.status == LocationServiceStatus.Initializing&&maxWait>0)
		{
			yield return new WaitForSeconds(1);
			maxWait--;
		}
		if(maxWait<1)
		{
			yield break;
		}
		if(Input.location.status == LocationServiceStatus.Failed)
		{
			yield break;
		}
		GpsData gd = HallMsg.GetGps();
		openstate = (gd.openstate).ToString ();
		latitude = (gd.latitude).ToString ();
		longitude = (gd.longitude).ToString ();
    yield return new WaitForSeconds(100.0f);
	}

	public static VelnetraSDK Self
	{
		get { return self; }
	}
	void Awake()
	{
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Set in Awake, before any Start runs, so other components can use VelnetraSDK.Self from
		// their own Start.
		self = this;
	}
	void Start()
	{
		// GetStartInfo only queues the update request, so the settings and sound loading below
		// happen before its reply is handled.
		GetStartInfo ();
    //初始化语音
    GlobalData.Self.settingConfig = StreamHelper.Self.GetSettingConfig();
    SoundHelper.Self.Init();
    try
    {
      // If this throws, InitResult stays -1 and the error is only logged.
      InitResult = YunVaImSDK.instance.YunVa_Init(0, 1000945, Application.persistentDataPath, false, false);
    }
    catch (Exception ex)
    {
      Debug.LogError(string.Format("err YunvaIM,Init,errcode={0}", ex.Message));
    }
	}

	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(OnReturnClick!=null)
				OnReturnClick();
		}
		// lastTickTime is reset to the current time rather than advanced by 1, so ticks are at
		// least 1 s apart and drift; at 30 fps that is roughly every 31st frame.
		if (Time.time - lastTickTime > 1.0f)
		{
			lastTickTime = Time.time;
			if (OnTimeTickCount != null)
			{
				OnTimeTickCount();
			}
		}
	}
	//获取开始提示
	private void GetStartInfo()
  {
    Ui_hall_Login.Self.Show(0);
	  Ui_hall_Wait.Self.Show("启动游戏...");
    PacketInfo packetInfo = StreamHelper.Self.GetPacketInfo();
    // Without stored packet info a built-in default is used; its uuid is fixed in the Windows
    // editor and otherwise random from 1 to 999999, new on each start.
    if (packetInfo==null)
    {
      int tmprnd = UnityEngine.Random.Range(0, 100000);
      packetInfo = new PacketInfo()
      {
        packageid="10010",
        packagesp="1005",
        qdid="1005",
        packageName="com.galsania.xuelch.xxbf",
        versionCode="1000",
        haveWeixin="0",
        paytype="1000",
        android_ClassName="xuelch",
        versionName="1.0.6000",
        timei="123456",
        uuid = Application.platform == RuntimePlatform.WindowsEditor ?"5276" : UnityEngine.Random.Range(1, 1000000).ToString()
      };
    }
	  if(packetInfo !=null)
	  {
      GlobalData.Self.HaveWeixin = packetInfo.haveWeixin.Equals("1");
      GlobalData.Self.ApkID = packetInfo.packageid;
      GlobalData.Self.GameQD = packetInfo.qdid;
      GlobalData.Self.GameSP = packetInfo.packagesp;
      GlobalData.Self.PackName = packetInfo.packageName;
		  GlobalData.Self.VersionCode = packetInfo.versionCode;
      GlobalData.Self.UUID = packetInfo.uuid;
      DataHelpher.Android_ClassName = packetInfo.android_ClassName;
      // The game address is overridden only when a locally stored server config exists.
      CheckServerConfig();
	  }else{}
    // On iPhone the stored invite data is read and the invite message is requested before the
    // update check.
    if (Application.platform == RuntimePlatform.IPhonePlayer)
    {
      StreamHelper.Self.GetInviteData();
      HallMsg.Self.GetInviteMsg();
    }
		CheckUpdate();
	}
	//检测服务器配置
	private void CheckServerConfig()
	{
    httpServerConfig config = StreamHelper.Self.GetLocalServerConfig();
    if (config != null)
    {
      // Only the first server in the list is used.
      DataHelpher.GameIp = GlobalData.Self.IntToIpServerOnly(config.list[0].gip);
      DataHelpher.GamePort = config.list[0].gport;
    }
	}
	//检测是否需要更新
	private void CheckUpdate()
	{
    Ui_hall_Wait.Self.Show("检测更新...");
    Dictionary<string, string> form = new Dictionary<string, string>();
    form.Add("vercode", GlobalData.Self.VersionCode);
    form.Add("pname", GlobalData.Self.PackName);
    form.Add("packetid", GlobalData.Self.ApkID);
    form.Add("sp", GlobalData.Self.GameSP);
    form.Add("qdid", GlobalData.Self.GameQD);
    form.Add("mach", GlobalData.Self.Mach.ToString());
    HttpHelper.Self.GetHttpCmd("https://up2016.jalrevex.example/pophp/update/update.php", "checkUpdate", form, (WWW www, string tag) =>
	  {
	    Ui_hall_Wait.Self.Hide();
	    try
	    {
	      HttpUpdateRet hur = JsonMapper.ToObject<HttpUpdateRet>(www.text);
	      // upstate 0 goes straight into the game; 1 shows a one-button prompt whose handler
	      // ignores btn and always starts the upgrade; any other value offers a choice in which
	      // button 0 loads the game.
	      if (hur.upstate == 0)
        {
          loadGame();
        }
	      else
	      {
	        // '|' in the server text becomes a line break.
	        string des = hur.des.Replace('|', '\n');
          string title = "发现新版本";
	        if (hur.upstate == 1)
	        {
	          Ui_hall_Tip.Self.Show(des, title, 1,
	            (int btn) =>
	            {
                // Hands the whole update response to the Android side; on other platforms
                // CallPlatform_API does nothing.
                CallPlatform_API(DataHelpher.Android_ClassName, 3, www.text);
	              Ui_hall_Tip.Self.Hide();
	              Ui_hall_Update.Self.Show();
	            }, "立即升级", "取消");
	        }
	        else
	        {
	          Ui_hall_Tip.Self.Show(des,title,0,(int btn)=>{
	            if (btn == 0)
	            {
	              loadGame();
	              Ui_hall_Tip.Self.Hide();
	            }
	            else
	            {
                CallPlatform_API(DataHelpher.Android_ClassName, 3, www.text);
	              Ui_hall_Tip.Self.Hide();
	              Ui_hall_Update.Self.Show();
	            }
	          },"立即升级","暂不升级");
	        }
	      }
	    }
	    catch (Exception e)
	    {
        HallMsg.Self.httpSendBug(new BugData
        {
          des = "checkUpdate ex = " + e.Message,
          id = (int)hallMsgInfo.HallMsg_SendBug_checkUpdate,
          url = string.Empty,
          ret = string.Empty
        });
	      loadGame();
	    }
      },false,true);

	}
  //载入游戏
	private void loadGame()
  {
    // CallLogin later calls CurrGameSDK.LoadGame, so this must be set before LoadUserInfo.
    CurrGameSDK = xuelch.GameSDK.Self;
    LoadUserInfo();
    LoadRoomList();
	}
  //载入房间列表
	private void LoadRoomList()
  {
    GlobalData.Self.CurrRoomArr = StreamHelper.Self.GetLocalRoomList();
    if (GlobalData.Self.CurrRoomArr == null)
    {
      GlobalData.Self.CurrRoomArr = new BF_RoomList();
    }
	}
  //载入用户信息
  private void LoadUserInfo()
  {
    // Windows builds and the editor clear the saved login, so they always end at a login screen.
    if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
    {
      StreamHelper.Self.ClearUserInfo();
    }
    LocalUserInfo info = StreamHelper.Self.GetLocalUserInfo();
    if (info == null)
    {
      // Login screen mode 1 when HaveWeixin is set, otherwise mode 2.
      if (GlobalData.Self.HaveWeixin)
      {
        Ui_hall_Login.Self.Show(1);
      }
      else
      {
        Ui_hall_Login.Self.Show(2);
      }
    }
    else
    {
      GlobalData.Self.LoginUserInfo = info;
      CallLogin();
    }

  }
  //调用登录
	public void CallLogin()
  {
    Ui_hall_Wait.Self.Show("登录游戏...");
    HallMsg.Self.SendPhoneInit();
    GetShopConfig();
    Ui_hall_Shop.AskConfig();
    GetShareDataConfig();
    CurrGameSDK.LoadGame();
    //播放默认音乐
    SoundHelper.Self.PlaySound("back", 1, SoundHelper.Self.SoundValBack, 1.5f);
  }
	//夸平台调用安卓方法
	static public string CallPlatform_API(string packageName, int type, string json)
	{
		string ret = string.Empty;
		// Returns an empty string on every other platform, when the class can't be resolved (raw
		// class pointer 0), or when the call throws.
		if (Application.platform == RuntimePlatform.Android)
		{
			using(AndroidJavaClass Plugin = new AndroidJavaClass(packageName))
			{
				if (Plugin.GetRawClass().ToInt32() == 0)
				{
					return string.Empty;
				}
				try
				{
					ret = Plugin.CallStatic<string>("doAndroidMessage", type, json);
				}
				catch (System.Exception ex)
				{
					Debug.LogError(ex.Message);
				}
			}
		}
		return ret;
	}
	//平台调用
	public void PlatCallUnity3d_API(string json)
	{
		// Parse errors and exceptions from subscribers are both caught and only logged; with no
		// subscribers the parsed data is dropped.
		try
		{
			PlatRetData data = JsonMapper.ToObject<PlatRetData> (json);
      if (EventCallUnity3d != null)
      {
        EventCallUnity3d(data);
      }
	    
		}
		catch(Exception ex)
		{
			Debug.LogError(ex.Message);
		}
	}
	//获取商品列表
	public void GetShopConfig()
  {
	// A missing resource makes .text throw; that is caught and logged, leaving shopCoinfig
	// unchanged.
	try
	{
		//获取默认本地配置
		string configstr = Resources.Load<TextAsset>("shopConfig").text;
		GlobalData.Self.shopCoinfig = JsonMapper.ToObject<ShopCoinfig>(configstr);
	}
	catch(Exception ex)
	{
		Debug.LogError("err  GetShopConfig="+ex);
	}
	}
	public void GetShareDataConfig()
  {
    // Same pattern as GetShopConfig, reading shareConfig into shareData.
    try
    {
      //获取默认本地配置
      string configstr = Resources.Load<TextAsset>("shareConfig").text;
      GlobalData.Self.shareData = JsonMapper.ToObject<ShareData>(configstr);
    }
    catch (Exception ex)
    {
      Debug.LogError("err  GetShopConfig=" + ex);
    }
	}
}
