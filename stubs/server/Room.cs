// Part of the stand-in for the game's servers: a room of the TCP game server, hall side — its settings,
// seats and watchers, sending to them, the room messages (3_2, 3_36, 3_37, 3_39, 3_40, 3_41, 3_43) and
// the dissolve vote, the end of a hand or of the room. The hand itself is in Game.cs (the other part of this class).
using System;
using System.Collections.Generic;

public partial class Room
{
    public Hall Hall;
    public int Id;          // bfid
    public int Index;       // bfidx
    public int Password;    // 6 digits, what players type to enter
    public int Dijin;
    public int MaxJu;
    public int CurrJu;
    public int PayType;
    public int Fangzb;
    public int Rule1;       // wanfa1 of 3_31 (GPS check)
    public int Rule2;       // wanfa2 of 3_31 (piao 0..5)
    public int HostUid;
    public string HostNick = string.Empty;
    public int CreateTime;
    public int Cost;        // diamonds the host paid
    public bool Closed;     // over or dissolved: kept for the records
    public Player[] Seats = new Player[4];  // null = empty
    public List<Player> Watchers = new List<Player>();
    public List<HandResult> Hands = new List<HandResult>();

    public void Send(Player p, MessageDate m)
    {
        if (p != null && p.Conn != null)
        {
            p.Conn.Send(m);
        }
    }

    // to every seat and every watcher
    public void Broadcast(MessageDate m)
    {
        foreach (Player p in Seats)
        {
            Send(p, m);
        }
        foreach (Player p in Watchers)
        {
            Send(p, m);
        }
    }

    // the user's player here, seated or watching; null when not in the room
    public Player Find(int uid)
    {
        foreach (Player p in Seats)
        {
            if (p != null && p.Uid == uid)
            {
                return p;
            }
        }
        return Watchers.Find(p => p.Uid == uid);
    }

    public bool IsSeated(int uid)
    {
        Player p = Find(uid);
        return p != null && p.Site >= 0;
    }

    public int SeatedCount
    {
        get { return Array.FindAll(Seats, p => p != null).Length; }
    }

    // the game calls it after each hand (after it added the hand to Hands)
    public void OnHandOver(bool roomOver)
    {
        if (roomOver)
        {
            Close(0, string.Empty);
        }
        else
        {
            Broadcast(Msg_3_39(0, 0, string.Empty));
        }
    }

    // room over (res 0: all rounds played, 2: dissolved): the record (3_41), then 3_39
    public void Close(sbyte res, string text)
    {
        Closed = true;
        HandRunning = false;
        Broadcast(Msg_3_41());
        Broadcast(Msg_3_39(1, res, text));
    }

    sbyte[] vote;       // the dissolve vote running (null: none): per seat 0 waiting, 1 agreed, 2 refused
    sbyte voteSite;     // the seat that asked

    public bool Voting
    {
        get { return vote != null; }
    }

    public static int VoteMs = 60000;   // how long a vote waits for answers

    // 3_40 of a seat: opt 0 asks (the bots then agree one after another), 1 agrees, 2 refuses (the vote ends);
    // all taken seats agreed, or the vote's time ran out with no refusal: the room is dissolved
    public void Vote(sbyte site, byte opt)
    {
        if (opt == 0)
        {
            vote = new sbyte[4];
            voteSite = site;
            WhileVoting(VoteMs, vote, () =>
            {
                vote = null;
                Close(2, "房间已解散");
            });
        }
        sbyte[] states = vote;
        states[site] = (sbyte)(opt == 2 ? 2 : 1);
        Broadcast(Msg_3_40(voteSite, site, (sbyte)opt, states));
        if (opt == 2 || Array.TrueForAll(Seats, p => p == null || states[p.Site] == 1))
        {
            vote = null;
            if (opt != 2)
            {
                Close(2, "房间已解散");
            }
            return;
        }
        for (int i = 0, k = 1; opt == 0 && i < 4; i++)
        {
            sbyte bot = (sbyte)i;
            if (Seats[i] != null && Seats[i].IsBot && states[i] == 0)
            {
                WhileVoting(BotDelayMs * k++, states, () => Vote(bot, 1));
            }
        }
    }

    // the action after ms, if that vote is still running
    void WhileVoting(int ms, sbyte[] states, Action action)
    {
        System.Threading.Tasks.Task.Delay(ms).ContinueWith(_ =>
        {
            lock (Hall.Sync)
            {
                if (vote == states && !Closed)
                {
                    action();
                }
            }
        });
    }

    #region messages
    // room info (HallMsg.DealMsg_3_36)
    public MessageDate Msg_3_36()
    {
        MessageDate m = Conn.NewMessage(3, 36);
        m.WriteDate((sbyte)1);
        m.WriteDate((sbyte)1);
        m.WriteDate(Id);
        m.WriteDate(Index);
        m.WriteDate(HostUid);
        m.WriteDate(CreateTime);
        m.WriteDate(CreateTime + 24 * 3600);
        m.WriteDate(Dijin);
        m.WriteDate(Password);
        m.WriteDate(HostNick, 32);
        m.WriteDate((sbyte)MaxJu);
        m.WriteDate((sbyte)CurrJu);
        m.WriteDate((sbyte)(CurrJu > 0 ? 2 : 1));   // 1 waiting, 2 playing
        m.WriteDate((sbyte)PayType);
        m.WriteDate((sbyte)Cost);
        m.WriteDate((sbyte)Fangzb);
        m.WriteDate(Rule1);
        m.WriteDate(Rule2);
        return m;
    }

    // the seated players (HallMsg.DealMsg_3_2)
    public MessageDate Msg_3_2()
    {
        MessageDate m = Conn.NewMessage(3, 2);
        m.WriteDate((sbyte)0);
        m.WriteDate(Id);
        m.WriteDate((short)SeatedCount);
        m.WriteDate((byte)0);
        WritePlayers(m);
        return m;
    }

    // the seated players with their ready marks (HallMsg.DealMsg_3_37)
    public MessageDate Msg_3_37()
    {
        MessageDate m = Conn.NewMessage(3, 37);
        m.WriteDate((sbyte)1);
        m.WriteDate(Id);
        m.WriteDate((short)1);
        m.WriteDate((sbyte)SeatedCount);
        WritePlayers(m);
        return m;
    }

    void WritePlayers(MessageDate m)
    {
        m.WriteDate((sbyte)SeatedCount);
        foreach (Player p in Seats)
        {
            if (p == null)
            {
                continue;
            }
            m.WriteDate(p.Site);
            m.WriteDate((sbyte)(p.IsBot || p.Conn != null ? 0 : 1));  // PlayerNetState: 0 normal, 1 dropped
            m.WriteDate((sbyte)0);
            m.WriteDate(p.Uid);
            m.WriteDate(p.Nick, 32);
            m.WriteDate((short)p.Sex);
            m.WriteDate(p.Score);
            m.WriteDate(PayType);
            m.WriteDate((byte)(p.Ready ? 2 : 0));
            m.WriteDate(p.Sex);
            m.WriteDate(p.Ip);
        }
    }

    // sucType 0: next hand; 1: room over (res: 0 played out, 2 dissolved)
    public MessageDate Msg_3_39(sbyte sucType, sbyte res, string text)
    {
        MessageDate m = Conn.NewMessage(3, 39);
        m.WriteDate((sbyte)1);
        m.WriteDate(sucType);
        m.WriteDate(Id);
        m.WriteDate(Hall.Now);
        m.WriteDate(res);
        m.WriteStringLen(text);
        return m;
    }

    // dissolve vote (HallMsg.DealMsg_3_40, type 1); states: 0 waiting, 1 agreed, 2 refused
    public MessageDate Msg_3_40(sbyte reqSite, sbyte optSite, sbyte opt, sbyte[] states)
    {
        MessageDate m = Conn.NewMessage(3, 40);
        m.WriteDate((sbyte)1);
        m.WriteDate((sbyte)1);
        m.WriteDate(Id);
        m.WriteDate(Index);
        m.WriteDate(reqSite);
        m.WriteDate(optSite);
        m.WriteDate(opt);
        m.WriteDate((byte)(VoteMs / 1000));
        m.WriteDate((sbyte)states.Length);
        foreach (sbyte state in states)
        {
            m.WriteDate(state);
        }
        return m;
    }

    // the room's record (HallMsg.DealMsg_3_41): players by seat, then every hand in order
    public MessageDate Msg_3_41()
    {
        MessageDate m = Conn.NewMessage(3, 41);
        m.WriteDate((byte)1);
        m.WriteDate(Id);
        m.WriteDate(Dijin);     // the client keeps this field as the record's dijin
        m.WriteDate(Password);
        m.WriteDate(CreateTime);
        m.WriteDate(HostNick, 32);
        m.WriteDate((byte)SeatedCount);
        foreach (Player p in Seats)
        {
            if (p == null)
            {
                continue;
            }
            m.WriteDate(p.Uid);
            m.WriteDate(p.Score);
            m.WriteDate((byte)30);
            m.WriteDate(FinalTiles(p.Site));
        }
        m.WriteDate((sbyte)Hands.Count);
        foreach (HandResult hand in Hands)
        {
            m.WriteDate(hand.Zjid);
            m.WriteDate(hand.Time);
            for (int i = 0; i < 4; i++)
            {
                m.WriteDate(hand.Scores[i]);
            }
        }
        return m;
    }

    // a seat's melds (16: the tiles of each in order, three for a peng, four for a kong) and hand (14) as the last
    // hand left them, 0 for none
    byte[] FinalTiles(sbyte site)
    {
        byte[] tiles = new byte[30];
        if (hands == null)
        {
            return tiles;
        }
        int n = 0;
        foreach (HandOp meld in melds[site])
        {
            for (int k = meld.Oper == xuelch._PaiOper.PENG ? 3 : 4; k > 0; k--)
            {
                tiles[n++] = (byte)meld.Val;
            }
        }
        n = 16;
        for (int v = 1; v < 46; v++)
        {
            for (int k = 0; k < hands[site][v]; k++)
            {
                tiles[n++] = (byte)v;
            }
        }
        return tiles;
    }

    // every seat's GPS (HallMsg.DealMsg_3_43)
    public MessageDate Msg_3_43()
    {
        MessageDate m = Conn.NewMessage(3, 43);
        foreach (Player p in Seats)
        {
            m.WriteDate(p == null ? (sbyte)0 : p.GpsState);
            m.WriteDate(p == null ? 0L : (long)Math.Round(p.Lat * 100000000));
            m.WriteDate(p == null ? 0L : (long)Math.Round(p.Lon * 100000000));
        }
        return m;
    }
    #endregion
}

public class Player
{
    public int Uid;
    public string Nick = string.Empty;
    public string Thead = string.Empty;
    public sbyte Sex;
    public bool IsBot;
    public Conn Conn;       // null for bots, and for a user away from the room or disconnected
    public int Score;
    public bool Ready;
    public sbyte Site = -1; // -1: watching
    public int Ip;
    public double Lat;
    public double Lon;
    public sbyte GpsState;
}

public class HandResult
{
    public int Zjid;
    public int Time;
    public int[] Scores = new int[4];
}
