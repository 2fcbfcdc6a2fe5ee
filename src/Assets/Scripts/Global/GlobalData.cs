using System;
using System.Collections.Generic;

public delegate void CommonEventsInt(int i);
public delegate void CommonEventsStr(string str);
public delegate void CommonEvents3_39(Msg_3_39 info);
public delegate void CommonEvents3_40(Msg_3_40 info);

/// <summary>
/// 客户端全局数据：包信息、登录用户、房间、战绩、配置，以及大厅事件
/// </summary>
public class GlobalData
{
    private static GlobalData self = null;
    public static GlobalData Self
    {
        get
        {
            if (self == null)
            {
                self = new GlobalData();
            }
            return self;
        }
    }

    #region 包信息
    public SettingConfig settingConfig;
    public bool HaveWeixin = false;
    public string ApkID = "0";
    public string GameQD = "1";
    public string GameSP = "1";
    public string PackName = string.Empty;
    public string VersionCode = "1";
    public string UUID = string.Empty;
    public string GameID = "3075";  // 血流成河的游戏id（战绩接口的 gameid）
    public int Mach = 1;            // 机器类型
    public int GameArea = 1;        // 区
    public int ServerTime = 0;      // 服务器时间（秒），2_1/2_100 更新
    #endregion

    #region 用户
    public ClientState CurrClientState = ClientState.UnConnect;
    public bool IsKickLogin = false;
    public bool IsChangeAccount = false;
    public bool IsReplay = false;

    public LocalUserInfo LoginUserInfo;
    public int MyUID
    {
        get { return LoginUserInfo == null ? 0 : LoginUserInfo.uid; }
    }
    public Dictionary<int, GameUserInfo> GameUserInfoDic = new Dictionary<int, GameUserInfo>();
    public GameUserInfo GetGameUser(int uid)
    {
        if (!GameUserInfoDic.ContainsKey(uid))
        {
            GameUserInfoDic.Add(uid, new GameUserInfo() { uid = uid });
        }
        return GameUserInfoDic[uid];
    }

    public int AllPayCoin = 0;  // 全体累计充值
    public int AgentCode = 0;   // 绑定的代理码，0 未绑定
    public string PhoneCode = string.Empty;  // 绑定的手机号
    #endregion

    #region 房间与战绩
    public BF_RoomList CurrRoomArr;
    public int currBF_id = 0;
    public BF_Room CurrBf_Room
    {
        get
        {
            string key = currBF_id.ToString();
            if (CurrRoomArr != null && CurrRoomArr.Bf_RoomDic.ContainsKey(key))
            {
                return CurrRoomArr.Bf_RoomDic[key];
            }
            return null;
        }
    }
    public BF_CreatType CurrBFConfig;

    public BF_Record_list CurrRecordArr = new BF_Record_list();
    public BF_Record GetRecord(string bfid)
    {
        if (!CurrRecordArr.arr.ContainsKey(bfid))
        {
            CurrRecordArr.arr.Add(bfid, new BF_Record() { bfid = int.Parse(bfid) });
        }
        return CurrRecordArr.arr[bfid];
    }
    public Http_BF_RecordDetails CurrHttpRecordDetails;
    #endregion

    #region 配置
    public ShopCoinfig shopCoinfig;
    public ShareData shareData;
    public PicInfo picInfo = new PicInfo();
    public InviteData inviteData = new InviteData();
    public PayRecord payRecord = new PayRecord();
    #endregion

    #region 工具
    // IP 与 int：与 inet_addr 在小端机上的结果一致，第一段在最低字节（"1.2.3.4" -> 0x04030201）。
    // 服务器下发的 gip 和 2_10/3_2 中的玩家 ip 都按这个顺序。
    public int IpToInt(string ip)
    {
        string[] arr = ip.Split('.');
        int ret = 0;
        for (int i = 0; i < 4; i++)
        {
            ret |= int.Parse(arr[i]) << (8 * i);
        }
        return ret;
    }
    public string IntToIp(int ip)
    {
        return string.Format("{0}.{1}.{2}.{3}", ip & 0xFF, (ip >> 8) & 0xFF, (ip >> 16) & 0xFF, (ip >> 24) & 0xFF);
    }
    // 游戏服务器地址（ask_server_config 的 gip）
    public string IntToIpServerOnly(int ip)
    {
        return IntToIp(ip);
    }
    // unix 秒 -> 本地时间
    public DateTime ConvertIntToDateTime(int t)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(t).ToLocalTime();
    }
    // 16 进制字符串 -> 字节
    public byte[] ConverString16ToBytes(string str)
    {
        byte[] ret = new byte[str.Length / 2];
        for (int i = 0; i < ret.Length; i++)
        {
            ret[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
        }
        return ret;
    }
    #endregion

    #region 事件
    public event CommonEventsInt Event_Login;
    public void SendEventLogin(int val)
    {
        if (Event_Login != null)
            Event_Login(val);
    }

    public event CommonEventsInt Event_EnterRoom;
    public void SendEventEnterRoom(int bfid)
    {
        if (Event_EnterRoom != null)
            Event_EnterRoom(bfid);
    }

    public event CommonEventsInt Event_OutRoom;
    public void SendEventOutRoom(int val)
    {
        if (Event_OutRoom != null)
            Event_OutRoom(val);
    }

    public event CommonEventsInt Event_NextBegin;
    public void SendNextBegin(int val)
    {
        if (Event_NextBegin != null)
            Event_NextBegin(val);
    }

    public event CommonEventsStr Event_IndeskErr;
    public void SendIndeskErr(string err)
    {
        if (Event_IndeskErr != null)
            Event_IndeskErr(err);
    }

    public event CommonEvents3_39 Event_OverRoom;
    public void SendEventOverRoom(Msg_3_39 info)
    {
        if (Event_OverRoom != null)
            Event_OverRoom(info);
    }

    public event CommonEvents3_40 Event_OverRoomRequest;
    public void SendEventOverRoomRequest(Msg_3_40 info)
    {
        if (Event_OverRoomRequest != null)
            Event_OverRoomRequest(info);
    }

    // 房间列表变了：存到本地（下次启动 GetLocalRoomList 读回），再通知
    public event CommonEventsInt Event_RoomlistChanged;
    public void SendEventRoomlistChanged(int bfid)
    {
        StreamHelper.Self.SaveLocalRoomList(CurrRoomArr);
        if (Event_RoomlistChanged != null)
            Event_RoomlistChanged(bfid);
    }

    public event CommonEventsInt GameMainBtnClick;
    #endregion
}
