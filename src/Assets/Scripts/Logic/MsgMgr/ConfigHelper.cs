/*
 * Defines plain data classes whose fields carry defaults, plus lazily created singletons for two
 * JSON config assets and for a four-seat GPS helper. VoiceCoinfig.Self and FaceConfig.Self each
 * parse a Resources TextAsset with LitJson on first access. If anything throws, they fall back to
 * an empty instance. GpsManager wraps Unity's location service, and FillDisList turns the
 * PlayerGPS entries into pairwise great-circle distances in meters. endword then builds a warning
 * string from each seat's openstate, those distances and nicknames read from DeskHelper, so
 * FillDisList has to run first for the distances to be current.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ShopCoinfigItem
{
    public int coin;
    public string name=string.Empty;
    public string givCoin = string.Empty;
    public string icon = string.Empty;
}
public class VoiceCoinfig
{
    public Dictionary<string, string> voicetext = new Dictionary<string, string>();
    
    #region
    private static VoiceCoinfig self = null;
    public static VoiceCoinfig Self {
        get {

            // Loads only once: after success or failure self is non-null, so later reads return
            // the same instance and never retry the load.
            if (self == null)
            {
                try
                {
                    // A missing TextAsset makes .text throw, which lands in the catch just as
                    // malformed JSON does.
                    string strConfig = Resources.Load<TextAsset>("voiceConfig").text;
                    self = JsonMapper.ToObject<VoiceCoinfig>(strConfig);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(string.Format("err GetVoiceConfig  errCode={0}", ex.Message));
                    // The fallback has an empty voicetext dictionary, so lookups must tolerate
                    // missing keys.
                    self = new VoiceCoinfig();
                }
            }
            return self;
        }
    }
    #endregion
}
public class FaceConfig
{
    public Dictionary<string, faceAniItem> arr = new Dictionary<string, faceAniItem>();
    public Dictionary<string, faceAniItem> eff = new Dictionary<string, faceAniItem>();

    #region
    private static FaceConfig self = null;
    /// <summary>
    /// Same load-once pattern as VoiceCoinfig.Self, reading the faceConfig asset into the arr and
    /// eff dictionaries.
    /// </summary>
    public static FaceConfig Self {
        get {
            if (self == null)
            {
                try
                {
                    string strConfig = Resources.Load<TextAsset>("faceConfig").text;
                    self = JsonMapper.ToObject<FaceConfig>(strConfig);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(string.Format("err GeFaceConfig errCode={0}", ex.Message));
                    self = new FaceConfig();
                }
            }
            return self;
        }
    }
    #endregion
}
public class faceAniItem
{
    public int x;
    public int y;
    public int w;
    public int h;
    public List<sbyte> list = new List<sbyte>();

    /// <summary>
    /// The default of 10 stays when the JSON entry omits time, since LitJson sets only the members
    /// it finds.
    /// </summary>
    public int time = 10;
}

public class ShareData
{
    public List<ShareDataItem> list = new List<ShareDataItem>();
}
public class ShareDataItem
{
    public int status;
    public ShareDataItemData data = new ShareDataItemData();
}
public class ShareDataItemData
{
    public int showtype;
    public int sharetype;
    public string title=string.Empty;
    public string text = string.Empty;
    public string imageUrl = string.Empty;
    public string url = string.Empty;
}
public class SettingConfig
{
    public int chupai;
    public int playOwnSpeak;
    public int playOtherSpeak;
    /// <summary>
    /// Volumes are stored as whole percentages; SoundHelper divides them by 100, so the default 100
    /// means full volume.
    /// </summary>
    public int soundval = 100;
    public int musicval = 100;
}
public class BugData
{
    public int id;
    public string des=string.Empty;
    public string url=string.Empty;
    public string ret=string.Empty;
}
public class PicInfo
{
    public Dictionary<string, PicItem> list = new Dictionary<string, PicItem>();
}
public class PicItem
{
    public string url=string.Empty;
}
public class InviteData
{
    public int extend;
    public int mobile;
    /// <summary>
    /// Platform default is 0 on iPhone and 1 elsewhere; isExtend and isMobile test for exactly 1,
    /// so any other value reads as false.
    /// </summary>
    public InviteData()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            extend = 0;
            mobile = 0;
        }
        else
        {
            extend = 1;
            mobile = 1;
        }
    }
    public bool isExtend
    {
        get { return extend == 1; }
    }
    public bool isMobile
    {
        get { return mobile == 1; }
    }
}
public class GpsData
{
    public float latitude = 0;
    public float longitude = 0;
    /// <summary>
    /// Defaults to -1, a value that none of GpsManager's checks for 0, 1 or 2 picks up.
    /// </summary>
    public sbyte openstate = -1;
    public GpsData(float lat, float lon, sbyte opens)
    {
        openstate = opens;
        latitude = lat;
        longitude = lon;
    }
}
public class GpsManager
{
    /// <summary>
    /// Equatorial radius in meters, so every distance computed below is in meters.
    /// </summary>
    const float EARTH_RADIUS = 6378137;
    public sbyte SiteNum = 0;
    /// <summary>
    /// One slot per seat; FillDisList and the name helpers read all four slots, so each must be set
    /// before they run.
    /// </summary>
    public GpsData[] PlayerGPS = new GpsData[4];
    public List<float> DisList = new List<float>();//用来计算两人之间的距离
    /// <summary>
    /// Symmetric 4x4 seat distance table filled by FillDisList; the diagonal is never written and
    /// stays 0.
    /// </summary>
    public float[,] DisDate = new float[4, 4];
    private List<string> nicks = new List<string>();
    #region
    private static GpsManager self = null;
    public static GpsManager Self {
        get { if (self == null) { self = new GpsManager(); } return self; }
    }
    private GpsManager() { }
    #endregion

    public  void GpsStart()
    {
        // Requests 10 m accuracy and an update after every 10 m of movement.
        Input.location.Start(10f, 10f);
    }
    public void GpsStop()
    {
        Input.location.Stop();
    }
    public bool GpsIsOpen()
    {
        // Also counts the service as open while it is still initializing, as long as a positive
        // latitude has already arrived.
        return Input.location.status == LocationServiceStatus.Running
            || (Input.location.status == LocationServiceStatus.Initializing && GetLat() > 0);
    }
    public float GetLat()
    {
        return Input.location.lastData.latitude;
    }
    public float GetLon()
    {
        return Input.location.lastData.longitude;
    }
    public bool GpsCanCheck()
    {
        if (Input.location.status == LocationServiceStatus.Failed)
            return false;
        return true;

    }
   
    /// <summary>
    /// Walks the six seat pairs in the order (0,1),(0,2),(0,3),(1,2),(1,3),(2,3), so DisList
    /// indices 0 to 5 map to those pairs in the copy below.
    /// </summary>
    public void FillDisList()//填充距离list
    {
        DisList.Clear();
        for (int i = 0; i < 4; i++)
        {
            for (int j = i + 1; j < 4; j++)
            {
                
                // A latitude of exactly 0 marks a seat without a fix, and the pair gets distance 0
                // instead of a computed one.
                if (PlayerGPS[i].latitude == 0 || PlayerGPS[j].latitude == 0)
                {
                    DisList.Add(0);
                    continue;
                }
                float dis = GetDis(PlayerGPS[i].longitude, PlayerGPS[i].latitude, PlayerGPS[j].longitude, PlayerGPS[j].latitude);
                DisList.Add(dis);
            }
        }
        DisDate[0, 1] = DisList[0];
        DisDate[0, 2] = DisList[1];
        DisDate[0, 3] = DisList[2];
        DisDate[1, 2] = DisList[3];
        DisDate[1, 3] = DisList[4];
        DisDate[2, 3] = DisList[5];
        // Mirrors the upper triangle so that DisDate[i,j] and DisDate[j,i] agree.
        DisDate[1, 0] = DisDate[0, 1];
        DisDate[2, 1] = DisDate[1, 2];
        DisDate[2, 0] = DisDate[0, 2];
        DisDate[3, 0] = DisDate[0, 3];
        DisDate[3, 1] = DisDate[1, 3];
        DisDate[3, 2] = DisDate[2, 3];
    }
    /// <summary>
    /// Snapshots the four seat nicknames in seat order; GpsNo, GpsNoGet and tooClose index this
    /// list, so it has to be filled first, as endword does.
    /// </summary>
    public void addName()
    {
        nicks.Clear();
        nicks.Add(DeskHelper.Self.PlayerArr[0].nick);
        nicks.Add(DeskHelper.Self.PlayerArr[1].nick);
        nicks.Add(DeskHelper.Self.PlayerArr[2].nick);
        nicks.Add(DeskHelper.Self.PlayerArr[3].nick);
    }
    /// <summary>
    /// Joins the nicknames of seats whose openstate is 0, each followed by two spaces; returns an
    /// empty string when there are none.
    /// </summary>
    public string GpsNo()
    {
        string names = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            if (PlayerGPS[i].openstate == 0)
            {

                names = names  + nicks[i] + "  ";
            }
        }
        return names;
    }
    /// <summary>
    /// Same as GpsNo but for openstate 2.
    /// </summary>
    public string GpsNoGet()
    {
        string names = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            if (PlayerGPS[i].openstate == 2)
            {

                names =  names + nicks[i] + "  ";
            }
        }
        return names;
    }
    /// <summary>
    /// Lists each pair of seats that both have openstate 1 and a stored distance of 50 m or less. A
    /// pair with a missing fix got distance 0 from FillDisList, so it also passes when both states
    /// are 1.
    /// </summary>
    public string tooClose()
    {
        string names = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            for (int j = i + 1; j < 4; j++)
            {
                if (PlayerGPS[i].openstate == 1 && PlayerGPS[j].openstate == 1)
                {
                    if (DisDate[i, j] <= 50)
                    {
                        names = names + nicks[i] + "和" + nicks[j] + "   ";
                    }
                }
                else continue;
            }
        }

        return names;
    }
    /// <summary>
    /// Returns empty when all three lists are empty. Otherwise it joins each non-empty list with
    /// its own fixed label, in the order openstate 0, openstate 2, then close pairs. Each helper is
    /// re-evaluated at every check, and distances come from the last FillDisList call.
    /// </summary>
    public string endword()
    {
        addName();
        string end = string.Empty;

        if (GpsNo() == string.Empty && GpsNoGet() == string.Empty && tooClose() == string.Empty)
        {
            return end;
        }
        if (GpsNo() != string.Empty)
        {
            end = end + GpsNo() + "玩家未开启定位" + "             ";
        }
        if (GpsNoGet() != string.Empty)
        {
            end = end + GpsNoGet() + "玩家未获取GPS数据" + "           ";
        }
        if (tooClose() != string.Empty)
        {
            end = end + tooClose() + "玩家距离过近";
        }
        return end;
    }
    public float GetDis(float lon1, float lat1, float lon2, float lat2)
    {

        return LantitudeLongitudeDist(lon1, lat1, lon2, lat2);
    }


    /// <summary>
    /// Converts both points to 3D coordinates on the sphere, measures the straight chord between
    /// them and turns it into an arc length. Example: both points at latitude 45, longitudes 0 and
    /// 90, give colatitude pi/4 and points (0.707R,0,0.707R) and (0,0.707R,0.707R). The chord d is
    /// then R, theta = 2*asin(0.5) = pi/3, and dist is about 6,679,000 m.
    /// </summary>
    private static float LantitudeLongitudeDist(float lon1, float lat1, float lon2,
         float lat2)
    {
        float radLat1 = Rad(lat1);
        float radLat2 = Rad(lat2);

        float radLon1 = Rad(lon1);
        float radLon2 = Rad(lon2);

        // Latitude becomes the angle from the north pole, 0 to pi, and a negative longitude is
        // shifted into the range 0 to 2 pi; a latitude of exactly 0 is left unchanged.
        if (radLat1 < 0)
            radLat1 = Mathf.PI / 2 + Mathf.Abs(radLat1);// south
        else if (radLat1 > 0)
            radLat1 = Mathf.PI / 2 - Mathf.Abs(radLat1);// north
        if (radLon1 < 0)
            radLon1 = Mathf.PI * 2 - Mathf.Abs(radLon1);// west
        if (radLat2 < 0)
            radLat2 = Mathf.PI / 2 + Mathf.Abs(radLat2);// south
        else if (radLat2 > 0)
            radLat2 = Mathf.PI / 2 - Mathf.Abs(radLat2);// north
        if (radLon2 < 0)
            radLon2 = Mathf.PI * 2 - Mathf.Abs(radLon2);// west
        float x1 = EARTH_RADIUS * Mathf.Cos(radLon1) * Mathf.Sin(radLat1);
        float y1 = EARTH_RADIUS * Mathf.Sin(radLon1) * Mathf.Sin(radLat1);
        float z1 = EARTH_RADIUS * Mathf.Cos(radLat1);

        float x2 = EARTH_RADIUS * Mathf.Cos(radLon2) * Mathf.Sin(radLat2);
        float y2 = EARTH_RADIUS * Mathf.Sin(radLon2) * Mathf.Sin(radLat2);
        float z2 = EARTH_RADIUS * Mathf.Cos(radLat2);

        float d = Mathf.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)
         + (z1 - z2) * (z1 - z2));
        //由弦长求夹角
        float theta = 2 * Mathf.Asin(d / (2 * EARTH_RADIUS));
        float dist = theta * EARTH_RADIUS;
        return dist;

    }
    private static float Rad(float d)
    {
        return d * Mathf.PI / 180.0f;
    }
}
/// <summary>
/// Self returns whichever instance ran Awake most recently, and stays null until one has.
/// </summary>
public class ReplaySDK : MonoBehaviour
{
    private static ReplaySDK self = null;
    public static ReplaySDK Self
    {
        get
        {
            return self;
        }
    }
    void Awake()
    {
        self = this;
    }
}
