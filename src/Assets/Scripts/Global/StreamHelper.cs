using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// 本地存储：Application.persistentDataPath 下的 json 文件，图片在 pic/ 下
/// </summary>
public class StreamHelper
{
    private static StreamHelper self = null;
    public static StreamHelper Self
    {
        get
        {
            if (self == null)
            {
                self = new StreamHelper();
            }
            return self;
        }
    }

    private const string fileSetting = "settingConfig.json";
    private const string filePacket = "packetInfo.json";
    private const string fileInvite = "inviteData.json";
    private const string fileServer = "serverConfig.json";
    private const string fileRoomList = "roomList.json";
    private const string fileUser = "userInfo.json";
    private const string fileIosPay = "iosPay.json";

    private string GetPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }

    // 没有文件时返回 null
    private T Read<T>(string name) where T : class
    {
        string path = GetPath(name);
        if (!File.Exists(path))
        {
            return null;
        }
        return JsonMapper.ToObject<T>(File.ReadAllText(path));
    }

    private void Write(string name, object obj)
    {
        File.WriteAllText(GetPath(name), JsonMapper.ToJson(obj));
    }

    #region 设置
    public SettingConfig GetSettingConfig()
    {
        return Read<SettingConfig>(fileSetting) ?? new SettingConfig();
    }
    public void SaveSettingConfig(SettingConfig config)
    {
        Write(fileSetting, config);
    }
    #endregion

    #region 包信息（安卓壳写入，没有时返回 null）
    public PacketInfo GetPacketInfo()
    {
        return Read<PacketInfo>(filePacket);
    }
    #endregion

    #region 邀请/绑定开关
    public void GetInviteData()
    {
        InviteData data = Read<InviteData>(fileInvite);
        if (data != null)
        {
            GlobalData.Self.inviteData = data;
        }
    }
    public void SaveInviteData()
    {
        Write(fileInvite, GlobalData.Self.inviteData);
    }
    #endregion

    #region 游戏服务器地址
    public httpServerConfig GetLocalServerConfig()
    {
        return Read<httpServerConfig>(fileServer);
    }
    public void SaveLocalServerConfig(httpServerConfig config)
    {
        Write(fileServer, config);
    }
    #endregion

    #region 房间列表
    public BF_RoomList GetLocalRoomList()
    {
        return Read<BF_RoomList>(fileRoomList);
    }
    public void SaveLocalRoomList(BF_RoomList list)
    {
        Write(fileRoomList, list);
    }
    #endregion

    #region 登录用户
    public LocalUserInfo GetLocalUserInfo()
    {
        return Read<LocalUserInfo>(fileUser);
    }
    public void SaveUserInfo(LocalUserInfo info)
    {
        Write(fileUser, info);
    }
    public void ClearUserInfo()
    {
        File.Delete(GetPath(fileUser));
    }
    #endregion

    #region IOS 支付
    public dataIosPay GetIosPayConfig()
    {
        return Read<dataIosPay>(fileIosPay) ?? new dataIosPay();
    }
    public void SaveIosPayConfig(dataIosPay data)
    {
        Write(fileIosPay, data);
    }
    #endregion

    #region 图片
    // 下载过的图片：pic/<url 的 md5>，没有时返回 null
    public Texture2D ReadPicStr(string name)
    {
        string path = GetPath("pic/" + MessageDate.JalrevexPwdMd5(name));
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(path));
        return tex;
    }

    public void SetHeadImg(UITexture texture, UserBase user)
    {
        SetTextureImg(texture, user.thead);
    }

    // 本地没有这张图时用默认头像 HeadImg/head_comm
    public void SetTextureImg(UITexture texture, string url)
    {
        Texture2D tex = ResHelper.Self.LoadUrlImg(url);
        if (tex == null)
        {
            tex = ResHelper.Self.LoadUrlImg(string.Empty);
        }
        texture.mainTexture = tex;
    }
    #endregion

    // 开房时默认选中的飘：自己最近开的房间的玩法（rule2 = 飘 0..5），没有时为 1
    public int GetPlayerChoosePiao()
    {
        int piao = 1;
        int lastBfid = 0;
        foreach (BF_Room room in GlobalData.Self.CurrRoomArr.Bf_RoomDic.Values)
        {
            if (room.host == GlobalData.Self.MyUID && room.bfid > lastBfid)
            {
                lastBfid = room.bfid;
                piao = room.rule2;
            }
        }
        return piao;
    }
}
