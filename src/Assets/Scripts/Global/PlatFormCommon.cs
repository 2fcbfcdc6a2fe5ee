/*
 * Plain data classes with public fields and defaults, for package info, users, rooms, records,
 * HTTP replies, action messages and pay data; HttpRetData carries its payload as a LitJson
 * JsonData. Three classes hold logic. BF_RoomList keeps rooms in a dictionary keyed by the bfid
 * text and notifies GlobalData.Self after each change. BF_Record_list reorders its records by
 * btime, and user_Record unpacks its pai string into a 16-entry and a 14-entry sbyte array.
 */
using System.Collections.Generic;
using LitJson;

public class PacketInfo
{


    public string haveWeixin = "0";
    public string packageName = string.Empty;
    public string versionName = string.Empty;
    public string android_ClassName = string.Empty;
    public string versionCode = "1";
    public string packagesp = "1";
    public string qdid = "1";
    public string packageid = "0";   // 大包id
    public string paytype = "0";
    public string timei = string.Empty;
    public string uuid = string.Empty;
}

#region 单个实体类
/// <summary>
/// Shared base for room and record data; BF_Room and BF_Record both derive from it.
/// </summary>
public class BfBase
{
    public int host = 0;
    public int bfid = 0;
    public int bfidx = 0;
    public int bfpwd = 0;
    public short dijin = 0;
    public sbyte paytype = 0;
    public int rule1 = 1;
    public int rule2 = 1;
}

public class UserBase
{
    public int uid = 0;
    public string nick = string.Empty;
    public string thead = string.Empty;
    public string tsex = "0";
}
public class httpServerConfig
{
    public int gid;
    public List<serverInfo> list=new List<serverInfo> ();
}
public class serverInfo
{
    public int machid;
    public int gip;
    public int gport;
}
public class LocalUserInfo : UserBase
{
    public int type = 0;// 0 游客 1 微信登陆
    public string userid = string.Empty;
    public string pwd = string.Empty;

    public string sp = "1";
    public string token = "0";
}


public class GameUserInfo : UserBase
{
    public int coin = 0;

    public int ip = 0; //没有收到值。
    public int uindex = 0; // 用户所在房间的位置
    public PlayerNetState netState; // 用户网络状态
    public sbyte gameState = 0; // 用户游戏状态
    
    public int jifen = 0;
    public ReadyState readyState = ReadyState.normal;    // 准备状态
    public int star = 5;  // 用户头像上面星星。
}

public class HttpRetData
{
    public int status;

    public JsonData data;
    public string msg = string.Empty;
}

public class httpData_common
 {

    public int code = 0;
    public string info = string.Empty;
    public string tel = string.Empty;
 }

class httpReplayInfo
{
    public int bfid;
    public int currju;
    public string replay = string.Empty;
}
#endregion

#region 结构体 服务器返回的数据结构
public class PlatRetData
{
    public string type;
    public string jsonstr;
}
#endregion

#region Bf逻辑
public class BF_CreatType
{
    public List<short> DijinArr = new List<short>();
    public List<BF_CreatNeed> JuArr = new List<BF_CreatNeed>();
}

public class BF_CreatNeed
{
    /// <summary>
    /// The field defaults are always replaced, because the one constructor sets both fields.
    /// </summary>
    public sbyte JuNum = 3;
    public sbyte NeedCoin = 1;
    public BF_CreatNeed(sbyte ju, sbyte coin)
    {
        JuNum = ju;
        NeedCoin = coin;
    }
}
public class BF_Room : BfBase
{
    public string hostnick = string.Empty;
    public sbyte fangzb = 1;     // 房主是否在房间内

    public sbyte maxju = 0;     // 最大局数
    public int bfstate = 1; // 约战房间状态  1表示等待其他玩家，2表示游戏中
  
    public sbyte curruser = 0; // 现在用户数
    /// <summary>
    /// Reuses the name of BfBase.paytype and hides that field, so code holding a BfBase reference
    /// reads the base copy, not this one.
    /// </summary>
    public sbyte paytype = 0;  // 支付类型
    public sbyte payval = 0;   // 支付金额
    public int currju = 0; // 当前用户所在的局数
    public int BF_c_time = 0;      // 创建房间的时间
    public int BF_e_time = 0;      // 房间过期的时间
}

public class BF_RoomList
{
    public Dictionary<string, BF_Room> Bf_RoomDic = new Dictionary<string, BF_Room>();
    /// <summary>
    /// Replaces or adds the whole entry keyed by the bfid text, then reports that bfid to
    /// GlobalData.
    /// </summary>
    public void AddRoomInfo(BF_Room bf)
    {
        // 如果有该房间，用新数据覆盖原来的
        string key = bf.bfid.ToString();
        if (Bf_RoomDic.ContainsKey(key))
        {
            Bf_RoomDic[key] = bf;
        }
        else
        {
            Bf_RoomDic.Add(key, bf);
        }
        GlobalData.Self.SendEventRoomlistChanged(bf.bfid);
    }
    /// <summary>
    /// Treats dic as the full current list. Existing keys take only the new curruser and keep their
    /// other fields, new keys are added as given, and keys missing from dic are dropped. Example:
    /// held 5 and 7, dic has 7 and 9, so 7 gets the new count, 9 is added and 5 is removed. The
    /// change event gets 0 rather than one bfid.
    /// </summary>
    public void UpdateRoom(Dictionary<string, BF_Room> dic)
    {

        //update，new room info
        foreach (var item in dic)
        {

            if (Bf_RoomDic.ContainsKey(item.Key))
            {

                Bf_RoomDic[item.Key].curruser = item.Value.curruser;
            }
            else
            {
                Bf_RoomDic.Add(item.Key, item.Value);
            }
        }

        //remove  other room info
        List<string> keylist = new List<string>();
        // Keys are copied first because removing from a Dictionary while enumerating its Keys
        // throws.
        keylist.AddRange(Bf_RoomDic.Keys);
        foreach (var item in keylist)
        {
            if (!dic.ContainsKey(item))
            {
                Bf_RoomDic.Remove(item);
            }

        }

        GlobalData.Self.SendEventRoomlistChanged(0);
    }

    /// <summary>
    /// Parses every key, so keys added through UpdateRoom must be numeric text. The list is sorted
    /// descending: 3, 10, 7 becomes 10, 7, 3.
    /// </summary>
    public List<int> GetBfIDs()
    {
        List<int> ids = new List<int>();
        foreach (string item in Bf_RoomDic.Keys)
        {
            ids.Add(int.Parse(item));
        }
        ids.Sort(delegate(int a, int b)
        {
            return b - a;
        });
        return ids;
    }
}

public class BF_Record_list
{
    public Dictionary<string, BF_Record> arr = new Dictionary<string, BF_Record>();

    /// <summary>
    /// Orders records by btime, newest first, then rebuilds arr keyed by the bfid text; two records
    /// with the same bfid make Add throw.
    /// </summary>
    public void Sort()
    {
        List<BF_Record> list = new List<BF_Record>();
        list.AddRange(arr.Values);
        list.Sort(delegate(BF_Record a, BF_Record b)
        {
            return b.btime - a.btime;
        });
        arr.Clear();
        foreach(BF_Record bfr in list)
        {
            arr.Add(bfr.bfid.ToString(), bfr);
        }
    }
}
public class BF_Record : BfBase
{
    public string hostnick = string.Empty;
    public List<int[]> jifen = new List<int[]>();
    public List<int> jutime = new List<int>();
    public List<int> zhanjiId = new List<int>();
    
    public int btime = 0;
    public int currju = 0;
  
    public Dictionary<string, user_Record> uarr;
    public Dictionary<int, byte[]> replayData = new Dictionary<int, byte[]>();
}

public class Http_BF_RecordDetails
{
    public int bfid;
    public List<Http_BF_RecordDetailsItem> darr = new List<Http_BF_RecordDetailsItem>();
    
}
public class Http_BF_RecordDetailsItem
{
    public int uid;
    public int jifen;
    public int currju;
    public int deskt1;//床号
    public int zjid;
    
}

public class Data_Http_RecordDetails
{
   public int btime;
   /// <summary>
   /// Fixed at four entries.
   /// </summary>
   public int[] jifen = new int[4];
   public int zjid;

}

public class user_Record : UserBase
{
    public sbyte site = 0;
    public int jifen = 0;
    public string pai = string.Empty;
    public sbyte[] tcp_cpgPai; // 碰杠牌
    public sbyte uiflg; // 只有lua中用到
    public sbyte[] tcp_handsPai;//手牌 



    /// <summary>
    /// Runs only once: after the arrays exist, later calls return at once even if pai has changed.
    /// An empty pai leaves both arrays all zero.
    /// </summary>
    public void GetTcpPaiArr()
    {
        if (tcp_handsPai == null)
        {

            tcp_cpgPai = new sbyte[16];
            tcp_handsPai = new sbyte[14];

            if (string.IsNullOrEmpty(pai))
            {
                return;
            }
            //{"uid":100001,"tsex":"0","nick":"kkk","thead":"xyz","site":0,
            //"jifen":215625,"pai":"0e1f28322b3134a1abacadb7b8bfc0c1c2d3d4d5"}
            byte[] bytes = GlobalData.Self.ConverString16ToBytes(pai);
            // Fewer than 30 bytes leaves both arrays zero, and bytes past 30 are ignored. Bytes 0
            // to 15 go to tcp_cpgPai and 16 to 29 to tcp_handsPai, each cast to sbyte, so 200
            // becomes -56.
            if (bytes.Length >= 30)
            {
                for (int i = 0; i < 16; i++)
                {
                    tcp_cpgPai[i] = (sbyte)bytes[i];
                }
                int index = 0;
                for (int i = 16; i < 30; i++)
                {
                    tcp_handsPai[index] = (sbyte)bytes[i];
                    index++;
                }
            }
        }
    }
}
#endregion


#region 本地保存逻辑
public class DL_Progress
{
    public string downporgress = "0";
    public string size = "0";
}
#endregion

#region http逻辑

// regist
public class HttpRegistRet
{
    public string uid = string.Empty;
    public string uname = string.Empty;
    public string pwd = string.Empty;

    public string tsex = string.Empty;
    public string thead = string.Empty;
} 
//check
public class HttpUpdateRet
{
    public int upstate = 0;
    public string url;
    public string md5code;
    public string des;
    public string title;
}




#endregion

#region 动作逻辑















public class Msg_3_40 // 服务器告诉客户端玩家在动作
{
    public int BF_id = 0;
    public int BF_index = 0;
    public sbyte resite = 0; //触发动作的用户
    public sbyte optSite = 0;//当前动作用户
    /// <summary>
    /// Four entries, one per seat index.
    /// </summary>
    public sbyte[] stateArr = new sbyte[4];
    public sbyte opt = -1; // 操作符
    public byte time = 0;  // 剩余时间
}






public class Msg_3_39 // 计算个人得分
{
    public sbyte flag = -1;
    public string desc = string.Empty;
}
#endregion

#region  支付逻辑
public class PayRecord
{
    public int code = -1;
    public List<PayRecordItem> list = new List<PayRecordItem>();
}
public class PayRecordItem
{
    public string ckey = string.Empty;//关联键
    public int val = 0; // 数量
    public string dtime = string.Empty; // 时间
    public int state = -1; // 状态
}


public class ShopCoinfig
{
    public string info = string.Empty;
    public List<ShopCoinfigItem> list = new List<ShopCoinfigItem>();
}
#endregion
