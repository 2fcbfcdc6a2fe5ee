public enum Desk_Event
{
    Indesk,     // 玩家坐下
    OutDesk,    // 玩家离开
    ReadyState,
    NetState,
    Score,
    Thead,
    FillDesk    // 座位上换了人（空位被坐上）
}

public delegate void CommonDeskEvents(sbyte site, Desk_Event type);

/// <summary>
/// 牌桌上的座位：每个座位的玩家、自己的座位（-1 旁观）、庄家
/// </summary>
public class DeskHelper
{
    private static DeskHelper self = null;
    public static DeskHelper Self
    {
        get
        {
            if (self == null)
            {
                LoadGame();
            }
            return self;
        }
    }
    public static void LoadGame()
    {
        if (self == null)
        {
            self = new DeskHelper();
            self.Init();
        }
    }

    public event CommonDeskEvents PlayerChanged;

    public GameUserInfo[] PlayerArr;    // 空位为 null
    public sbyte MySite;                // -1 旁观
    public sbyte CurrViewSite;          // 旁观时看的座位
    public sbyte ZhuangSite;
    public bool IsGameBegin;

    // 进房间时清空牌桌
    public void Init()
    {
        PlayerArr = new GameUserInfo[4];
        MySite = -1;
        CurrViewSite = 0;
        ZhuangSite = -1;
        IsGameBegin = false;
    }

    private void Send(sbyte site, Desk_Event type)
    {
        if (PlayerChanged != null)
            PlayerChanged(site, type);
    }

    public void EnterDesk(sbyte site, int uid)
    {
        bool isNew = PlayerArr[site] == null || PlayerArr[site].uid != uid;
        PlayerArr[site] = GlobalData.Self.GetGameUser(uid);
        if (uid == GlobalData.Self.MyUID)
        {
            MySite = site;
        }
        Send(site, Desk_Event.Indesk);
        if (isNew)
        {
            Send(site, Desk_Event.FillDesk);
        }
    }

    public void OutDesk(sbyte site)
    {
        if (PlayerArr[site] != null)
        {
            PlayerArr[site] = null;
            Send(site, Desk_Event.OutDesk);
        }
    }

    public void SetReadyState(sbyte site, ReadyState state)
    {
        if (PlayerArr[site] != null)
        {
            PlayerArr[site].readyState = state;
            Send(site, Desk_Event.ReadyState);
        }
    }

    public void SetNetState(sbyte site, PlayerNetState state)
    {
        if (PlayerArr[site] != null)
        {
            PlayerArr[site].netState = state;
            Send(site, Desk_Event.NetState);
        }
    }

    public void SetJifen(sbyte site, int jifen)
    {
        if (PlayerArr[site] != null)
        {
            PlayerArr[site].jifen = jifen;
            Send(site, Desk_Event.Score);
        }
    }

    public void SetThead(sbyte site, string thead)
    {
        if (PlayerArr[site] != null)
        {
            PlayerArr[site].thead = thead;
            Send(site, Desk_Event.Thead);
        }
    }
}
