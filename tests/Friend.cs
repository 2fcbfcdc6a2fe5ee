// Test helper: a second human at the table. The harness runs one Unity client per process, so this one speaks the
// protocol itself with the project's MessageDate and clientSocket: it logs in, enters a room by its number and sits;
// in a hand it stakes no piao, gives three of its shortest suit, discards what it draws and passes on every discard
// it may take. What it is told of the moves and of the room's end is kept (Saw). It speaks on the voice channel as the
// client's YunvaIM stand-in does.
extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using xuelch;

public class Friend : IDisposable
{
    public readonly server::User User;
    public sbyte Site = -1;
    public volatile int Seated;         // 最后一个 3_2 (座位表) 所说的坐下人数
    readonly List<string> seen = new List<string>();
    List<sbyte> dealt = new List<sbyte>();
    volatile clientSocket socket;

    public Friend(string nick) : this(NewUser(nick))
    {
    }

    // 已有的账号 (在第二个客户端上登录)
    public Friend(server::User user)
    {
        User = user;
        Login();
    }

    static server::User NewUser(string nick)
    {
        lock (Harness.Server.Hall.Sync) return Harness.Server.Hall.Register(Guid.NewGuid().ToString("N"), string.Empty, nick, string.Empty, "1");
    }

    // 连接并登录 (掉线后再来一次)
    public void Login()
    {
        clientSocket s = new clientSocket("127.0.0.1", Harness.Server.GamePort);
        ManualResetEventSlim connected = new ManualResetEventSlim();
        s.ConnectFinish += (sock, ok) => connected.Set();
        s.SockAsyncConnect();
        connected.Wait(5000);
        socket = s;
        new Thread(() => Loop(s)) { IsBackground = true }.Start();
        MessageDate m = New(2, 1);
        m.WriteDate(User.UserId, 36);
        m.WriteDate(User.Pwd, 32);
        m.WriteDate(User.Uid);
        m.WriteDate(User.Token);
        m.WriteDate(10010);
        m.WriteDate((short)0);
        m.WriteDate(User.Sex);
        m.WriteStringLen(User.Thead);
        m.WriteDate(1);
        m.WriteDate(1);
        socket.SendMessage(m);
    }

    public void Enter(int password)
    {
        MessageDate m = New(3, 32);
        m.WriteDate((byte)10);
        m.WriteDate(password);
        m.WriteDate((byte)2);
        socket.SendMessage(m);
    }

    public void Sit(int bfid, byte site)
    {
        MessageDate m = New(3, 34);
        m.WriteDate((byte)10);
        m.WriteDate(bfid);
        m.WriteDate(bfid);
        m.WriteDate((byte)2);
        m.WriteDate(site);
        socket.SendMessage(m);
    }

    public void Drop()
    {
        clientSocket s = socket;
        socket = null;
        s.Close();
    }

    public void Dispose()
    {
        if (socket != null) Drop();
    }

    MessageDate New(int cmd, int scmd)
    {
        MessageDate m = new MessageDate();
        m.InitMessageHead((ushort)cmd, (ushort)scmd, 64, User.Uid, User.Token);
        return m;
    }

    // 4_x 的回答: 先是自己的座位
    void Answer(int scmd, params sbyte[] body)
    {
        MessageDate m = New(4, scmd);
        m.WriteDate(Site);
        foreach (sbyte b in body) m.WriteDate(b);
        socket.SendMessage(m);
    }

    void Loop(clientSocket s)
    {
        while (socket == s)
        {
            MessageDate m = s.pre_Decode();
            if (m == null) Thread.Sleep(5);
            else Handle(m);
        }
    }

    void Handle(MessageDate m)
    {
        switch (m.MessageCmd * 1000 + m.MessageSCmd)
        {
            case 3002:
                m.ReadSByte(); m.ReadInt32();
                Seated = m.ReadInt16();
                break;
            case 3034:
                if (m.ReadSByte() == 1) { m.ReadInt32(); m.ReadInt32(); Site = m.ReadSByte(); }
                break;
            case 3039:
                m.ReadSByte();
                lock (seen) seen.Add("3_39 " + m.ReadSByte());
                break;
            case 4013: Answer(13); break;
            case 4014: Answer(15, 0); break;
            case 4010:
                m.ReadSByte(); m.ReadSByte(); m.ReadInt32(); m.ReadInt16(); m.ReadSByte();     // 给谁, 庄家, 4 个骰子, 局数, 状态
                for (int n = m.ReadSByte(); n > 0; n--)
                {
                    sbyte site = m.ReadSByte(), tile = m.ReadSByte();
                    m.ReadInt16();
                    if (site == Site) dealt.Add(tile);
                }
                Answer(10);
                break;
            case 4016:
                m.ReadSByte();
                if (m.ReadSByte() == 0) Answer(16, dealt.GroupBy(v => (v - 8) / 11).Where(g => g.Count() >= 3).OrderBy(g => g.Count()).First().Take(3).ToArray());
                break;
            case 4017: Answer(17); break;
            case 4020:
                {
                    sbyte site = m.ReadSByte();
                    m.ReadSByte();
                    sbyte tile = m.ReadSByte();
                    if (site == Site && tile > 0) Answer(21, (sbyte)_PaiOper.CHUPAI, tile);    // 摸什么打什么
                    break;
                }
            case 4021:
                {
                    sbyte site = m.ReadSByte();
                    byte oper = m.ReadByte();
                    sbyte tile = m.ReadSByte();
                    m.ReadInt16(); m.ReadSByte();
                    sbyte wantOper = m.ReadSByte();
                    lock (seen) seen.Add("4_21 " + site + " " + oper + " " + tile);
                    if (oper == (byte)_PaiOper.CHUPAI && site != Site && (wantOper & (1 << Site)) == 0) Answer(21, (sbyte)_PaiOper.GUO, tile);
                    break;
                }
            case 4040:
                {
                    sbyte site = m.ReadSByte();
                    m.ReadByte(); m.ReadSByte(); m.ReadInt32(); m.ReadInt32();
                    if (m.ReadSByte() != (sbyte)_PaiOper.HU) break;
                    m.ReadUTf8String(m.ReadSByte()); m.ReadInt32(); m.ReadSByte(); m.ReadInt64();
                    int[] change = new int[4];
                    for (int n = m.ReadSByte(); n > 0; n--)
                    {
                        sbyte seat = m.ReadSByte();
                        m.ReadInt32();
                        change[seat] = m.ReadInt32();
                    }
                    lock (seen) seen.Add("4_40 " + site + " " + string.Join(" ", change));
                    break;
                }
        }
    }

    // 2 秒的语音, 如客户端的云娃替身所发: 进房间的频道 (Ui_game_speak.LoginChannel: "3075" + 房间), 发到那里
    public void Speak(int roomId)
    {
        Voice("login", "wildcard", "3075" + roomId);
        Voice("send", "wildcard", "3075" + roomId, "duration", "2000", "expand", "12:00", "file", Convert.ToBase64String(Encoding.ASCII.GetBytes("#!AMR\n")));
    }

    void Voice(string what, params string[] fields)
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", User.Uid.ToString());
        for (int i = 0; i < fields.Length; i += 2) form.AddField(fields[i], fields[i + 1]);
        WWW www = new WWW("http://yunva.example/" + what, form);
        SpinWait.SpinUntil(() => www.isDone, 5000);
    }

    // 收到过: "4_21 site oper tile" (出牌, 碰杠胡), "4_40 site change×4" (胡的算分), "3_39 sucType" (1: 房间结束)
    public bool Saw(string what)
    {
        lock (seen) return seen.Contains(what);
    }
}
