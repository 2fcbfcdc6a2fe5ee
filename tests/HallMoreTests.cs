// Hall jobs end to end (more): records and a record's details, the shop, phone binding, agent code, feedback,
// news, share, user info, rules and the agreement — through the player against the in-process server.
extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using Room = server::Room;

public class HallMoreTests
{
    const string Main = "UIRoot/hall_Main(Clone)/root/";
    const string Shop = "UIRoot/hall_Shop(Clone)/root/";
    const string Phone = "UIRoot/hall_Phone(Clone)/root/";
    const string Agent = "UIRoot/hall_Agent(Clone)/root/";
    const string Feedback = "UIRoot/hall_Feedback(Clone)/root/";
    const string Tip = "UIRoot/hall_Tip(Clone)/root/";
    const float Net = Harness.Net;

    [Fact]
    public void RecordsListAndDetailsOfAFinishedRoomShowEachHandsScores()
    {
        Player p = Harness.Visitor();
        int uid = GlobalData.Self.MyUID;
        // 服务器保存着一个打完的房间 (4 局), 玩家坐 0 号位
        Room room = new Room { Hall = Harness.Server.Hall, Dijin = 2, MaxJu = 4, CurrJu = 4, HostUid = uid, HostNick = "游客" + uid, CreateTime = server::Hall.Now - 3600, Closed = true };
        int[][] scores = { new[] { 4, -2, -2, 0 }, new[] { -6, 2, 2, 2 }, new[] { 3, -1, -1, -1 }, new[] { 0, 0, 4, -4 } };
        for (int s = 0; s < 4; s++)
        {
            room.Seats[s] = new server::Player { Uid = s == 0 ? uid : 990000 + s, Nick = s == 0 ? "游客" + uid : "机器人" + (s + 1), Site = (sbyte)s, Score = scores.Sum(h => h[s]) };
        }
        for (int h = 0; h < 4; h++)
        {
            room.Hands.Add(new server::HandResult { Zjid = 70000 + h, Time = room.CreateTime + 600 * h, Scores = scores[h] });
        }
        lock (Harness.Server.Hall.Sync)
        {
            room.Id = room.Index = 900000 + Harness.Server.Hall.Rooms.Count;
            Harness.Server.Hall.Rooms.Add(room);
        }

        p.Do("tap " + Main + "top/btnArr/btn1");
        string list = p.Until("Grid/0/RoomInfo", "UIRoot/hall_Record", Net);
        Assert.Contains("Grid/0/RoomInfo/lb_roomOwner label \"游客" + uid + "创建的房间\"", list);
        Assert.Contains("Grid/0/RoomInfo/lb_time label \"" + GlobalData.Self.ConvertIntToDateTime(room.CreateTime).ToString("yyyy-MM-dd HH:mm:ss") + "\"", list);
        Assert.Contains("Grid/0/RecDetails/player0/score label \"1\"", list);
        Assert.Contains("Grid/0/RecDetails/player2/name label \"机器人3\"", list);
        Assert.Contains("Grid/0/RecDetails/player2/score label \"3\"", list);

        p.Do("tap UIRoot/hall_Record(Clone)/root/ScrollView/Grid/0/btn_Details");
        string details = p.Until("Grid/0/lb_number", "UIRoot/hall_RecordDetails", Net);
        Assert.Contains("menu/scoreRoot/lb_player1 label \"机器人2\"", details);
        for (int h = 0; h < 4; h++)
        {
            string row = "ScrollView/Grid/" + (3 - h) + "/";     // 最近一局在上
            Assert.Contains(row + "lb_number label \"第" + (h + 1) + "局\"", details);
            Assert.Contains(row + "lb_time label \"" + GlobalData.Self.ConvertIntToDateTime(room.Hands[h].Time).ToString("HH:mm") + "\"", details);
            for (int s = 0; s < 4; s++)
            {
                Assert.Contains(row + "scoreRoot/lb_player" + s + " label \"" + scores[h][s] + "\"", details);
            }
        }
    }

    [Fact]
    public void ShopListsItemsBuyingHandsPayToAndroidAndRecordTabShows()
    {
        Player p = Harness.Visitor();
        p.Do("tap " + Main + "top/btnShop");
        string shop = p.Until("lb_contact label \"购买房卡请联系客服\"", Shop, Net);    // 10002/5
        Assert.Contains("shop/ScrollView/Grid/1/lb_name label \"30张房卡\"", shop);
        Assert.Contains("shop/ScrollView/Grid/1/Button/label label \"¥30\"", shop);
        Assert.Contains("shop/lb_details label \"绑定邀请码充值更优惠！\"", shop);

        string android = Harness.Console(() => p.Do("tap " + Shop + "shop/ScrollView/Grid/1/Button", "show " + Tip, "tap " + Tip + "btnOK"));
        Assert.Contains("绑定代理推荐码充值更优惠哦！", android);
        Assert.Contains("android: doAndroidMessage 4 {\"status\":1,\"data\":{\"title\":\"30张房卡\",\"text\":\"30张房卡\",\"price\":\"30\",\"unlockid\":\"0\",\"uid\":\"" + GlobalData.Self.MyUID + "\",\"payt\":\"1\"}}", android);

        // 购买记录: 心跳前只显示已有的 (空), 之后向服务器要 (没有支付过: 空表)
        string records = Harness.Console(() => p.Do("tap " + Shop + "Toggle1", "show " + Shop));
        Assert.DoesNotContain("shop/ScrollView", records);
        Assert.Contains("root/Toggle0 toggle off", records);
        Assert.DoesNotContain("EXCEPTION", records);
        Assert.True(Harness.WaitFor(() => GlobalData.Self.ServerTime > 0, Net));
        string back = p.Do("tap " + Shop + "Toggle0", "show " + Shop);
        Assert.Contains("shop/ScrollView", back);
        Assert.Contains("root/Toggle1 toggle off", back);
        p.Do("tap " + Shop + "Toggle1");
        Assert.True(Harness.WaitFor(() => GlobalData.Self.payRecord.code == 0, Net));
        Assert.Equal(GlobalData.Self.ServerTime, Ui_hall_Shop.Self.lastflashTime);

        // 测试让账单替身把这个订单标记为已付: 推送新的钻石数 (2_12) 和提示 (2_13, 记录要重新取)
        Harness.Server.Billing.PayOrder(Regex.Match(android, "doAndroidMessage 4 (.*)").Groups[1].Value.Trim(), 33);
        Assert.True(Harness.WaitFor(() => Ui_hall_Shop.Self.lastflashTime == 0, Net));
        Assert.Equal(133, GlobalData.Self.GameUserInfoDic[GlobalData.Self.MyUID].coin);
    }

    // iOS 壳在购买后发来的收据
    static string Receipt(string receipt)
    {
        return "native {\"type\":\"1002\",\"jsonstr\":\"" + receipt + "\"}";
    }

    [Fact]
    public void PaidIosReceiptIsConfirmedDroppedPushedAndListedInTheRecordTab()
    {
        Player p = Harness.Visitor();
        Harness.Server.Billing.PayReceipt("receipt-paid", 30);     // 账单替身: 只有测试自己能标记已付
        p.Do(Receipt("receipt-paid"));
        Assert.Contains("充值成功，获得30张房卡", p.Until("lbdesMid", Tip, Net));                  // 2_13
        Assert.Contains("lbCoin label \"130\"", p.Do("show " + Main));                         // 2_12
        Assert.True(Harness.WaitFor(() => StreamHelper.Self.GetIosPayConfig().arr.Count == 0, Net));   // ret 1

        Assert.True(Harness.WaitFor(() => GlobalData.Self.ServerTime > 0, Net));
        p.Do("tap " + Tip + "btnOK", "tap " + Main + "top/btnShop");
        p.Until("购买房卡请联系客服", Shop, Net);
        p.Do("tap " + Shop + "Toggle1");
        string records = p.Until("Grid/0/lb_state label \"已支付\"", Shop, Net);              // 10001/5
        Assert.Contains("Grid/0/lb_coin label \"30\"", records);
        Assert.Contains("Grid/0/lb_idx label \"" + MessageDate.JalrevexPwdMd5("receipt-paid") + "\"", records);
    }

    [Fact]
    public void UnpaidIosReceiptIsDroppedAfterItsTries()
    {
        Player p = Harness.Visitor();
        string posts = Harness.Console(() =>
        {
            p.Do(Receipt("receipt-unpaid"));
            Assert.Single(StreamHelper.Self.GetIosPayConfig().arr);
            Assert.True(Harness.WaitFor(() => StreamHelper.Self.GetIosPayConfig().arr.Count == 0, Net));    // 5 秒一次
            return string.Empty;
        });
        Assert.Equal(6, Regex.Matches(posts, "ret 2").Count);          // "2" 再试五次才放弃
        Assert.Equal(100, GlobalData.Self.GameUserInfoDic[GlobalData.Self.MyUID].coin);
    }

    [Fact]
    public void PhoneBindingRejectsBadNumberAndWrongCodeThenShowsBoundNumber()
    {
        Player p = Harness.Visitor();
        p.Do("tap " + Main + "top/btnArr/btn4", "tap " + Main + "top/menu/btn1");
        Assert.Contains("请填写正确的手机号！", p.Do("type " + Phone + "right/root/phoneNum/Input 1381234567", "tap " + Phone + "right/root/btn_achieveCode", "show " + Phone));
        string sms = Harness.Console(() => p.Do("type " + Phone + "right/root/phoneNum/Input 13812345678", "tap " + Phone + "right/root/btn_achieveCode"), "sms ");
        string code = Regex.Match(sms, @"sms 13812345678 (\d+)").Groups[1].Value;
        Assert.NotEqual(string.Empty, code);

        p.Do("type " + Phone + "right/root/phoneCode/Input " + (code == "1234" ? "4321" : "1234"), "tap " + Phone + "btn_ok");
        Assert.Contains("right/err label \"验证码错误\"", p.Until("验证码错误", Phone, Net));
        p.Do("type " + Phone + "right/root/phoneCode/Input " + code, "tap " + Phone + "btn_ok");
        Assert.Contains("right/lb_bangdingOk/lb_phone label \"138*****678\"", p.Until("lb_phone", Phone, Net));
        Assert.Equal("13812345678", GlobalData.Self.PhoneCode);
    }

    [Fact]
    public void AgentCodeUnknownShowsErrorAndAnotherUsersIdBinds()
    {
        Harness.Visitor();
        int agent = GlobalData.Self.MyUID;     // 邀请码: 另一个用户 (代理) 的 id
        Player p = Harness.Visitor();
        p.Do("tap " + Main + "top/btnArr/btn0", "type " + Agent + "right/Input " + GlobalData.Self.MyUID, "tap " + Agent + "btn_ok");
        Assert.Contains("right/err label \"邀请码不存在\"", p.Until("邀请码不存在", Agent, Net));
        p.Do("type " + Agent + "right/Input " + agent, "tap " + Agent + "btn_ok");
        Assert.True(Harness.WaitFor(() => !p.Do("show " + Agent).Contains("btn_ok"), Net));
        Assert.Contains("right/Input input \"" + agent + "\"", p.Do("show " + Agent));
        Assert.Equal(agent, Harness.Server.Hall.FindUser(GlobalData.Self.MyUID).AgentCode);
    }

    [Fact]
    public void FeedbackChecksFieldsAndPhoneThenReachesServer()
    {
        Player p = Harness.Visitor();
        p.Do("tap " + Main + "top/btnArr/btn4", "tap " + Main + "top/menu/btn2");
        Assert.Contains("err label \"请输入您的问题或建议！\"", p.Do("tap " + Feedback + "btn_ok", "show " + Feedback));
        Assert.Contains("err label \"请输入您的联系方式！\"", p.Do("type " + Feedback + "InputDetails 出牌按钮太小", "tap " + Feedback + "btn_ok", "show " + Feedback));
        Assert.Contains("err label \"请填写正确的手机号！\"", p.Do("type " + Feedback + "InputContact 2381234567", "tap " + Feedback + "btn_ok", "show " + Feedback));
        string sent = Harness.Console(() => p.Do("type " + Feedback + "InputContact 13812345678", "tap " + Feedback + "btn_ok"), "feedback");
        Assert.Contains("server: feedback from " + GlobalData.Self.MyUID + ": tel 13812345678: 出牌按钮太小", sent);
        Assert.Contains("err label \"反馈成功！\"", p.Until("反馈成功", Feedback, Net));
        Assert.Contains("InputDetails input \"\"", p.Do("show " + Feedback));
    }

    [Fact]
    public void AgreementNewsShareUserInfoAndRulesShowTheirContent()
    {
        Player p = Harness.StartClient();
        p.Until("btn_Visitors", "", Net);
        Assert.Contains("hall_Agreement(Clone)/root/ScrollView/lb_agreement label \"用户协议\n欢迎使用约战血流成河。", p.Do("tap UIRoot/hall_Login(Clone)/root/agreement/lb_agreement", "show"));
        Assert.DoesNotContain("hall_Agreement", p.Do("tap UIRoot/hall_Agreement(Clone)/root/btn_close", "show"));
        p = Harness.Visitor();
        int uid = GlobalData.Self.MyUID;

        p.Do("tap " + Main + "top/btnArr/btn2");
        Assert.Contains("hall_news(Clone)/root/ScrollView/lb_news label \"欢迎来到约战血流成河！\"", p.Until("lb_news", "", Net));

        string share = Harness.Console(() => p.Do("tap " + Main + "top/btnArr/btn3", "tap UIRoot/hall_share(Clone)/root/iconWeChat"));
        Assert.Contains("android: doAndroidMessage 6 {\"status\":1,\"data\":{\"showtype\":1,\"sharetype\":0,\"title\":\"约战血流成河\",\"text\":\"四川血流成河麻将，好友约战，快来一起玩！\",\"imageUrl\":\"\",\"url\":\"http://games.example/download?uid=" + uid + "&", share);

        string info = p.Do("tap " + Main + "top/userInfo", "show UIRoot/hall_UserInfo");
        Assert.Contains("root/lb_name label \"游客" + uid + "\"", info);
        Assert.Contains("root/lb_id label \"" + uid + "\"", info);
        Assert.Contains("root/lb_ip label \"127.0.0.1\"", info);       // 第一次登录的 2_10 就带着 IP
        Assert.Contains("root/lb_agent label \"未绑定代理\"", info);
        Assert.Contains("root/lb_phone label \"未绑定手机\"", info);

        string rule = p.Do("tap " + Main + "top/btnArr/btn4", "tap " + Main + "top/menu/btn0", "show");
        Assert.Contains("hall_Rule(Clone)/root/ScrollView/lb_rule label \"约战血流成河玩法\n1. 只用条、万、筒三门牌", rule);
        Assert.Contains("\n5. 一家胡牌后牌局继续", rule);
    }
}
