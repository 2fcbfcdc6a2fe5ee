// Hall jobs end to end: start-up and update, visitor login, create room, join by number and from the list,
// settings and switch account, heartbeat and the exit dialog — through the player against the in-process server.
extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using Xunit;
using Room = server::Room;

public class HallTests
{
    const string Login = "UIRoot/hall_Login(Clone)/root/";
    const string Hall = "UIRoot/hall_Main(Clone)/root/";
    const string Create = "UIRoot/hall_CreateRoom(Clone)/root/";
    const string Join = "UIRoot/hall_JoinRoom(Clone)/root/";
    const string Setting = "UIRoot/hall_setting(Clone)/root/";
    const string Tip = "UIRoot/hall_Tip(Clone)/root/";
    const float Net = Harness.Net;

    static Room MyRoom()
    {
        lock (Harness.Server.Hall.Sync) return Harness.Server.Hall.Rooms.Last(r => r.HostUid == GlobalData.Self.MyUID);
    }

    [Fact]
    public void NewerVersionOffersUpdateThatCanBeSkippedOrStartedBelowTheMinimumItIsForced()
    {
        Harness.Server.NewestVersion = 1001;
        try
        {
            Player p = Harness.StartClient();
            Assert.Contains("lbtitle label \"发现新版本\"", p.Until("立即升级", "", Net));
            p.Do("tap " + Tip + "btnNO2");
            p.Until("btn_Visitors", "", Net);

            p = Harness.StartClient();
            p.Until("立即升级", "", Net);
            Assert.Contains("android: doAndroidMessage 3 {\"upstate\":2,", Harness.Console(() => p.Do("tap " + Tip + "btnOK2")));
            Assert.Contains("hall_Update(Clone)/root/lbdesMid label \"正在下载最新的游戏包...\"", p.Do("show"));

            Harness.Server.MinVersion = 1001;       // 低于最低版本: 一个按钮, 只能升级
            p = Harness.StartClient();
            string tip = p.Until("立即升级", Tip, Net);
            Assert.Contains(Tip + "btnOK/Label label \"立即升级\"", tip);
            Assert.DoesNotContain("btnNO2", tip);
            Assert.Contains("android: doAndroidMessage 3 {\"upstate\":1,", Harness.Console(() => p.Do("tap " + Tip + "btnOK")));
        }
        finally
        {
            Harness.Server.NewestVersion = 1000;
            Harness.Server.MinVersion = 0;
        }
    }

    [Fact]
    public void NoticeScrollsInTheHallAfterLogin()
    {
        Harness.Server.Hall.Notice = "今晚八点比赛，欢迎参加";
        try
        {
            Player p = Harness.Visitor();
            const string Notice = Hall + "top/bgNotice/ScrollView/sysNotice";
            Assert.Contains(Notice + " label \"今晚八点比赛，欢迎参加\"", p.Until("sysNotice", Hall, Net));   // 2_52
            float x = p.Resolve(Notice).transform.localPosition.x;
            p.Do("wait 1");
            Assert.True(p.Resolve(Notice).transform.localPosition.x < x);
        }
        finally
        {
            Harness.Server.Hall.Notice = null;
        }
    }

    [Fact]
    public void WeChatButtonFromPacketInfoAndTheShellsRegistrationLogIn()
    {
        string data = Path.Combine(Path.GetTempPath(), "xuelch-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "packetInfo.json"), "{\"haveWeixin\":\"1\",\"versionCode\":\"1000\",\"packageid\":\"10010\",\"android_ClassName\":\"xuelch\"}");
        Player p = Harness.StartClient(data);
        p.Until(Login + "btn_WeChat", "", Net);
        Assert.DoesNotContain("btn_Visitors", p.Do("show"));
        Assert.Contains("android: doAndroidMessage 5 ", Harness.Console(() => p.Do("tap " + Login + "agreement/Toggle", "tap " + Login + "btn_WeChat")));  // 壳去微信登录
        // 注册失败 (status 非 0): 过一会儿再请壳登录
        Assert.Contains("android: doAndroidMessage 5 ", Harness.Console(() => p.Do("native {\"type\":\"8880\",\"jsonstr\":\"{\\\"status\\\":1,\\\"msg\\\":\\\"\\\"}\"}", "wait 3")));
        // 壳向注册服务器注册, 把回答交给客户端 (8880)
        Dictionary<string, string> form = new Dictionary<string, string> { { "com", "10000" }, { "task", "3" }, { "uname", "微信玩家" }, { "uuid", "wx-" + Guid.NewGuid().ToString("N") }, { "tsex", "1" } };
        string answer = new HttpClient().PostAsync("http://api.gamehall.example/", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        p.Do("native {\"type\":\"8880\",\"jsonstr\":" + JsonSerializer.Serialize(answer) + "}");
        Assert.Contains("userInfo/nick label \"微信玩家\"", p.Until("userInfo/nick", "", Net));
        Assert.Equal(1, GlobalData.Self.LoginUserInfo.type);
    }

    [Fact]
    public void VisitorRegistersFindsServerLogsInAndNextStartUsesSavedUser()
    {
        Player p = Harness.Visitor();
        string data = Environment.GetEnvironmentVariable("XUELCH_DATA");
        int uid = GlobalData.Self.MyUID;
        server::User user = Harness.Server.Hall.FindUser(uid);
        string hall = p.Do("show");
        Assert.Contains("userInfo/nick label \"" + user.Nick + "\"", hall);
        Assert.Contains("userInfo/uid label \"" + uid + "\"", hall);
        Assert.Contains("bg/lbCoin label \"" + user.Coins + "\"", hall);
        Assert.Equal(Harness.Server.GamePort, DataHelpher.GamePort);    // only ask_server_config knows it

        p = Harness.StartClient(data);
        hall = p.Until("userInfo/nick", "", Net);
        Assert.Contains("userInfo/uid label \"" + uid + "\"", hall);
        Assert.DoesNotContain("btn_Visitors", hall);
    }

    [Fact]
    public void SameAccountOnASecondClientPushesTheFirstOffWithTheText()
    {
        Player p = Harness.Visitor();
        server::User user = Harness.Server.Hall.FindUser(GlobalData.Self.MyUID);
        using Friend second = new Friend(user);
        Assert.Contains("您的账号在别处登录", p.Until("您的账号在别处登录", Tip, Net));     // 2_2
        server::Conn conn = user.Conn;
        p.Do("tap " + Tip + "btnOK");
        Assert.True(Engine.QuitRequested);
        Harness.WaitFor(() => false, 10);
        Assert.Same(conn, user.Conn);       // 没有再登录回来: 第二个客户端接着玩
    }

    [Fact]
    public void CreateRoomSendsTheChosenOptionsAndEntersTheRoom()
    {
        Player p = Harness.Visitor();
        p.Do("tap " + Hall + "btnCreate", "wait 0.5");
        // 开关在启动时通知: 4局, 全体付费 (钻石 ×4)
        Assert.Contains("jushuRoot/Toggle0/Label1 label \"(4个钻石)\"", p.Do("show " + Create));
        string chosen = p.Do("tap " + Create + "difenRoot/btn_right", "tap " + Create + "jushuRoot/Toggle1", "tap " + Create + "fangfeiRoot/Toggle0",
            "tap " + Create + "gaojiRoot/Toggle0", "tap " + Create + "gaojiRoot/Toggle1", "tap " + Create + "wanfaRoot/Toggle3", "show " + Create);
        // 一行的开关只选一个
        Assert.Contains("jushuRoot/Toggle0 toggle off", chosen);
        Assert.Contains("fangfeiRoot/Toggle1 toggle off", chosen);
        Assert.Contains("wanfaRoot/Toggle1 toggle off", chosen);
        p.Do("tap " + Create + "btn_ok");
        p.Until("game_main(Clone)", "", Net);
        Room room = MyRoom();
        Assert.Equal(new[] { 2, 8, (int)BF_PayType.One, (int)BF_Fangzb.Close, (int)GPS_Fangzb.Open, 3 },
            new[] { room.Dijin, room.MaxJu, room.PayType, room.Fangzb, room.Rule1, room.Rule2 });
        Assert.Equal(room.Password, GlobalData.Self.CurrBf_Room.bfpwd);
        Assert.Equal(98, GlobalData.Self.GameUserInfoDic[GlobalData.Self.MyUID].coin);
    }

    [Fact]
    public void JoinByNumberShowsErrorForWrongNumberAndEntersFromKeypadAndList()
    {
        Player p = Harness.Visitor();
        string data = Environment.GetEnvironmentVariable("XUELCH_DATA");
        p.Do("tap " + Hall + "btnCreate", "wait 0.5", "tap " + Create + "btn_ok");
        p.Until("game_main(Clone)", "", Net);
        Room room = MyRoom();
        int wrong = 100000;
        lock (Harness.Server.Hall.Sync) while (Harness.Server.Hall.Rooms.Any(r => r.Password == wrong)) wrong++;

        p = Harness.StartClient(data);
        p.Until("userInfo/nick", "", Net);
        p.Do("tap " + Hall + "btnJoin", "wait 0.5");
        p.Do(wrong.ToString().Select(d => "tap " + Join + "right/Grid/" + d).ToArray());
        Assert.Contains("left/err label \"房间不存在\"", p.Until("left/err", Join, Net));
        p.Do("tap " + Join + "right/Grid/11");
        p.Do(room.Password.ToString().Select(d => "tap " + Join + "right/Grid/" + d).ToArray());
        p.Until("game_main(Clone)", "", Net);
        Assert.Equal(room.Id, GlobalData.Self.currBF_id);

        p = Harness.StartClient(data);
        string list = p.Until("Grid/0/lb_bfid", "", Net);
        Assert.Contains("Grid/0/lb_bfid label \"" + room.Password + "\"", list);
        Assert.Contains("Grid/0/lb_ju label \"4\"", list);
        p.Do("tap " + Hall + "left/roomList/ScrollView/Grid/0");
        p.Until("game_main(Clone)", "", Net);
        Assert.Equal(room.Id, GlobalData.Self.currBF_id);
    }

    [Fact]
    public void SettingsAreSavedAndReadBackAndSwitchAccountReturnsToLogin()
    {
        Player p = Harness.Visitor();
        string data = Environment.GetEnvironmentVariable("XUELCH_DATA");
        p.Do("tap " + Hall + "top/btnArr/btn4", "tap " + Hall + "top/menu/btn3", "wait 0.5", "show " + Setting + "Sound/Progress Bar", "type 1 0.7",
            "tap " + Setting + "Music/sp_music", "tap " + Setting + "Music/sp_music",
            "tap " + Setting + "Chupai/tab1", "tap " + Setting + "playOwn/tab0", "tap " + Setting + "btn_close");

        p = Harness.StartClient(data);
        p.Until("userInfo/nick", "", Net);
        p.Do("tap " + Hall + "top/btnArr/btn4", "tap " + Hall + "top/menu/btn3", "wait 0.5");
        string shown = p.Do("show " + Setting);
        Assert.Contains("Sound/Progress Bar slider 0.7", shown);
        Assert.Contains("Music/Progress Bar slider 0.2", shown);
        Assert.Contains("Chupai/tab0 toggle off", shown);
        Assert.Contains("Chupai/tab1 toggle on", shown);
        Assert.Contains("playOwn/tab0 toggle off", shown);
        Assert.Contains("playOwn/tab1 toggle on", shown);

        p.Do("tap " + Setting + "btn_ok");
        Assert.Contains(Login + "btn_Visitors", p.Until("btn_Visitors", "", Net));
        Assert.DoesNotContain("userInfo/nick", p.Do("show"));
    }

    [Fact]
    public void HeartbeatKeepsConnectionAndExitDialogCancelsOrQuits()
    {
        Player p = Harness.Visitor();
        Assert.True(Harness.WaitFor(() => GlobalData.Self.ServerTime > 0, Net));    // 2_100 answered
        Assert.True(Math.Abs(GlobalData.Self.ServerTime - server::Hall.Now) < 10);
        Assert.True(MessageManage.IsGameConnected);

        p.Do("tap " + Hall + "top/btnArr/btn4", "tap " + Hall + "top/menu/btn4");
        Assert.Contains("是否要退出游戏？", p.Do("show " + Tip));
        p.Do("tap " + Tip + "btnNO2");
        Assert.DoesNotContain("hall_Tip", p.Do("show"));
        Assert.False(Engine.QuitRequested);
        p.Do("tap " + Hall + "top/btnArr/btn4", "tap " + Hall + "top/menu/btn4", "tap " + Tip + "btnOK2");
        Assert.True(Engine.QuitRequested);
    }
}
