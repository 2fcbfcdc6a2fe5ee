// Playing a hand end to end: seat, stake and deal, swap three, discards, peng/gang, ting, hu and scores, the
// hand's end and the next hand, the room's end and its record — through the player against the in-process
// server, which plays the other seats. Hands that need given tiles stack the wall (Room.StackNextHand).
extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using xuelch;
using Room = server::Room;

public class HandTests : IDisposable
{
    const string Hall = "UIRoot/hall_Main(Clone)/root/";
    const string Main = "UIRoot/game_main(Clone)/root/";
    const string Users = "UIRoot/xuelch_user(Clone)/root/userInfo/";
    const string Swap = "UIRoot/ui_xuelch_huanpai(Clone)/";
    const string Oper = "UIRoot/ui_xuelch_gameoper(Clone)/";
    const string Keys = "GameRunObj/root/keyPoint/";
    const string Record = "UIRoot/xuelch_zhanji(Clone)/root/";
    const string Hand = Keys + "tHands0";
    const float Net = Harness.Net;
    readonly int botDelay = Room.BotDelayMs;

    public void Dispose()
    {
        Room.BotDelayMs = botDelay;
        Room.StackNextHand = null;
    }

    // 条 万 筒 r 点的牌值
    static sbyte T(int r) { return (sbyte)(8 + r); }
    static sbyte W(int r) { return (sbyte)(19 + r); }
    static sbyte O(int r) { return (sbyte)(30 + r); }

    // 机器人的牌: 两门单张, 另一门三张用来换 (1 号位给条, 2 号位给筒, 3 号位给万); 换后仍是两门, 摸到第三门就打掉
    static readonly sbyte[][] Bots =
    {
        new[] { W(1), W(3), W(5), W(7), W(9), O(1), O(3), O(5), O(7), O(9), T(2), T(4), T(6) },
        new[] { T(1), T(3), T(5), T(7), T(9), W(1), W(3), W(5), W(7), W(9), O(2), O(4), O(6) },
        new[] { O(1), O(3), O(5), O(7), O(9), T(1), T(3), T(5), T(7), T(9), W(2), W(4), W(6) },
    };

    // 我 (庄, 0 号位) 发到 14 张, 换出 O1 O3 O5, 换进 W2 W4 W6: 打 O8 后听 T8 W8
    static readonly sbyte[] Ready = { W(3), W(4), W(5), T(6), T(6), T(6), T(8), T(8), W(8), W(8), O(8), O(1), O(3), O(5) };

    // 这个测试里 1..3 号位发到的牌 (可以改)
    readonly sbyte[][] bots = (sbyte[][])Bots.Clone();

    // 下一局 (庄家 0 号位) 的牌墙: 各家发到的牌, 然后依次摸的牌, 其余随后; 骰子 5: 换牌给下家
    void Stack(sbyte[] mine, params sbyte[] draws)
    {
        Room.StackNextHand = (wall, dice) =>
        {
            List<sbyte> rest = wall.ToList();
            sbyte[][] dealt = new[] { mine }.Concat(bots).ToArray();
            int[] next = new int[4];
            for (int i = 0; i < 53; i++)
            {
                int seat = i < 48 ? i / 4 % 4 : i < 52 ? i - 48 : 0;
                wall[i] = dealt[seat][next[seat]++];
            }
            draws.CopyTo(wall, 53);
            foreach (sbyte t in wall.Take(53 + draws.Length)) rest.Remove(t);
            rest.CopyTo(wall, 53 + draws.Length);
            dice[0] = dice[1] = 5;
        };
    }

    // 游客登录, 建房 (默认: 4局, 漂1; 另外点 options), 进房
    static Player InRoom(params string[] options)
    {
        Room.BotDelayMs = 20;
        return Harness.InRoom(null, options);
    }

    Player Seated(sbyte[] mine, params sbyte[] draws)
    {
        Stack(mine, draws);
        return SitAndSwap(InRoom());
    }

    // 坐 0 号位, 换出 O1 O3 O5, 等到庄家出第一张
    static Player SitAndSwap(Player p)
    {
        p.Do("tap UIRoot/xuelch_Indesk(Clone)/root/sp_site0");
        p.Until("HuanPaiBtnArr/bt1", Swap, Net);
        TapTiles(p, O(1), O(3), O(5));
        p.Do("tap " + Swap + "HuanPaiBtnArr/bt1");
        Harness.WaitFor(() => DeskData.Self.CurrOper == _PaiOper.DAPAI_FIR && p.Resolve(Hand).GetComponentsInChildren<Majiang>(false).Any(m => m.EventsEnable), Net);
        return p;
    }

    static Room MyRoom()
    {
        lock (Harness.Server.Hall.Sync) return Harness.Server.Hall.Rooms.Last(r => r.HostUid == GlobalData.Self.MyUID);
    }

    // 我的手牌, 从左到右
    static sbyte[] Tiles(Player p)
    {
        return p.Resolve(Hand).GetComponentsInChildren<Majiang>(false).OrderBy(m => m.transform.localPosition.x).Select(m => m.PaiVal).ToArray();
    }

    // 某组牌 (tDachu1, tCpg0 ...) 显示的牌值
    static string[] Shown(Player p, string group)
    {
        string mesh = " " + Keys + group + "/mj(Clone)/Child0 mesh ";
        return p.Do("show " + Keys + group).Split('\n').Where(l => l.Contains(mesh)).Select(l => l.Substring(l.IndexOf(mesh) + mesh.Length).Trim()).ToArray();
    }

    // 点手牌, 每个值点一张 (同值的依次点不同的牌)
    static void TapTiles(Player p, params sbyte[] values)
    {
        TouchTiles(p, "tap {0}", values);
    }

    // 对手牌执行命令 ({0} 为牌的编号), 每个值一张
    static void TouchTiles(Player p, string command, params sbyte[] values)
    {
        string[] lines = p.Do("show " + Hand).Split('\n');
        List<string> used = new List<string>();
        foreach (sbyte v in values)
        {
            string line = lines.First(l => l.EndsWith("/Child0 mesh " + v) && !used.Contains(l));
            used.Add(line);
            p.Do(string.Format(command, int.Parse(line.Split(' ')[0]) - 1));
        }
    }

    // 出牌设置为点两下 (先选中): 点两下打出, 等它出现在我的出牌里
    static void Discard(Player p, sbyte v)
    {
        int before = Shown(p, "tDachu0").Length;
        TapTiles(p, v);
        TapTiles(p, v);
        Harness.WaitFor(() => Shown(p, "tDachu0").Length > before, Net);
    }

    // 面板 i 号位的子物体是否显示
    static bool UserMark(Player p, int i, string mark)
    {
        return p.Resolve(Users + i + "/user").transform.Find(mark).gameObject.activeSelf;
    }

    // 房间结束后打开战绩 (3_41), 返回它显示的我最后的牌: 碰杠 (cpg) 和手牌 (hands) 的牌值
    static string[] FinalTiles(Player p)
    {
        p.Until(Main + "BottomAnchor/btn_zhanji", Main, Net);
        p.Do("tap " + Main + "BottomAnchor/btn_zhanji");
        string record = p.Until("lbid", Record, Net);
        return new[] { "cpg", "hands" }.Select(part => string.Join(" ", Regex.Matches(record, "max/" + part + "/\\d+ sprite (\\d+)").Select(m => m.Groups[1].Value))).ToArray();
    }

    [Fact]
    public void SeatPickerSeatsMeAndBotsFillThePlayersPanelWithDealer()
    {
        Player p = InRoom();
        string picker = p.Do("show UIRoot/xuelch_Indesk(Clone)");
        Assert.Equal(4, Enumerable.Range(0, 4).Count(i => picker.Contains("root/sp_site" + i + " [tap]")));
        p.Do("tap UIRoot/xuelch_Indesk(Clone)/root/sp_site2");
        string panel = p.Until("机器人4", Users, Net);
        Assert.DoesNotContain("sp_site", p.Do("show"));
        Assert.Equal(GlobalData.Self.MyUID, MyRoom().Seats[2].Uid);     // 3_34
        // 面板从我起逆时针: 我(2), 3, 0, 1 号位
        string[] names = { "游客" + GlobalData.Self.MyUID, "机器人4", "机器人1", "机器人2" };
        for (int i = 0; i < 4; i++)
        {
            Assert.Contains(i + "/user/lb_name label \"" + names[i] + "\"", panel);
            Assert.Contains(i + "/user/lb_fen label \"0\"", panel);
        }
        Harness.WaitFor(() => DeskHelper.Self.ZhuangSite == 2, Net);   // 房主坐庄
        Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(0, 4).Select(i => UserMark(p, i, "sp_zhuang")).ToArray());
    }

    [Fact]
    public void SeatBesideAPlayerOfTheSameIpIsRefusedAndThePickerStays()
    {
        Player p = InRoom();                                                 // 防作弊 开 (默认)
        Room room = MyRoom();
        using Friend friend = new Friend("好友");                           // 同一台机器: 同 IP
        friend.Enter(room.Password);
        friend.Sit(room.Id, 2);
        p.Until(Users + "2/user/lb_name label \"好友\"", "", Net);
        string shown = p.Do("tap UIRoot/xuelch_Indesk(Clone)/root/sp_site0", "show");
        Assert.Contains("IP相似或地理位置太近的玩家无法进入同一个牌桌。", shown);
        Assert.Contains("UIRoot/xuelch_Indesk(Clone)/root/sp_site0 [tap]", shown);   // 可以再选
        Assert.Equal(-1, DeskHelper.Self.MySite);
    }

    [Fact]
    public void StakePiaoRoundAndDiceDealShowTheHandSorted()
    {
        Stack(Ready);
        Player p = InRoom();
        p.Do("tap UIRoot/xuelch_Indesk(Clone)/root/sp_site0");
        string shown = p.Until("HuanPaiBtnArr/bt1", "", Net);
        Assert.Contains(Main + "TopLeftAnchor/lb_jushu label \"第1/4局\"", shown);     // 4_13
        Assert.Equal(1, MyRoom().Rule2);                                             // 漂: 4_14, 我 4_15 不漂, 4_18 后才发牌
        Assert.All(Enumerable.Range(0, 4), i => Assert.False(UserMark(p, i, "sp_piao")));
        Assert.Equal(new sbyte[] { 5, 5 }, DeskData.Self.SaiziArr.Take(2));          // 4_10
        Assert.Equal(108 - 53, shown.Split('\n').Count(l => l.Contains("/kp/mj(Clone)/Child0 mesh")));
        // 筒 万 条, 各自从小到大
        Assert.Equal(Ready.OrderByDescending(v => v).GroupBy(v => (v - 8) / 11).SelectMany(g => g.OrderBy(v => v)), Tiles(p));
    }

    [Fact]
    public void SwapThreeOfOneSuitLocksTheOthersReselectsAndReceivesThree()
    {
        Stack(Ready);
        Player p = InRoom();
        p.Do("tap UIRoot/xuelch_Indesk(Clone)/root/sp_site0");
        p.Until("HuanPaiBtnArr/bt1", Swap, Net);
        Majiang[] mine = p.Resolve(Hand).GetComponentsInChildren<Majiang>(false);
        TapTiles(p, O(1), T(6));
        Assert.Equal(new[] { O(1) }, _HandsPai.Self.GetAllSelectPaiInMyHands().Select(m => m.PaiVal));
        Assert.All(mine, m => Assert.Equal(m.Huase == 4, m.EventsEnable));        // 其它花色锁住
        p.Do("tap " + Swap + "HuanPaiBtnArr/bt0");
        Assert.Empty(_HandsPai.Self.GetAllSelectPaiInMyHands());
        Assert.All(mine, m => Assert.True(m.EventsEnable));
        TapTiles(p, O(3), O(5), O(1), O(8));                                       // 第四张选不上
        Assert.Equal(new[] { O(1), O(3), O(5) }, _HandsPai.Self.GetAllSelectPaiInMyHands().Select(m => m.PaiVal).OrderBy(v => v));
        p.Do("tap " + Swap + "HuanPaiBtnArr/bt1");
        Harness.WaitFor(() => Tiles(p).Length == 11, Net);                         // 4_16
        Assert.Equal(3, Shown(p, "Huanpai0").Length);
        string shown = p.Until("flagBtn sprite g_huanpaiflag1", Swap, Net);        // 4_17: 换给下家
        Assert.DoesNotContain("HuanPaiBtnArr", shown);
        Harness.WaitFor(() => Tiles(p).Length == 14, Net);
        Assert.Equal(new[] { O(1), O(3), O(5) }, DeskData.Self.MyHuanpaiValList);
        Assert.Equal(new[] { O(8), W(2), W(3), W(4), W(4), W(5), W(6), W(8), W(8), T(6), T(6), T(6), T(8), T(8) }, Tiles(p));
    }

    [Fact]
    public void DiscardByTwoDragsOrOneTapAfterTheSettingAndBotsDiscardsAndDrawsShow()
    {
        Player p = Seated(Ready, T(2), O(2), W(9), O(4));
        TouchTiles(p, "drag {0} 0 120", O(8));
        Assert.Equal(14, Tiles(p).Length);                 // 第一下只选中
        Assert.Equal(O(8), GameSDK.Self.CurrSelectPai.PaiVal);
        TouchTiles(p, "drag {0} 0 120", O(8));
        Assert.True(Harness.WaitFor(() => Shown(p, "tDachu3").Length == 1 && Tiles(p).Contains(O(4)), Net));
        Assert.Equal(new[] { "38" }, Shown(p, "tDachu0"));
        Assert.Equal(new[] { "10" }, Shown(p, "tDachu1"));
        Assert.Equal(new[] { "32" }, Shown(p, "tDachu2"));
        Assert.Equal(new[] { "28" }, Shown(p, "tDachu3"));
        Assert.Contains("lb_leftnum label \"剩余51张\"", p.Do("show " + Main));

        p.Do("tap " + Main + "TopRightAnchor/btn_menu", "tap UIRoot/game_menu(Clone)/root/TopRightAnchor/sp_setting", "wait 0.2",
            "tap UIRoot/hall_setting(Clone)/root/Chupai/tab1", "tap UIRoot/hall_setting(Clone)/root/btn_close");
        TapTiles(p, O(4));
        Assert.True(Harness.WaitFor(() => Shown(p, "tDachu0").Length == 2, Net));
        Assert.Equal(new[] { "38", "34" }, Shown(p, "tDachu0"));
        Assert.Equal(13, Tiles(p).Length);
    }

    [Fact]
    public void PengAndGangsAreOfferedWhenAllowedAndTakenOrPassed()
    {
        // 换后: O8×4 (暗杠), T8×3 (明杠), W8×2 (碰后补杠), W2×2 (碰, 过)
        sbyte[] mine = { O(8), O(8), O(8), O(8), T(8), T(8), T(8), W(8), W(8), W(2), T(5), O(1), O(3), O(5) };
        Player p = Seated(mine, T(9), T(8), T(6), T(2), O(2), W(2), T(4), T(2), O(4), W(8), T(4), O(6), W(4), W(8), T(7));
        string gang = Oper + "left/btns/Grid/2", peng = Oper + "left/btns/Grid/1", guo = Oper + "left/btns/Grid/5";
        Assert.Contains(gang, p.Until(gang, Oper, Net));
        p.Do("tap " + gang);                                                  // 暗杠, 补一张 T9
        Assert.True(Harness.WaitFor(() => Shown(p, "tCpg0").Length == 4 && Tiles(p).Contains(T(9)), Net));
        Discard(p, T(5));
        string offer = p.Until(gang, Oper, Net);                             // 1 号位打 T8
        Assert.Contains(peng, offer);
        Assert.Contains(guo, offer);
        p.Do("tap " + gang);                                                  // 明杠, 补 T6
        Assert.True(Harness.WaitFor(() => Shown(p, "tCpg0").Length == 8 && Tiles(p).Contains(T(6)), Net));
        Discard(p, T(9));
        offer = p.Until(peng, Oper, Net);                                    // 3 号位打 W2
        Assert.DoesNotContain(gang, offer);
        p.Do("tap " + guo);                                                   // 过, 摸 T4
        Assert.True(Harness.WaitFor(() => Tiles(p).Contains(T(4)), Net));
        Assert.Equal(2, Tiles(p).Count(v => v == W(2)));
        Discard(p, T(4));
        p.Until(peng, Oper, Net);                                             // 3 号位打 W8
        p.Do("tap " + peng);
        Assert.True(Harness.WaitFor(() => Shown(p, "tCpg0").Length == 11 && Tiles(p).Length == 5, Net));
        Discard(p, T(6));
        p.Until(gang, Oper, Net);                                             // 摸到第四张 W8
        p.Do("tap " + gang);                                                  // 补杠, 补 T7
        Assert.True(Harness.WaitFor(() => Shown(p, "tCpg0").Length == 12 && Tiles(p).Contains(T(7)), Net));
        Assert.Equal(new[] { "16", "16", "16", "16", "27", "27", "27", "27", "38", "38", "38", "38" }, Shown(p, "tCpg0").OrderBy(v => v));
        lock (Harness.Server.Hall.Sync) MyRoom().Close(2, "房间已解散");      // 房间结束: 战绩里是杠的顺序
        Assert.Equal("38 38 38 38 16 16 16 16 27 27 27 27", FinalTiles(p)[0]);
    }

    [Fact]
    public void WaitingHandShowsTingMarkAndTheWaitsWithTilesLeft()
    {
        Player p = Seated(Ready);
        string shown = p.Do("show");
        Assert.Contains(Main + "BottomAnchor/sp_ting [tap]", shown);
        Assert.Contains(Oper + "left/btns/Grid/4 [tap]", shown);            // 听
        p.Do("tap " + Oper + "left/btns/Grid/4");
        TapTiles(p, O(8));                                                   // 选中: 打它听哪些
        string waits = p.Do("show " + Oper + "bottom/ctingpais");
        Assert.Contains("anchor/Grid/0 sprite 16", waits);
        Assert.Contains("anchor/Grid/0/num label \"2\"", waits);
        Assert.Contains("anchor/Grid/1 sprite 27", waits);
        TapTiles(p, O(8));
        Assert.True(Harness.WaitFor(() => Tiles(p).Length == 13, Net));
        p.Do("press " + Main + "BottomAnchor/sp_ting");                    // 按住听牌标记
        waits = p.Do("show " + Main + "BottomAnchor/tingpais");
        Assert.Contains("anchor/Grid/0 sprite 16", waits);
        Assert.Contains("anchor/Grid/1 sprite 27", waits);
    }

    [Fact]
    public void FourteenTilesWithMoreThanNineWaitsShowTheTingFramesNineTiles()
    {
        // 换后 T1 T2 T3 T4 T4 W2 W3 W3 W4 W4 W5 W5 W6 W7: 打任一张后听 T1..T4 W1..W8, 共 12 种
        Player p = Seated(new[] { T(1), T(2), T(3), T(4), T(4), W(3), W(3), W(4), W(5), W(5), W(7), O(1), O(3), O(5) });
        p.Do("press " + Main + "BottomAnchor/sp_ting");
        string[] waits = p.Do("show " + Main + "BottomAnchor/tingpais").Split('\n').Where(l => Regex.IsMatch(l, "Grid/\\d sprite")).ToArray();
        Assert.Equal(9, waits.Length);
        Assert.Contains("anchor/Grid/8 sprite 24", waits[8]);
    }

    [Fact]
    public void HuOnADiscardCostsTheDiscarderTwoHusShowTogetherSelfDrawnCostsAllAndPlayGoesOn()
    {
        bots[1] = new[] { T(3), T(7), W(1), W(2), W(3), W(4), W(5), W(6), W(9), W(9), O(2), O(4), O(6) };  // 换后听 T5 T8
        Player p = Seated(Ready, T(8), T(2), O(2), W(9), W(8), T(4));
        Discard(p, O(8));
        string hu = Oper + "left/btns/Grid/3";
        string offer = p.Until(hu, Oper, Net);                               // 1 号位打 T8
        Assert.Contains(Oper + "left/btns/Grid/1", offer);
        p.Do("tap " + hu);
        string panel = p.Until("1/user/piaofen/text label \"-2\"", Users, Net);   // 4_40 ×2, 一起显示: 只有 1 号位付
        Assert.Contains("0/user/piaofen/text label \"+1\"", panel);
        Assert.Contains("0/user/piaofen/huname label \"屁胡\"", panel);
        Assert.Contains("2/user/piaofen/text label \"+1\"", panel);
        Assert.Contains("0/user/lb_fen label \"1\"", panel);
        Assert.Contains("3/user/lb_fen label \"0\"", panel);
        Assert.Equal(new[] { "16" }, Shown(p, "tBuh0"));
        // 血流: 接着打, 我自摸 W8, 其他三家各付 2
        p.Until(hu, Oper, Net);
        p.Do("tap " + hu);
        panel = p.Until("0/user/piaofen/text label \"+6\"", Users, Net);
        Assert.Contains("0/user/lb_fen label \"7\"", panel);
        Assert.Contains("2/user/lb_fen label \"-1\"", panel);
        Assert.Contains("3/user/lb_fen label \"-2\"", panel);
        Assert.Equal(new[] { "16", "27" }, Shown(p, "tBuh0"));
        Assert.True(Harness.WaitFor(() => Shown(p, "tDachu1").Length == 3, Net));   // 1 号位接着摸打
        Assert.True(MyRoom().HandRunning);
    }

    [Fact]
    public void FriendsWaitForEachOtherThenPlayAHandSeeingEachOthersMovesAndDrop()
    {
        Stack(Ready, T(2), T(8));
        Player p = InRoom("tap UIRoot/hall_CreateRoom(Clone)/root/gaojiRoot/Toggle0");   // 同一台机器: 关掉防作弊 (同 IP 不能同桌)
        Room room = MyRoom();
        using Friend friend = new Friend("好友");
        friend.Enter(room.Password);
        friend.Sit(room.Id, 2);
        string table = p.Until(Users + "2/user/lb_name label \"好友\"", "", Net);  // 3_2: 好友坐下, 机器人等我
        Assert.Contains("root/sp_site1 [tap]", table);
        Assert.DoesNotContain("root/sp_site2 [tap]", table);
        Assert.DoesNotContain("机器人", table);

        SitAndSwap(p);                                                       // 我坐下: 机器人坐满, 开局
        Discard(p, O(8));
        string hu = Oper + "left/btns/Grid/3";
        p.Until(hu, Oper, Net);                                              // 1 号位打 T2, 好友摸 T8 打出
        Assert.Equal(new[] { "16" }, Shown(p, "tDachu2"));
        Assert.Equal(new[] { "10" }, Shown(p, "tDachu1"));
        Assert.True(friend.Saw("4_21 0 " + (int)_PaiOper.CHUPAI + " " + O(8)));

        Func<bool> dropped = () => p.Resolve("UIRoot/xuelch_user(Clone)/root/sp_netstate").transform.Find("sp_state2").gameObject.activeSelf;
        friend.Drop();
        Assert.True(Harness.WaitFor(dropped, Net));
        friend.Login();                                                      // 重连: 回到牌局
        Assert.True(Harness.WaitFor(() => !dropped(), Net));

        p.Do("tap " + hu);
        string panel = p.Until("2/user/piaofen/text label \"-1\"", Users, Net);
        Assert.Contains("0/user/piaofen/text label \"+1\"", panel);
        Assert.True(Harness.WaitFor(() => friend.Saw("4_40 0 1 0 -1 0"), Net));
    }

    [Fact]
    public void WallEndChargesTheFriendStillHoldingThreeSuitsAsHuazhuInTheHandsScores()
    {
        // 好友 (2 号位) 换出 T1 T3 T5, 换进 T2 T4 T6: 三门单张, 摸什么打什么, 到底仍是花猪
        bots[1] = new[] { T(1), T(3), T(5), T(7), W(1), W(3), W(5), W(7), O(1), O(3), O(5), O(7), O(9) };
        Stack(Ready, T(8));
        Player p = InRoom("tap UIRoot/hall_CreateRoom(Clone)/root/gaojiRoot/Toggle0");
        Room room = MyRoom();
        using Friend friend = new Friend("好友");
        friend.Enter(room.Password);
        friend.Sit(room.Id, 2);
        Assert.True(SpinWait.SpinUntil(() => friend.Site == 2, 10000));
        SitAndSwap(p);
        Discard(p, O(8));
        p.Until(Oper + "left/btns/Grid/3", Oper, Net);
        p.Do("tap " + Oper + "left/btns/Grid/3");                           // 胡了以后自动摸打到底
        p.Until("2/user/piaofen/huname label \"【花猪】\"", Users, Net);     // 4_40 查花猪
        Assert.Contains("2/user/piaofen/text label \"-3\"", p.Do("wait 0.3", "show " + Users));   // 付给其他三家
        p.Until(Main + "BottomAnchor/btn_next", Main, Net);
        Assert.Equal(room.Seats.Select(s => s.Score), room.Hands[0].Scores);
    }

    [Fact]
    public void WallRunsOutHandsAreShownAndNextHandStartsOnTheButton()
    {
        Player p = Seated(Ready, T(8));
        Discard(p, O(8));
        p.Until(Oper + "left/btns/Grid/3", Oper, Net);
        p.Do("tap " + Oper + "left/btns/Grid/3");                           // 胡了以后自动摸打到底
        string shown = p.Until(Main + "BottomAnchor/btn_next", Main, Net);   // 4_49, 3_39
        Assert.Contains("lb_leftnum label \"剩余0张\"", shown);
        string[] others = Shown(p, "tHands1");
        Assert.NotEmpty(others);
        Assert.DoesNotContain("1", others);                                  // 亮牌
        Assert.False(MyRoom().HandRunning);

        p.Do("tap " + Main + "BottomAnchor/btn_next");                       // 3_37
        shown = p.Until("lb_jushu label \"第2/4局\"", Main, Net);
        Assert.DoesNotContain("btn_next", shown);
        p.Until("HuanPaiBtnArr/bt1", Swap, Net);
        Assert.Equal(0, DeskHelper.Self.ZhuangSite);                         // 先胡的坐庄
        Assert.Equal(14, Tiles(p).Length);
    }

    [Fact]
    public void LastHandEndsTheRoomWithRecordShareAndBackToHall()
    {
        Player p = Seated(Ready, T(8));
        Room room = MyRoom();
        lock (Harness.Server.Hall.Sync) room.MaxJu = 1;                      // 这一局就是最后一局
        Discard(p, O(8));
        p.Until(Oper + "left/btns/Grid/3", Oper, Net);
        p.Do("tap " + Oper + "left/btns/Grid/3");
        string shown = p.Until(Main + "BottomAnchor/btn_zhanji", Main, Net); // 3_41, 3_39
        Assert.DoesNotContain("btn_next", shown);

        sbyte[] hand = Tiles(p).OrderBy(v => v).ToArray();                   // 4_49 亮出的 (胡后自动打出的不一定是摸到的那张)
        Assert.Equal(13, hand.Length);
        Assert.Equal(new[] { "", string.Join(" ", hand) }, FinalTiles(p));     // 3_41: 手牌, 没有碰杠
        string record = p.Do("show " + Record);
        Assert.Contains("info/lbid label \"" + room.Password + "\"", record);
        Assert.Contains("info/lbwanfa label \"漂1\"", record);
        int[] scores = room.Seats.Select(s => s.Score).ToArray();
        Assert.Contains("/nick label \"游客" + GlobalData.Self.MyUID + "\"", record);
        Assert.Contains("user0/lbdefen label \"" + scores.Max() + "\"", record);     // 分高的在前
        Assert.Contains("user3/lbdefen label \"" + scores.Min() + "\"", record);

        string jpg = Path.Combine(Application.persistentDataPath, "shareImg.png");
        string android = Harness.Console(() => p.Do("tap " + Record + "btn_share"), "doAndroidMessage 6");
        Assert.Contains("\"showtype\":2,\"sharetype\":0,\"title\":\"约战血流成河\"", android);
        Assert.Contains("\"url\":\"" + jpg + "\"", android);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(jpg).Take(2));

        p.Do("tap " + Record + "btn_back");
        shown = p.Until(Hall + "btnCreate", "", Net);
        Assert.DoesNotContain("game_main", shown);
        Assert.DoesNotContain("xuelch_zhanji", shown);
    }
}
