// Rebuilding a table from recorded state, end to end: reconnecting in the middle of a hand (4_60/4_61) and the
// playback of a recorded hand from the records (HTTP 10001/8) — through the player against the in-process server.
extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Room = server::Room;

public class ReplayTests : IDisposable
{
    const string Hall = "UIRoot/hall_Main(Clone)/root/";
    const string Main = "UIRoot/game_main(Clone)/root/";
    const string Oper = "UIRoot/ui_xuelch_gameoper(Clone)/left/btns/Grid/";
    const string Keys = "GameRunObj/root/keyPoint/";
    const string Mesh = "/mj(Clone)/Child0 mesh ";
    const float Net = Harness.Net;
    readonly int botDelay = Room.BotDelayMs;

    public void Dispose()
    {
        Room.BotDelayMs = botDelay;
    }

    // 游客建房, 坐 0 号位 (机器人坐满, 开局)
    static Player Seated(string data)
    {
        Room.BotDelayMs = 20;
        Player p = Harness.InRoom(data);
        p.Do("tap UIRoot/xuelch_Indesk(Clone)/root/sp_site0");
        return p;
    }

    // keyPoint 下每组牌 (手牌, 碰杠, 打出, 胡牌) 的 (show 编号, 牌值)
    static Dictionary<string, List<(int n, string v)>> Tiles(string shown)
    {
        Dictionary<string, List<(int, string)>> groups = new Dictionary<string, List<(int, string)>>();
        foreach (string line in shown.Split('\n'))
        {
            int key = line.IndexOf(" " + Keys), mesh = line.IndexOf(Mesh);
            if (key < 0 || mesh < 0) continue;
            string group = line.Substring(key + 1 + Keys.Length, mesh - key - 1 - Keys.Length);
            if (!groups.ContainsKey(group)) groups[group] = new List<(int, string)>();
            groups[group].Add((int.Parse(line.Substring(0, key)) - 1, line.Substring(mesh + Mesh.Length).Trim()));
        }
        return groups;
    }

    static List<(int n, string v)> Group(string shown, string group)
    {
        List<(int, string)> tiles;
        return Tiles(shown).TryGetValue(group, out tiles) ? tiles : new List<(int, string)>();
    }

    // 桌面: 各组牌 (手牌排序), 牌墙剩余, 局数, 分数
    static string Table(string shown)
    {
        IEnumerable<string> groups = Tiles(shown).Where(g => g.Key.StartsWith("t")).OrderBy(g => g.Key)
            .Select(g => g.Key + ":" + string.Join(",", g.Key.StartsWith("tHands") ? g.Value.Select(t => t.v).OrderBy(v => v) : g.Value.Select(t => t.v)));
        IEnumerable<string> labels = shown.Split('\n').Where(l => l.Contains("lb_leftnum") || l.Contains("lb_jushu") || l.Contains("/lb_fen ")).Select(l => l.Substring(l.IndexOf(' ') + 1));
        int wall = shown.Split('\n').Count(l => l.Contains("GameRunObj/root/desk/") && l.Contains(" mesh "));
        return string.Join("\n", groups.Concat(labels)) + "\nwall:" + wall;
    }

    static int Left(string shown)
    {
        string line = shown.Split('\n').First(l => l.Contains("lb_leftnum"));
        return int.Parse(line.Substring(line.IndexOf("剩余") + 2).TrimEnd('张', '"'));
    }

    // 替玩家打到 done: 换三张 (够三张的花色), 碰, 其余过, 轮到就打第二张
    static void Play(Player p, Func<string, bool> done, float seconds = 120)
    {
        bool reached = Harness.WaitFor(() =>
        {
            string shown = p.Do("show");
            if (done(shown)) return true;
            List<(int n, string v)> hand = Group(shown, "tHands0");
            if (shown.Contains("HuanPaiBtnArr/bt1 "))
            {
                IEnumerable<(int n, string v)> three = hand.GroupBy(t => (int.Parse(t.v) - 8) / 11).First(g => g.Count() >= 3).Take(3);
                p.Do(three.Select(t => "tap " + t.n).Concat(new[] { "tap UIRoot/ui_xuelch_huanpai(Clone)/HuanPaiBtnArr/bt1" }).ToArray());
            }
            else if (shown.Contains(Oper + "1 ")) p.Do("tap " + Oper + "1");
            else if (shown.Contains(Oper + "5 ")) p.Do("tap " + Oper + "5");
            else if (hand.Count % 3 == 2) p.Do("tap " + hand[1].n, "tap " + hand[1].n);
            return false;
        }, seconds);
        Assert.True(reached, "not reached:\n" + Table(p.Do("show")));
    }

    // 轮到自己且无待选操作, 每家至少打出 discards 张
    static Func<string, bool> MyTurnAfter(int discards)
    {
        return s => Group(s, "tHands0").Count % 3 == 2 && !s.Contains(Oper) && Enumerable.Range(0, 4).All(i => Group(s, "tDachu" + i).Count >= discards);
    }

    [Fact]
    public void ReconnectMidHandRestoresTheTableAndPlayGoesOn()
    {
        string data = Path.Combine(Path.GetTempPath(), "xuelch-" + Guid.NewGuid().ToString("N"));
        Player p = Seated(data);

        // 服务器断开连接: 客户端自己重连, 重登录, 回到牌桌
        Play(p, MyTurnAfter(1));
        Harness.WaitFor(() => false, 1);
        string before = Table(p.Do("show"));
        server::Conn dropped;
        lock (Harness.Server.Hall.Sync) dropped = Harness.Server.Hall.FindUser(GlobalData.Self.MyUID).Conn;
        dropped.Close();
        Assert.True(Harness.WaitFor(() => { lock (Harness.Server.Hall.Sync) return Harness.Server.Hall.FindUser(GlobalData.Self.MyUID).Conn is server::Conn c && c != dropped; }, Net));
        Harness.WaitFor(() => false, 3);
        Assert.Equal(before, Table(p.Do("show")));

        // 退出再启动 (保存的用户自动登录)
        Play(p, MyTurnAfter(3));
        Harness.WaitFor(() => false, 1);
        before = Table(p.Do("show"));
        Engine.Quit();
        p = Harness.StartClient(data);
        string shown = p.Until("tDachu3", "", Net);
        Assert.Equal(before, Table(shown));

        // 接着打: 出牌, 下家摸牌
        Play(p, s => Group(s, "tDachu0").Count > Group(shown, "tDachu0").Count && Left(s) < Left(shown));
    }

    [Fact]
    public void RecordedHandPlaysBackInOrderPausesAndLeavesToHall()
    {
        Player p = Seated(null);
        string dealt = null;
        Play(p, s =>
        {
            if (dealt == null && s.Contains("HuanPaiBtnArr/bt1 ")) dealt = Table(s).Split('\n').First(l => l.StartsWith("tHands0:"));
            return s.Contains(Main + "BottomAnchor/btn_next");
        }, 300);
        Assert.NotNull(dealt);
        Harness.WaitFor(() => false, 3);
        string live = Table(p.Do("show"));

        // 房间结束 (4 局只打了 1 局就解散), 回大厅, 战绩 → 详情 → 回放
        p.Do("tap " + Main + "TopRightAnchor/btn_menu", "tap UIRoot/game_menu(Clone)/root/TopRightAnchor/sp_jiesan");
        p.Until("房间已解散", "UIRoot/hall_Tip", Net);
        p.Do("tap UIRoot/hall_Tip(Clone)/root/btnOK");
        p.Until("btn_zhanji", Main, Net);
        p.Do("tap " + Main + "BottomAnchor/btn_zhanji", "tap UIRoot/xuelch_zhanji(Clone)/root/btn_back");
        p.Until("btnCreate", Hall, Net);
        p.Do("tap " + Hall + "top/btnArr/btn1");
        p.Until("Grid/0/btn_Details", "UIRoot/hall_Record", Net);
        p.Do("tap UIRoot/hall_Record(Clone)/root/ScrollView/Grid/0/btn_Details");
        Assert.Contains("Grid/0/lb_number label \"第1局\"", p.Until("Grid/0/btn_playback", "UIRoot/hall_RecordDetails", Net));
        p.Do("tap UIRoot/hall_RecordDetails(Clone)/root/ScrollView/Grid/0/btn_playback");

        // 发牌: 自己的手牌同实战
        const string Pause = "UIRoot/game_replaypause(Clone)/root/BottomAnchor/btn_pause";
        Assert.Contains(Pause + " sprite btn_pause", p.Until("btn_pause", "", Net));
        Assert.True(Harness.WaitFor(() => Table(p.Do("show")).Contains(dealt + "\n"), Net), dealt);

        // 暂停时桌面不动, 继续后接着放
        Harness.WaitFor(() => false, 20);
        p.Do("tap " + Pause);
        string paused = Table(p.Do("show"));
        Assert.Contains(Pause + " sprite btn_play", p.Do("show"));
        Harness.WaitFor(() => false, 10);
        Assert.Equal(paused, Table(p.Do("show")));
        p.Do("tap " + Pause);

        // 放完: 打出, 碰杠, 胡牌, 分数都同实战结束时的桌面
        string replayed = null;
        for (int t = 0; t < 900 && replayed != live; t++)
        {
            Engine.Step(1);
            replayed = Table(p.Do("show"));
        }
        Assert.Equal(live, replayed);

        // 离开回放回大厅
        p.Do("tap " + Main + "TopRightAnchor/btn_menu", "tap UIRoot/game_menu(Clone)/root/TopRightAnchor/sp_likai");
        p.Until("btnCreate", Hall, Net);
        string hall = p.Do("show");
        Assert.DoesNotContain("game_main", hall);
        Assert.DoesNotContain("btn_pause", hall);
    }
}
