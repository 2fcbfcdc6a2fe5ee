// Room actions end to end: the menu (leave, dissolve and its vote, settings), chat phrases, faces and thrown
// effects, voice, spectating and player info with GPS — through the player against the in-process server.
extern alias server;
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Room = server::Room;

public class RoomActionTests
{
    const string Hall = "UIRoot/hall_Main(Clone)/root/";
    const string Main = "UIRoot/game_main(Clone)/root/";
    const string Menu = "UIRoot/game_menu(Clone)/root/TopRightAnchor/";
    const string Tip = "UIRoot/hall_Tip(Clone)/root/";
    const string Vote = "UIRoot/xuelch_jiesan(Clone)/root/";
    const string Users = "UIRoot/xuelch_user(Clone)/root/userInfo/";
    const string Chat = "UIRoot/game_voice(Clone)/root/TopRightAnchor/";
    const string Info = "UIRoot/game_UserInfo(Clone)/root/";
    const float Net = Harness.Net;

    // 游客建房进房; sit: 坐 0 号位 (机器人坐满, 开局)
    static Player InRoom(bool sit)
    {
        Player p = Harness.InRoom();
        if (sit)
        {
            p.Do("tap UIRoot/xuelch_Indesk(Clone)/root/sp_site0");
            Harness.WaitFor(() => DeskHelper.Self.IsGameBegin, Net);
        }
        return p;
    }

    // 好友进房看着, 房主坐 0 号位: 有人没坐, 不开局
    static Friend SitWhileFriendWatches(Player p, Room room)
    {
        Friend friend = new Friend("好友");
        friend.Enter(room.Password);
        Assert.True(SpinWait.SpinUntil(() => { lock (Harness.Server.Hall.Sync) return room.Watchers.Count == 2; }, 10000));
        p.Do("tap UIRoot/xuelch_Indesk(Clone)/root/sp_site0");
        Harness.WaitFor(() => DeskHelper.Self.MySite == 0, Net);
        return friend;
    }

    static Room MyRoom()
    {
        lock (Harness.Server.Hall.Sync) return Harness.Server.Hall.Rooms.Last(r => r.HostUid == GlobalData.Self.MyUID);
    }

    // 坐下报的位置 (3_43) 回来了: 机器人照着它摆好了
    static bool GpsReported()
    {
        return GpsManager.Self.PlayerGPS[3] != null && GpsManager.Self.PlayerGPS[3].openstate == 1;
    }

    static bool Enabled(Player p, string item)
    {
        return p.Resolve(Menu + item).GetComponent<BoxCollider2D>().enabled;
    }

    static bool Active(Player p, string parent, string child)
    {
        return p.Resolve(parent).transform.Find(child).gameObject.activeSelf;
    }

    [Fact]
    public void MenuBeforeFirstHandOpensSettingsLeavesAndDissolvesSeatedAtOnceBothBackToHall()
    {
        Player p = InRoom(false);
        Assert.Contains("lb_room label \"房号:" + MyRoom().Password + "\"", p.Do("show " + Main + "TopLeftAnchor"));   // 进房就显示本房的房号
        p.Do("tap " + Main + "TopRightAnchor/btn_menu");
        Assert.True(Enabled(p, "sp_likai") && Enabled(p, "sp_jiesan"));     // 房主, 未开局
        p.Do("tap " + Menu + "sp_setting");
        Assert.Contains("hall_setting(Clone)/root/Chupai/tab0", p.Do("show"));

        p.Do("tap UIRoot/hall_setting(Clone)/root/btn_close", "tap " + Main + "TopRightAnchor/btn_menu", "tap " + Menu + "sp_likai");
        Assert.Contains("lbCoin label \"96\"", p.Until("roomList/ScrollView/Grid/0 [tap]", Hall, Net));   // 建房扣了钻石 (4局 1 钻, 房主付四人的)
        Assert.DoesNotContain("game_main", p.Do("show"));

        p.Do("tap " + Hall + "left/roomList/ScrollView/Grid/0");
        p.Until("xuelch_Indesk(Clone)/root/sp_site0", "", Net);
        using Friend friend = SitWhileFriendWatches(p, MyRoom());
        p.Do("tap " + Main + "TopRightAnchor/btn_menu", "tap " + Menu + "sp_jiesan");
        Assert.Contains("解散房间不扣钻石，是否解散？", p.Do("show " + Tip));
        p.Do("tap " + Tip + "btnOK2");
        Assert.Contains("btnOK/Label label \"返回大厅\"", p.Until("房间已解散", Tip, Net));
        p.Do("tap " + Tip + "btnOK");
        Assert.Contains("lbCoin label \"100\"", p.Until("btnCreate", Hall, Net));   // 不扣钻石
        Assert.True(MyRoom().Closed);
        Assert.True(Harness.WaitFor(() => friend.Saw("3_39 1"), Net));
    }

    [Fact]
    public void SeatedPlayerLeavesBeforeTheFirstHandAndAFriendTakesTheSeat()
    {
        Player p = Harness.InRoom();
        Room room = MyRoom();
        using Friend friend = SitWhileFriendWatches(p, room);
        Assert.True(SpinWait.SpinUntil(() => friend.Seated == 1, 10000));
        p.Do("tap " + Main + "TopRightAnchor/btn_menu", "tap " + Menu + "sp_likai");
        Assert.DoesNotContain("game_main", p.Until("btnCreate", Hall, Net));
        Assert.True(SpinWait.SpinUntil(() => friend.Seated == 0, 10000));      // 好友的桌上座位空了
        friend.Sit(room.Id, 0);
        Assert.True(SpinWait.SpinUntil(() => friend.Site == 0, 10000));
    }

    [Fact]
    public void VoteUnansweredForItsTimeDissolvesTheRoom()
    {
        Player p = Harness.InRoom();
        Room room = MyRoom();
        using Friend friend = SitWhileFriendWatches(p, room);
        friend.Sit(room.Id, 2);         // 机器人坐满, 开局; 好友不投票
        Assert.True(SpinWait.SpinUntil(() => friend.Site == 2, 10000));
        Harness.WaitFor(() => DeskHelper.Self.IsGameBegin, Net);
        int voteMs = Room.VoteMs;
        Room.VoteMs = 2000;
        try
        {
            p.Do("tap " + Main + "TopRightAnchor/btn_menu", "tap " + Menu + "sp_jiesan");
            Assert.Matches("lb_time label \"[12]s\"", p.Until("lb_time", Vote, Net));     // 投票的时间
            p.Until("房间已解散", Tip, Net);
            Assert.True(room.Closed);
        }
        finally
        {
            Room.VoteMs = voteMs;
        }
    }

    [Fact]
    public void DissolveDuringPlayIsVotedRefusalGoesOnAgreementEndsRoom()
    {
        Player p = InRoom(true);
        p.Do("tap " + Main + "TopRightAnchor/btn_menu");
        Assert.False(Enabled(p, "sp_likai"));
        Assert.True(Enabled(p, "sp_jiesan"));

        // 机器人申请, 玩家拒绝
        Room room = MyRoom();
        p.Do("tap " + Menu + "sp_menu");
        lock (Harness.Server.Hall.Sync) room.Vote(1, 0);
        string vote = p.Until("btn_no", Vote, Net);
        Assert.Contains("lb_details label \"[884423]玩家[-][4D6EB4]机器人2[-]", vote);
        Assert.Matches("lb_time label \"(60|5[0-9])s\"", vote);      // 60 秒倒计时
        p.Do("tap " + Vote + "btn_no");
        p.Until("拒绝", Tip, Net);
        Assert.Contains("由于玩家[4D6EB4]游客" + GlobalData.Self.MyUID + "[-]拒绝，房间解散失败，游戏继续。", p.Do("show " + Tip));
        Assert.False(room.Closed);

        // 玩家申请: 等待其他人, 倒计时, 机器人同意, 房间结束
        p.Do("tap " + Tip + "btnOK", "tap " + Main + "TopRightAnchor/btn_menu", "tap " + Menu + "sp_jiesan");
        vote = p.Until("lb_time", Vote, Net);
        Assert.DoesNotContain("btn_no", vote);
        Assert.True(Active(p, "UIRoot/xuelch_jiesan(Clone)/root", "lb_wait"));
        Assert.Contains("lb_details label \"[884423]玩家[-][4D6EB4]游客" + GlobalData.Self.MyUID, vote);
        string over = p.Until("房间已解散", "", Net);
        Assert.DoesNotContain(Vote, over);
        Assert.Contains(Main + "BottomAnchor/btn_zhanji [tap]", over);
        Assert.True(room.Closed);
        p.Do("tap " + Tip + "btnOK", "tap " + Main + "BottomAnchor/btn_zhanji", "tap UIRoot/xuelch_zhanji(Clone)/root/btn_back");
        Assert.DoesNotContain("game_main", p.Until("btnCreate", Hall, Net));
    }

    [Fact]
    public void ChatPhraseFaceAndThrownEffectReachTheTableWithCoolDown()
    {
        Player p = InRoom(true);
        p.Do("tap " + Main + "RightAnchor/btn_chat", "wait 0.1", "tap " + Chat + "rootvoice/ScrollView/grid/1/bg");
        Assert.Contains("0/user/voice/lb label \"大家好，很高兴见到各位\"", p.Until("voice/lb", Users, Net));

        p.Do("tap " + Main + "RightAnchor/btn_chat", "tap " + Chat + "rootvoice/ScrollView/grid/2/bg");
        Assert.True(Active(p, Chat + "rootvoice", "prompt"));   // 冷却中: 提示, 不发送

        Assert.Contains(Chat + "title0 toggle off", p.Do("tap " + Chat + "title1", "show " + Chat));
        Assert.False(Active(p, Chat.TrimEnd('/'), "rootvoice"));
        p.Do("tap " + Chat + "rootface/grid/3");
        Assert.Contains("0/user/effani/img sprite bq_3_", p.Until("bq_3_", Users, Net));

        p.Do("tap " + Users + "2/user/sp_bg", "tap " + Info + "ScrollView/Grid/2");
        Assert.Contains("2/user/effani/img sprite tx_2_", p.Until("tx_2_", Users, Net));
    }

    [Fact]
    public void VoiceHeldIsSentAndShownDraggedAwayOrTooShortIsDropped()
    {
        Player p = InRoom(true);
        string button = Main + "RightAnchor/btn_voice";
        Func<bool> spoke = () => Ui_game_speak.Self.dicspeakHistory.ContainsKey(GlobalData.Self.MyUID);

        p.Do("press " + button, "wait 0.5", "release " + button, "wait 0.5");
        Assert.False(spoke());      // 太短

        p.Do("press " + button, "move " + button + " 0 150");
        Assert.True(Active(p, "UIRoot/game_speak(Clone)/root", "break"));
        p.Do("wait 2", "release " + button, "wait 0.5");
        Assert.False(spoke());      // 拖开取消

        p.Do("press " + button, "wait 2", "release " + button, "wait 0.1");
        Assert.True(spoke());
        Assert.InRange(Ui_game_speak.Self.dicspeakHistory[GlobalData.Self.MyUID].Time, 1900, 2100);
        Assert.True(Active(p, Users + "0/user", "speaker"));
        Assert.True(Harness.WaitFor(() => Ui_game_speak.Self.dicspeakHistory[GlobalData.Self.MyUID].Url.StartsWith("http://yunva.example/"), Net));  // 频道也送给发送者
        Engine.Step(2.5f);
        Assert.False(Active(p, Users + "0/user", "speaker"));   // 播完
    }

    [Fact]
    public void FriendsVoiceShowsTheSpeakerAtTheFriendsSeatUnlessOthersVoiceIsOff()
    {
        Player p = Harness.InRoom(null, "tap UIRoot/hall_CreateRoom(Clone)/root/gaojiRoot/Toggle0");   // 同一台机器: 关掉防作弊
        Room room = MyRoom();
        using Friend friend = new Friend("好友");
        friend.Enter(room.Password);
        friend.Sit(room.Id, 2);
        p.Until(Users + "2/user/lb_name label \"好友\"", "", Net);
        string[] otherVoice = { "tap " + Main + "TopRightAnchor/btn_menu", "tap " + Menu + "sp_setting", "wait 0.1", "tap UIRoot/hall_setting(Clone)/root/playOwn/tab1", "tap UIRoot/hall_setting(Clone)/root/btn_close" };

        p.Do(otherVoice);                                       // 别人语音 关
        friend.Speak(room.Id);
        Harness.WaitFor(() => { lock (Harness.Server.Voice.Sync) return !Harness.Server.Voice.Held.ContainsKey(GlobalData.Self.MyUID.ToString()); }, Net);
        Assert.False(Harness.WaitFor(() => Active(p, Users + "2/user", "speaker"), 3));

        p.Do(otherVoice);                                       // 开
        friend.Speak(room.Id);
        Assert.True(Harness.WaitFor(() => Active(p, Users + "2/user", "speaker"), Net));
    }

    [Fact]
    public void SpectatorSeesVisitorViewGpsDistancesAndTurnsTheTable()
    {
        Environment.SetEnvironmentVariable("XUELCH_GPS", "30.5,104");
        try
        {
            InRoom(true);
            Harness.WaitFor(GpsReported, Net);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XUELCH_GPS", null);
        }
        string password = MyRoom().Password.ToString();
        Engine.Quit();  // 房主的客户端退出, 牌局留在服务器上

        Player p = Harness.Visitor();
        p.Do("tap " + Hall + "btnJoin");
        foreach (char digit in password)
        {
            p.Do("tap UIRoot/hall_JoinRoom(Clone)/root/right/Grid/" + digit);
        }
        Assert.Contains(Users + "1/user/lb_name label \"机器人2\"", p.Until("game_Vistor(Clone)/root/1 [tap]", "", Net));
        p.Do("tap " + Users + "0/user/sp_bg", "tap " + Info + "bg1/GPS");   // 进房时收到 3_43
        string shown = p.Until("3/user/sp_gps_show/gps_dis", Users, Net);
        Assert.Contains("1/user/sp_gps_show/gps_dis label \"0m\"", shown);
        Assert.Contains("2/user/sp_gps_show/gps_dis label \"6km\"", shown);
        Assert.Contains("3/user/sp_gps_show/gps_dis label \"11km\"", shown);
        p.Do("tap UIRoot/game_Vistor(Clone)/root/1");
        Assert.Contains(Users + "0/user/lb_name label \"机器人2\"", p.Until("game_Vistor(Clone)/root/1 [tap]", "", Net));
        Assert.Equal(270f, xuelch.GameRunObj.Self.root.localEulerAngles.y, 1);
    }

    [Fact]
    public void PlayerInfoShowsIdentityAndGpsDistancesWithWarnings()
    {
        Player p = InRoom(true);
        Harness.WaitFor(() => xuelch.DeskData.Self.isbegingame, Net);   // 发牌 (4_10)
        Harness.WaitFor(() => false, 16);   // 15 秒后提示
        Assert.Contains("游客" + GlobalData.Self.MyUID + "  机器人2  机器人3  机器人4  玩家未开启定位", p.Do("show UIRoot/xuelch_notice"));
        p.Do("tap " + Users + "2/user/sp_bg");
        string info = p.Do("show " + Info);
        Assert.Contains("lb_name label \"机器人3\"", info);
        Assert.Contains("lb_id label \"" + MyRoom().Seats[2].Uid + "\"", info);
        Assert.Contains("lb_ip label \"10.0.0.3\"", info);

        Environment.SetEnvironmentVariable("XUELCH_GPS", "30.5,104");
        try
        {
            p = InRoom(true);
            Harness.WaitFor(GpsReported, Net);
            p.Do("tap " + Users + "0/user/sp_bg", "tap " + Info + "bg1/GPS");
            string shown = p.Until("3/user/sp_gps_show/gps_dis", Users, Net);
            Assert.Contains("1/user/sp_gps_show/gps_dis label \"0m\"", shown);
            Assert.Contains("2/user/sp_gps_show/gps_dis label \"6km\"", shown);
            Assert.Contains("3/user/sp_gps_show/gps_dis label \"11km\"", shown);
            Assert.Contains("游客" + GlobalData.Self.MyUID + "和机器人2   玩家距离过近", p.Until("距离过近", "UIRoot/xuelch_notice", Net));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XUELCH_GPS", null);
        }
    }

    [Fact]
    public void GpsDistanceOfPlayersAFewHundredMetresApartAndAcrossTheEquator()
    {
        Assert.InRange(GpsManager.Self.GetDis(104f, 30.5f, 104f, 30.503f), 300f, 370f);    // 0.003° ≈ 334 m: 不算过近
        Assert.InRange(GpsManager.Self.GetDis(104f, 0.1f, 104f, -0.1f), 21000f, 23500f);   // 赤道南北各 0.1° ≈ 22 km
    }
}
