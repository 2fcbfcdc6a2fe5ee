// Part of the stand-in for the game's servers: the hall of the TCP game server — accounts (made by the
// HTTP visitor and WeChat registrations), login (a second login of one account pushes the first off), user info,
// the notice, heartbeat, and rooms: create, enter, leave, sit (bots fill the empty seats once every human in the
// room sat), ready, dissolve, room list, GPS; cmd 4 goes to the room's game.
// Layouts are those HallMsg.cs reads and writes.
using System;
using System.Collections.Generic;
using System.Threading;

public class User
{
    public int Uid;
    public int Token;
    public string Uuid = string.Empty;
    public string UserId = string.Empty;
    public string Pwd = string.Empty;
    public string Nick = string.Empty;
    public string Thead = string.Empty;
    public sbyte Sex;
    public int Coins = 100;             // diamonds
    public int Ip;
    public int AgentCode;
    public string Tel = string.Empty;   // bound phone
    public string SmsTel;
    public string SmsCode;
    public Conn Conn;
    public Room Room;                   // the room the user is in now (seated or watching)
    public List<object> Purchases = new List<object>();     // paid ones (Billing), rows of the shop's record tab
}

public class Hall
{
    public readonly object Sync = new object();    // every handler runs under it
    public List<Room> Rooms = new List<Room>();     // open and closed
    public string Notice;                           // the hall's scrolling notice sent after login (2_52); empty: none
    Dictionary<int, User> users = new Dictionary<int, User>();

    static int nextUid = 100000;
    static int nextRoomId = 1000;
    static int nextBotUid = 900000;
    static readonly short[] dijinChoices = { 1, 2, 5, 10 };
    static readonly sbyte[,] juChoices = { { 4, 1 }, { 8, 2 } };    // rounds, diamonds

    public static int Now
    {
        get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }

    #region accounts and rooms
    // visitor or WeChat registration: one user per uuid (WeChat: the openid); nick empty: a visitor's name
    public User Register(string uuid, string pwd, string nick, string thead, string tsex)
    {
        foreach (User old in users.Values)
        {
            if (uuid != string.Empty && old.Uuid == uuid)
            {
                return old;
            }
        }
        User u = new User();
        u.Uid = Interlocked.Increment(ref nextUid);
        u.Token = Random.Shared.Next(1, int.MaxValue);
        u.Uuid = uuid;
        u.UserId = uuid != string.Empty ? uuid : "visitor" + u.Uid;
        u.Pwd = pwd;
        u.Nick = string.IsNullOrEmpty(nick) ? "游客" + u.Uid : nick;
        u.Thead = thead;
        sbyte.TryParse(tsex, out u.Sex);
        users.Add(u.Uid, u);
        return u;
    }

    public User FindUser(int uid)
    {
        User u;
        users.TryGetValue(uid, out u);
        return u;
    }

    public Room FindRoom(int id)
    {
        return Rooms.Find(r => r.Id == id);
    }

    // the open room where the user has a seat
    Room SeatRoomOf(int uid)
    {
        return Rooms.Find(r => !r.Closed && r.IsSeated(uid));
    }

    static Player NewPlayer(User u)
    {
        return new Player { Uid = u.Uid, Nick = u.Nick, Thead = u.Thead, Sex = u.Sex, Ip = u.Ip };
    }

    static Player NewBot(int site)
    {
        return new Player
        {
            Uid = Interlocked.Increment(ref nextBotUid),
            Nick = "机器人" + (site + 1),
            Sex = (sbyte)(site % 2),
            IsBot = true,
            Ready = true,
            Site = (sbyte)site,
            Ip = GlobalData.Self.IpToInt("10.0.0." + (site + 1))
        };
    }
    #endregion

    #region connections
    public void OnMessage(Conn conn, MessageDate m)
    {
        if (m.MessageCmd == 2 && m.MessageSCmd == 1)
        {
            Login(conn, m);
            return;
        }
        User u = conn.User;
        if (u == null)
        {
            return;
        }
        if (m.MessageCmd == 4)
        {
            Player p = u.Room == null ? null : u.Room.Find(u.Uid);
            if (p != null)
            {
                u.Room.OnGameMessage(p, m);
            }
            return;
        }
        switch (m.MessageCmd * 1000 + m.MessageSCmd)
        {
            case 2011: Head(u, m); break;
            case 2100: Heartbeat(u, m); break;
            case 2200: SetIp(u, m); break;
            case 3009: Query(u); break;
            case 3030: Options(u); break;
            case 3031: Create(u, m); break;
            case 3032: Enter(u, m); break;
            case 3033: Leave(u, m); break;
            case 3034: Sit(u, m); break;
            case 3037: Ready(u); break;
            case 3040: Dissolve(u, m); break;
            case 3042: RoomList(u, m); break;
            case 3043: Gps(u, m); break;
        }
    }

    public void OnClosed(Conn conn)
    {
        User u = conn.User;
        if (u != null && u.Conn == conn)
        {
            if (u.Room != null)
            {
                LeaveView(u);
            }
            u.Conn = null;
        }
    }

    static void Send(User u, MessageDate m)
    {
        if (u.Conn != null)
        {
            u.Conn.Send(m);
        }
    }
    #endregion

    #region 2_x
    // 2_1: fstr(36) userid; fstr(32) pwd; i32 uid; i32 token; i32 apkid; i16; s8 sex; lstr thead; i32; i32
    void Login(Conn conn, MessageDate m)
    {
        m.ReadUTf8String(36);
        m.ReadUTf8String(32);
        int uid = m.ReadInt32();
        int token = m.ReadInt32();
        m.ReadInt32();
        m.ReadInt16();
        sbyte sex = m.ReadSByte();
        string thead = m.ReadUTf8String(m.ReadInt16());
        User u = FindUser(uid);
        MessageDate r = Conn.NewMessage(2, 1);
        if (u == null || u.Token != token)
        {
            r.WriteDate((sbyte)0);
            r.WriteDate((sbyte)0);
            r.WriteDate(0);
            r.WriteDate(0);
            r.WriteDate(Now);
            conn.Send(r);
            return;
        }
        if (u.Conn != null && u.Conn != conn)
        {
            Conn old = u.Conn;
            MessageDate kick = Conn.NewMessage(2, 2);  // HallMsg.DealMsg_2_2: the old client shows it and quits, no re-login
            kick.WriteDate((sbyte)1);
            kick.WriteStringLen("您的账号在别处登录");
            old.Send(kick);
            OnClosed(old);
            old.User = null;
            old.Close();
        }
        conn.User = u;
        u.Conn = conn;
        u.Ip = conn.Ip;
        u.Sex = sex;
        if (thead != string.Empty)
        {
            u.Thead = thead;
        }
        r.WriteDate((sbyte)1);
        r.WriteDate((sbyte)1);      // type 1: logged in
        r.WriteDate(0);
        r.WriteDate(u.Token);
        r.WriteDate(Now);
        Send(u, r);
        Send(u, Msg_2_10(u));
        if (!string.IsNullOrEmpty(Notice))
        {
            MessageDate notice = Conn.NewMessage(2, 52);
            notice.WriteDate((sbyte)1);     // 1: the hall's scrolling notice
            notice.WriteDate((sbyte)1);
            notice.WriteDate(0);
            notice.WriteStringLen(Notice);
            Send(u, notice);
        }
        // back into a hand that is running
        Room room = SeatRoomOf(u.Uid);
        if (room != null && room.HandRunning)
        {
            EnterRoom(u, room, 0);
        }
    }

    static MessageDate Msg_2_10(User u)
    {
        MessageDate m = Conn.NewMessage(2, 10);
        m.WriteDate(u.Uid);
        m.WriteDate(u.Nick, 32);
        m.WriteDate(u.Coins);
        m.WriteDate(0);             // paid in all
        m.WriteDate(u.AgentCode);
        m.WriteDate(0);
        m.WriteDate(0);
        m.WriteDate(0L);            // won
        m.WriteDate(0L);            // lost
        m.WriteDate(u.Ip);
        m.WriteDate(0);
        m.WriteDate((sbyte)0);      // PlayerNetState normal
        m.WriteDate((sbyte)0);
        m.WriteDate(u.Sex);
        return m;
    }

    // 2_11: s8 1; i32 bfid; s8 type; s8 site; i32 uid -> that seat's head
    void Head(User u, MessageDate m)
    {
        m.ReadSByte();
        int bfid = m.ReadInt32();
        m.ReadSByte();
        sbyte site = m.ReadSByte();
        int uid = m.ReadInt32();
        Room room = FindRoom(bfid);
        Player p = room != null && site >= 0 && site < 4 ? room.Seats[site] : null;
        MessageDate r = Conn.NewMessage(2, 11);
        r.WriteDate((sbyte)1);
        r.WriteDate(bfid);
        if (p != null && p.Uid == uid)
        {
            r.WriteDate((sbyte)1);
            r.WriteDate(site);
            r.WriteDate(uid);
            r.WriteStringLen(p.Thead);
        }
        else
        {
            r.WriteDate((sbyte)0);
        }
        Send(u, r);
    }

    // 2_100: i32 n -> i32 uid; i32 server time
    void Heartbeat(User u, MessageDate m)
    {
        m.ReadInt32();
        MessageDate r = Conn.NewMessage(2, 100);
        r.WriteDate(u.Uid);
        r.WriteDate(Now);
        Send(u, r);
    }

    // 2_200: i32 ip (from HTTP GetIp)
    void SetIp(User u, MessageDate m)
    {
        u.Ip = m.ReadInt32();
        Player p = u.Room == null ? null : u.Room.Find(u.Uid);
        if (p != null)
        {
            p.Ip = u.Ip;
        }
    }
    #endregion

    #region 3_x
    // 3_9: s8 1 -> s8 ret; s8 type (1: the hall)
    void Query(User u)
    {
        MessageDate r = Conn.NewMessage(3, 9);
        r.WriteDate((sbyte)1);
        r.WriteDate((sbyte)1);
        Send(u, r);
    }

    // 3_30: the create options: dijin choices, then (rounds, diamonds) choices
    void Options(User u)
    {
        MessageDate r = Conn.NewMessage(3, 30);
        r.WriteDate((sbyte)dijinChoices.Length);
        foreach (short dijin in dijinChoices)
        {
            r.WriteDate(dijin);
        }
        r.WriteDate((sbyte)juChoices.GetLength(0));
        for (int i = 0; i < juChoices.GetLength(0); i++)
        {
            r.WriteDate(juChoices[i, 0]);
            r.WriteDate(juChoices[i, 1]);
        }
        Send(u, r);
    }

    // 3_31: s8 1; i16 dijin; s8 jushu; s8 payType; s8 fangzb; i32 wanfa1; i32 wanfa2; s8 fangzb
    void Create(User u, MessageDate m)
    {
        m.ReadSByte();
        short dijin = m.ReadInt16();
        sbyte jushu = m.ReadSByte();
        sbyte payType = m.ReadSByte();
        sbyte fangzb = m.ReadSByte();
        int wanfa1 = m.ReadInt32();
        int wanfa2 = m.ReadInt32();
        int cost = 1;
        for (int i = 0; i < juChoices.GetLength(0); i++)
        {
            if (juChoices[i, 0] == jushu)
            {
                cost = juChoices[i, 1];
            }
        }
        if (payType == 1)
        {
            cost *= 4;
        }
        string err = null;
        if (SeatRoomOf(u.Uid) != null)
        {
            err = "您还有未结束的房间";
        }
        else if (u.Coins < cost)
        {
            err = "钻石不足";
        }
        MessageDate r = Conn.NewMessage(3, 31);
        if (err != null)
        {
            r.WriteDate((byte)2);
            r.WriteDate(0);
            r.WriteStringLen(err);
            Send(u, r);
            return;
        }
        Room room = new Room();
        room.Hall = this;
        room.Id = Interlocked.Increment(ref nextRoomId);
        room.Index = room.Id;
        do
        {
            room.Password = Random.Shared.Next(100000, 1000000);
        }
        while (Rooms.Exists(x => !x.Closed && x.Password == room.Password));
        room.Dijin = dijin;
        room.MaxJu = jushu;
        room.PayType = payType;
        room.Fangzb = fangzb;
        room.Rule1 = wanfa1;
        room.Rule2 = wanfa2;
        room.HostUid = u.Uid;
        room.HostNick = u.Nick;
        room.CreateTime = Now;
        room.Cost = cost;
        Rooms.Add(room);
        Console.WriteLine("server: room {0} password {1} made by {2}", room.Id, room.Password, u.Uid);

        u.Coins -= cost;
        MessageDate coin = Conn.NewMessage(2, 12);
        coin.WriteDate((sbyte)1);
        coin.WriteDate((long)u.Coins);
        Send(u, coin);
        r.WriteDate((byte)1);
        r.WriteDate(room.Id);
        Send(u, r);
        EnterRoom(u, room, 1);
    }

    // 3_32: u8 10; i32 password; u8 enter (0 re-entry, 1 from the list, 2 typed)
    void Enter(User u, MessageDate m)
    {
        m.ReadByte();
        int password = m.ReadInt32();
        byte enter = m.ReadByte();
        Room room = Rooms.Find(r => !r.Closed && r.Password == password);
        if (room == null)
        {
            MessageDate r = Conn.NewMessage(3, 32);
            r.WriteDate(enter);         // the client shows the error in the keypad (2), a tip (1), or not at all (0)
            r.WriteDate((byte)2);
            r.WriteDate((sbyte)-1);
            r.WriteDate(0);
            r.WriteDate(0);
            r.WriteDate(0);
            r.WriteStringLen("房间不存在");
            Send(u, r);
            return;
        }
        EnterRoom(u, room, enter);
    }

    // into the room, as a watcher unless the user has a seat there: 3_36, 3_32, 3_2 (to all: a seat that comes
    // back is no longer shown dropped), the room's GPS (3_43), and the running hand
    void EnterRoom(User u, Room room, byte ret)
    {
        if (u.Room != null && u.Room != room)
        {
            LeaveView(u);
        }
        u.Room = room;
        Player p = room.Find(u.Uid);
        if (p == null)
        {
            p = NewPlayer(u);
            room.Watchers.Add(p);
        }
        p.Conn = u.Conn;
        Send(u, room.Msg_3_36());
        MessageDate r = Conn.NewMessage(3, 32);
        r.WriteDate(ret);
        r.WriteDate((byte)1);
        r.WriteDate(p.Site);
        r.WriteDate(room.Id);
        r.WriteDate(room.Index);
        Send(u, r);
        room.Broadcast(room.Msg_3_2());
        Send(u, room.Msg_3_43());
        if (room.HandRunning)
        {
            room.SendSnapshot(p);
        }
        else if (p.Site >= 0 && room.CurrJu > 0 && !p.Ready)
        {
            room.Send(p, room.Msg_3_39(0, 0, string.Empty));   // between hands: the client offers "next hand" again
        }
    }

    // the user stops looking at the room: a watcher goes (the seated may no longer wait for it), a seat stays
    // without a connection (shown dropped to the others)
    void LeaveView(User u)
    {
        Room room = u.Room;
        Player p = room.Find(u.Uid);
        u.Room = null;
        if (p != null && p.Site < 0)
        {
            room.Watchers.Remove(p);
        }
        else if (p != null)
        {
            p.Conn = null;
        }
        if (p != null && !room.Closed)
        {
            FillWhenAllSat(room);
        }
    }

    // 3_33: s8 10; i32 bfid; s8 type (0 leave the seat, 1 back to the hall); a seat is freed before the room's first
    // hand, refused once it started
    void Leave(User u, MessageDate m)
    {
        m.ReadSByte();
        m.ReadInt32();
        sbyte type = m.ReadSByte();
        Room room = u.Room;
        Player p = room == null ? null : room.Find(u.Uid);
        bool seated = p != null && p.Site >= 0 && !room.Closed;
        MessageDate r = Conn.NewMessage(3, 33);
        r.WriteDate(type);
        if (type == 0 && seated && room.CurrJu > 0)
        {
            r.WriteDate((sbyte)2);
            r.WriteDate(0);
            r.WriteStringLen("牌局进行中，不能离开，可以申请解散房间");
            Send(u, r);
            return;
        }
        r.WriteDate((sbyte)1);
        if (type == 0)
        {
            r.WriteDate(p == null ? (sbyte)-1 : p.Site);
            r.WriteDate(0);
        }
        if (seated && room.CurrJu == 0)
        {
            room.Seats[p.Site] = null;      // leaves as a watcher would: LeaveView finds it among the watchers, takes
            p.Site = -1;                    // it out and sends the freed seat to the others (3_2)
            room.Watchers.Add(p);
        }
        if (room != null)
        {
            LeaveView(u);
        }
        Send(u, r);
    }

    // 3_34: u8 10; i32 bfid; i32 bfidx; u8 2; u8 site -> seated; once all have sat bots take the other seats
    void Sit(User u, MessageDate m)
    {
        m.ReadByte();
        int bfid = m.ReadInt32();
        m.ReadInt32();
        m.ReadByte();
        byte site = m.ReadByte();
        Room room = u.Room;
        Player p = room == null ? null : room.Find(u.Uid);
        string err = null;
        if (room == null || room.Id != bfid || room.Closed || p == null)
        {
            err = "房间不存在";
        }
        else if (p.Site >= 0)
        {
            err = "您已经坐下了";
        }
        else if (site > 3 || room.Seats[site] != null)
        {
            err = "座位已经有人了";
        }
        else if (SeatRoomOf(u.Uid) != null)
        {
            err = "您还有未结束的房间";
        }
        MessageDate r = Conn.NewMessage(3, 34);
        if (err != null)
        {
            r.WriteDate((sbyte)2);
            r.WriteDate(0);
            r.WriteStringLen(err);
            Send(u, r);
            return;
        }
        room.Watchers.Remove(p);
        p.Site = (sbyte)site;
        room.Seats[site] = p;
        r.WriteDate((sbyte)1);
        r.WriteDate(room.Id);
        r.WriteDate(room.Index);
        r.WriteDate(p.Site);
        Send(u, r);
        FillWhenAllSat(room);
    }

    // the seats to all (3_2); before the first hand, once every human in the room has sat (the host too) bots take
    // the empty seats and the hand starts; until then the seated wait
    void FillWhenAllSat(Room room)
    {
        if (room.CurrJu == 0 && room.Watchers.Count == 0 && room.IsSeated(room.HostUid))
        {
            for (int i = 0; i < 4; i++)
            {
                if (room.Seats[i] == null)
                {
                    room.Seats[i] = NewBot(i);
                }
            }
        }
        room.Broadcast(room.Msg_3_2());
        if (room.SeatedCount == 4)
        {
            room.OnSeatsFull();
        }
    }

    // 3_37: u8 10; u8 1; i32 bfid; i32 bfidx; u8 1 -> ready for the next hand
    void Ready(User u)
    {
        Room room = u.Room;
        Player p = room == null ? null : room.Find(u.Uid);
        if (p == null || p.Site < 0 || room.Closed)
        {
            return;
        }
        p.Ready = true;
        room.Broadcast(room.Msg_3_37());
        room.OnClientReady(p);
    }

    // 3_40: u8 10; u8 opt (0 ask, 1 agree, 2 refuse); i32 bfid; i32 bfidx; u8 site -> the vote (Room.Vote);
    // the host, seated or not, before the first hand: the room is dissolved at once and the diamonds returned
    void Dissolve(User u, MessageDate m)
    {
        m.ReadByte();
        byte opt = m.ReadByte();
        Room room = u.Room;
        Player p = room == null ? null : room.Find(u.Uid);
        if (opt == 0 && p != null && room.HostUid == u.Uid && room.CurrJu == 0 && !room.Closed)
        {
            u.Coins += room.Cost;
            MessageDate coin = Conn.NewMessage(2, 12);
            coin.WriteDate((sbyte)1);
            coin.WriteDate((long)u.Coins);
            Send(u, coin);
            room.Close(1, "房间已解散");
            return;
        }
        if (opt > 2 || p == null || p.Site < 0 || room.Closed || room.Voting == (opt == 0))
        {
            MessageDate r = Conn.NewMessage(3, 40);
            r.WriteDate((sbyte)2);
            r.WriteDate(0);
            r.WriteStringLen("不能解散房间");
            Send(u, r);
            return;
        }
        room.Vote(p.Site, opt);
    }

    // 3_42: u8 n; i32 bfid×n -> the open rooms among them, and those the user made or is in
    void RoomList(User u, MessageDate m)
    {
        List<int> asked = new List<int>();
        for (int i = m.ReadByte(); i > 0; i--)
        {
            asked.Add(m.ReadInt32());
        }
        List<Room> list = Rooms.FindAll(x => !x.Closed && (asked.Contains(x.Id) || x.HostUid == u.Uid || x.Find(u.Uid) != null));
        MessageDate r = Conn.NewMessage(3, 42);
        r.WriteDate((byte)list.Count);
        foreach (Room room in list)
        {
            r.WriteDate(room.Id);
            r.WriteDate(room.Password);
            r.WriteDate(room.Dijin);
            r.WriteDate((sbyte)room.CurrJu);
            r.WriteDate((sbyte)room.MaxJu);
            r.WriteDate((sbyte)room.SeatedCount);
            r.WriteDate((sbyte)room.PayType);
        }
        Send(u, r);
    }

    // 3_43: u8 10; i32 bfid; i32 bfidx; s8 state; i64 lat×1e8; i64 lon×1e8 -> every seat's GPS to the room;
    // the bots take the reporter's state and places from its position: the next seat on the same spot,
    // the others 0.05° further north each
    void Gps(User u, MessageDate m)
    {
        m.ReadByte();
        m.ReadInt32();
        m.ReadInt32();
        Room room = u.Room;
        Player p = room == null ? null : room.Find(u.Uid);
        if (p == null)
        {
            return;
        }
        p.GpsState = m.ReadSByte();
        p.Lat = m.ReadInt64() / 100000000.0;
        p.Lon = m.ReadInt64() / 100000000.0;
        for (int k = 1; p.Site >= 0 && k < 4; k++)
        {
            Player bot = room.Seats[(p.Site + k) % 4];
            if (bot != null && bot.IsBot)
            {
                bot.GpsState = p.GpsState;
                bot.Lat = p.GpsState == 1 ? p.Lat + (k - 1) * 0.05 : 0;
                bot.Lon = p.GpsState == 1 ? p.Lon : 0;
            }
        }
        room.Broadcast(room.Msg_3_43());
    }
    #endregion
}
