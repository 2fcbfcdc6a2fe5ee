// Playing a hand end to end: seat, deal, swap three, discards, peng/gang/hu, scoring, next hand, room over —
// through the player against the in-process server (bots in the other seats).
extern alias server;
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using xuelch;
using Room = server::Room;

public class HandTests
{
    const string Login = "UIRoot/hall_Login(Clone)/root/";
    const string Hall = "UIRoot/hall_Main(Clone)/root/";
    const string Create = "UIRoot/hall_CreateRoom(Clone)/root/";
    const string Indesk = "UIRoot/xuelch_Indesk(Clone)/root/";
    const string Hand = "GameRunObj/root/keyPoint/tHands0";
    const float Net = 60;

    static Player InRoom(params string[] createTaps)
    {
        Room.BotDelayMs = 20;
        Player p = Harness.StartClient();
        p.Until("btn_Visitors", "", Net);
        p.Do("tap " + Login + "agreement/Toggle", "tap " + Login + "btn_Visitors");
        p.Until("userInfo/nick", "", Net);
        Harness.WaitFor(() => GlobalData.Self.CurrBFConfig != null, Net);
        p.Do("tap " + Hall + "btnCreate");
        p.Do(createTaps.Select(t => "tap " + Create + t).ToArray());
        p.Do("tap " + Create + "btn_ok");
        p.Until(Indesk + "sp_site0", "", Net);
        return p;
    }

    // 手牌 (按位置从左到右)
    static sbyte[] Tiles(Player p)
    {
        return p.Resolve(Hand).GetComponentsInChildren<Majiang>(false).OrderBy(m => m.transform.localPosition.x).Select(m => m.PaiVal).ToArray();
    }

    static void TapTile(Player p, int value)
    {
        string line = p.Do("show " + Hand).Split('\n').First(l => l.EndsWith("/Child0 mesh " + value));
        p.Do("tap " + (int.Parse(line.Split(' ')[0]) - 1));
    }

    static void LogLine(string s) { System.IO.File.AppendAllText("/tmp/hand/probe.log", s + "\n"); }
    static void Log(string s) { System.IO.File.AppendAllText("/tmp/hand/probe.log", s); }

    [Fact]
    public void Probe()
    {
        Player p = InRoom();
        p.Do("tap " + Indesk + "sp_site0");
        p.Until("HuanPaiBtnArr/bt1", "", Net);
        LogLine("xoffset " + _PaiArr.xoffset + " " + _PaiArr.yoffset + " " + _PaiArr.LaiziArr);
        typeof(_PaiArr).TypeInitializer.Invoke(null, null);
        LogLine("xoffset " + _PaiArr.xoffset);
        sbyte[] hand = Tiles(p);
        LogLine("hand " + string.Join(",", hand));
        var all = (System.Collections.Generic.List<Majiang>[])typeof(_HandsPai).GetField("AllPai", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_HandsPai.Self);
        foreach (Majiang m in all[0]) Log(m.PaiVal + (m.Visible ? "" : "h") + "@" + m.transform.localPosition + "|" + m.transform.parent.name + m.transform.parent.localScale + " ");
        LogLine("");
        var bySuit = hand.GroupBy(v => (v - 8) / 11).First(g => g.Count() >= 3).Take(3).ToArray();
        foreach (sbyte v in bySuit) TapTile(p, v);
        p.Do("tap UIRoot/ui_xuelch_huanpai(Clone)/HuanPaiBtnArr/bt1");
        p.Until("showHuanpai/flagBtn", "", Net);
        Harness.WaitFor(() => false, 3);
        hand = Tiles(p);
        LogLine("hand " + string.Join(",", hand) + " left " + DeskData.Self.DeskLeftPai + " canchu " + _HandsPai.Self.CanChupai);
        foreach (Majiang m in p.Resolve(Hand).GetComponentsInChildren<Majiang>(false)) Log(m.PaiVal + ":" + m.EventsEnable + " ");
        TapTile(p, hand[0]);
        LogLine("sel " + (GameSDK.Self.CurrSelectPai == null ? "-" : GameSDK.Self.CurrSelectPai.PaiVal.ToString()));
        TapTile(p, hand[0]);
        Harness.WaitFor(() => false, 1);
        LogLine("hand " + string.Join(",", Tiles(p)));
    }
}
