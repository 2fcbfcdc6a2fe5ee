using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using LitJson;

public class HallMsg
{

    HallMsg()
    {

    }

    static HallMsg self = null;

    public static HallMsg Self
    {
        get
        {
            if (self == null)
            {
                loadGame();
            }
            return self;
        }
    }

    private static void loadGame()
    {
        self = new HallMsg();
        VelnetraSDK.Self.OnTimeTickCount +=new CommonEventsVoid(self.OnTimeTickCount);
        MessageManage.event_Connected_Game += self.Connected_Game;
        MessageManage.event_MessageArrivaled_Game += self.DealGameMsg;
        MessageManage.event_SocketClose_Game += self.SocketClose_Game;
        GlobalData.Self.Event_Login +=self.Event_Login;

        try
        {
            YunvaIM.EventListenerManager.AddListener(YunvaIM.ProtocolEnum.IM_CHANNEL_MESSAGE_NOTIFY, new YunvaIM.Callback<object>(OnChannelMessageNotify));
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("err YunvaIM,OnChannelMessageNotify,errcode={0}", e.Message));
        }
    }
	
	private static void OnChannelMessageNotify(object arg1)
	{
		Ui_game_speak.Self.OnChannelMessageNotify(arg1);
	}
	
    public IGameMsg currGameMsg;

    private int reLoginCount = 0;
    private int heartCount = 0;
    private int KeepLiveCount = 0;
    private int isReLogin = 0;



    void Event_Login(int val)
    {
        send_3_30();
        //登录云娃SDK

        VelnetraSDK.Self.StartCoroutine(InitYunVa());
    }

    IEnumerator InitYunVa()
    {
        yield return 1;
        if (VelnetraSDK.InitResult == 1)
        {
            yield break;
        }
        //把游戏里玩家 ID、玩家名和服务器 ID 传给 YunvaImSDK.
        int UserId = GlobalData.Self.LoginUserInfo.uid;
        string UserNick = GlobalData.Self.LoginUserInfo.nick;
        string GameServerId = "jalrevex";
        string[] Wildcard = new string[] { "0x001", "0x002" };

        if (VelnetraSDK.InitResult == 0)
        {
            string userinfo = JsonMapper.ToJson(new Dictionary<string, string> { { "nickname", UserNick }, { "uid", UserId.ToString() } });
            try
            {
                YunvaIM.MonoSingleton<YunvaIM.YunVaImSDK>.instance.YunVaOnLogin(userinfo, GameServerId, Wildcard, 0, null, delegate(YunvaIM.ImChannelLoginResp data)
                {
                    if (data.result == 0)
                    {
						//进入频道
						if(GlobalData.Self.currBF_id > 0)
						{
							Ui_game_speak.Self.LoginChannel(GlobalData.Self.currBF_id);
						}
                    }
                });
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("err YunvaIM,loginServer,errcode={0}", e.Message));
            }
        }

    }

    IEnumerator ReLogin()
    {
        if (MessageManage.IsGameConnected == false)
        {
            reLoginCount++;
            Ui_hall_Wait.Self.Show("返回游戏...");
            yield return new WaitForSeconds(0.5f);
            MessageManage.AsyncConnectServer(DataHelpher.GameIp, DataHelpher.GamePort);
        }
    }


    public void AskLoginGame(IGameMsg gmsg)
    {
        this.currGameMsg = gmsg;
        MessageManage.AsyncConnectServer(DataHelpher.GameIp, DataHelpher.GamePort);
    }

    void OnTimeTickCount()
    {
        this.heartCount++;
        if (this.heartCount>4)
        {
            if (GlobalData.Self.CurrClientState == ClientState.ConnectLogin)
            {
                send_2_100();
            }
            this.heartCount = 0;
        }
    }

    void DealGameMsg(MessageDate msg)
    {
        if(msg.MessageCmd == 4)
        {
            this.currGameMsg.DealMsg_4_x(msg);
        }
        else if (msg.MessageCmd == 2)
        {
            //大厅协议
            switch (msg.MessageSCmd)
            {
                case 1:
                    DealMsg_2_1(msg);
                    break;
                case 2:
                    DealMsg_2_2(msg);
                    break;
                case 100:
                    DealMsg_2_100(msg);
                    break;
                case 10:
                    DealMsg_2_10(msg);
                    break;
                case 11:
                    DealMsg_2_11(msg);
                    break;
                case 12:
                    DealMsg_2_12(msg);
                    break;
                case 13:
                    DealMsg_2_13(msg);
                    break;
                case 52:
                    DealMsg_2_52(msg);
                    break;
            }
        }
        else if (msg.MessageCmd == 3)
        {
            switch (msg.MessageSCmd)
            {
                case 2:
                    DealMsg_3_2(msg);
                    break;
                case 9:
                    DealMsg_3_9(msg);
                    break;
                case 30:
                    DealMsg_3_30(msg);
                    break;
                case 31:
                    DealMsg_3_31(msg);
                    break;
                case 32:
                    DealMsg_3_32(msg);
                    break;
                case 33:
                    DealMsg_3_33(msg);
                    break;
                case 34:
                    DealMsg_3_34(msg);
                    break;
                case 35:
                    DealMsg_3_35(msg);
                    break;
                case 36:
                    DealMsg_3_36(msg);
                    break;
                case 37:
                    DealMsg_3_37(msg);
                    break;
                case 39:
                    DealMsg_3_39(msg);
                    break;
                case 40:
                    DealMsg_3_40(msg);
                    break;
                case 41:
                    DealMsg_3_41(msg);
                    break;
                case 42:
                    DealMsg_3_42(msg);
                    break;
                case 43:
                    DealMsg_3_43(msg);
                    break;
            }
        }
    }

    //-------------------------------------------------大厅通信协议-----------------------------------------
    IEnumerator laterWait2_1()
    {
        yield return new WaitForSeconds(3);
        if (GlobalData.Self.CurrClientState == ClientState.ConnectUnLogin)
        {
            GlobalData.Self.CurrClientState = ClientState.UnConnect;
            if (MessageManage.IsGameConnected == true)
            {
                MessageManage.CloseGameSocket();
            }
            Connected_Game(2);
        }
    }


    void Connected_Game(int ret)
    {
        if (ret == 1)
        {
            GlobalData.Self.CurrClientState = ClientState.ConnectUnLogin;
            send_2_1(GlobalData.Self.LoginUserInfo);
            VelnetraSDK.Self.StartCoroutine(laterWait2_1());
        }
        else
        {
            GlobalData.Self.CurrClientState = ClientState.UnConnect;
            reLoginCount++;
            if (reLoginCount > 5)
            {
                httpSendBug(new BugData() { des = "ask_server_config ex = connect false 8", id = 102, url = string.Empty, ret = string.Format(" connect lastip = {0},port = {1}", DataHelpher.GameIp, DataHelpher.GamePort) });

                Ui_hall_Tip.Self.Show("您的网络异常，请检查您的网络设置。", 1, delegate(int btn) {
                    Application.Quit();
                });
            }
            else
            {
                Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10000, 38);
                HttpHelper.Self.GetHttpCmd("http://api.example/", "ask_server_config", dicParm, delegate(WWW www, string tag)
                {
                    bool b_ret = false;
                    try
                    {
                        HttpRetData ret_data = JsonMapper.ToObject<HttpRetData>(www.text);
                        if (ret_data.status == 0)
                        {
                            httpServerConfig sc = JsonMapper.ToObject<httpServerConfig>(ret_data.data.ToJson());
                            if (sc.list != null)
                            {
                                StreamHelper.Self.SaveLocalServerConfig(sc);
                                DataHelpher.GameIp = GlobalData.Self.IntToIpServerOnly(sc.list[0].gip);
                                DataHelpher.GamePort = sc.list[0].gport;
                                b_ret = true;
                            }
                        }
                    }
                    catch (Exception exx)
                    {
                        httpSendBug(new BugData() { des = "ask_server_config ex = " + exx.Message, id = 100, url = string.Empty, ret = www.text });
                    }

                    if (b_ret)
                    {
                        MessageManage.AsyncConnectServer(DataHelpher.GameIp, DataHelpher.GamePort);
                    }
                    else
                    {
                        httpSendBug(new BugData() { des = "ask_server_config ex = connect false 5", id = 102, url = string.Empty, ret = string.Format(" connect lastip = {0},port = {1}", DataHelpher.GameIp, DataHelpher.GamePort) });
                        Ui_hall_Tip.Self.Show("您的网络异常，请检查您的网络设置。", 1, delegate(int btn) {
                            Application.Quit();
                        });
                    }
                });
            }
        }
    }

    void SocketClose_Game()
    {
        if (GlobalData.Self.CurrClientState == ClientState.ConnectUnLogin)
        {
            if (reLoginCount < 5)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "ConnectUnLogin SocketClose  < 5", id = 0, url = string.Empty, ret = string.Empty });

                Ui_hall_Tip.Self.Show("网络异常，请重新登录游戏", 1, delegate(int btn)
                {
                    Ui_hall_Tip.Self.Hide();
                    VelnetraSDK.Self.StartCoroutine(ReLogin());
                });
            }
            else
            {
                Ui_hall_Tip.Self.Show("网络异常，请检查您的网络设置。", 1, delegate(int btn) {
                    Application.Quit();
                });
            }
        }
        else if (GlobalData.Self.IsKickLogin == true)
        {
            GlobalData.Self.IsKickLogin = false;
        }
        else if (GlobalData.Self.IsChangeAccount == true)
        {
            GlobalData.Self.IsChangeAccount = false;

            Ui_hall_main.StaticHide();
            //清除信息，重新登录
            if (GlobalData.Self.HaveWeixin == true)
            {
                Ui_hall_Login.Self.Show(1);
            }
            else
            {
                Ui_hall_Login.Self.Show(2);
            }
        }
        else if (reLoginCount < 5)
        {
            VelnetraSDK.Self.StartCoroutine(ReLogin());
        }
        else
        {
            Ui_hall_Tip.Self.Show("网络异常，请检查您的网络设置。", 1, delegate(int btn) {
                Application.Quit();
            });
        }
    }


    /// <summary>
    /// 登陆大厅
    /// </summary>
    void send_2_1(LocalUserInfo uinfo)
    {
        int uid = uinfo.uid;
        int token = int.Parse(uinfo.token);
        MessageDate sendMd = new MessageDate();
        MessageManage.MessageToken = token;
        MessageManage.MessageUid = uid;
        MessageManage.InitMessageHead(sendMd, 2, 1);

        sendMd.WriteDate(uinfo.userid, 36);
        sendMd.WriteDate(uinfo.pwd, 32);
        sendMd.WriteDate(uid);
        sendMd.WriteDate(token);
        sendMd.WriteDate(int.Parse(GlobalData.Self.ApkID));
        sendMd.WriteDate((short)0);
        sbyte sex = 0;
        if (!sbyte.TryParse(uinfo.tsex, out sex))
        {
            sex = 0;
            uinfo.tsex = sex.ToString();
        }
        sendMd.WriteDate(sex);
        sendMd.WriteStringLen(uinfo.thead);
        sendMd.WriteDate(1);
        sendMd.WriteDate(1);
        MessageManage.SendGameMessage(sendMd);

    }

    void DealMsg_2_1(MessageDate msg)
    {
        sbyte ret = msg.ReadSByte();
        sbyte type = msg.ReadSByte();
        int pid = msg.ReadInt32();
        int token = msg.ReadInt32();
        int serverTime = msg.ReadInt32();
        if (ret == 1)
        {
            reLoginCount = 0;
            MessageManage.MessageToken = token;
            GlobalData.Self.LoginUserInfo.token = token.ToString();
            GameUserInfo user = GlobalData.Self.GetGameUser(GlobalData.Self.MyUID);
            user.uid = GlobalData.Self.MyUID;
            user.coin = 0;
            user.gameState = 0;
            user.ip = 0;
            user.netState = PlayerNetState.normal;
            user.nick = GlobalData.Self.LoginUserInfo.nick;
            user.thead = GlobalData.Self.LoginUserInfo.thead;
            user.tsex = GlobalData.Self.LoginUserInfo.tsex;
            user.uindex = pid;
            user.star = 5;
            IosPay.InitDicPayInfo();
            StreamHelper.Self.SaveUserInfo(GlobalData.Self.LoginUserInfo);
			GlobalData.Self.CurrClientState = ClientState.ConnectLogin;
			GetIp();
			isReLogin = type;
			if (type == 1)
			{
				GlobalData.Self.SendEventLogin(1);
				//获取绑定信息

				if (GlobalData.Self.picInfo.list == null || GlobalData.Self.picInfo.list.Count == 0)
				{
					GetBangdingMsg();
				}
				if (GlobalData.Self.CurrBf_Room != null)
				{
                    send_3_32(GlobalData.Self.CurrBf_Room.bfpwd, 0);
				}
			}
			else if (type == 2)
			{
				send_3_9();
			}  
        }
    }

    void DealMsg_2_2(MessageDate msg)
    {
        sbyte type = msg.ReadSByte();
        short tlen = msg.ReadInt16();
        string des = msg.ReadUTf8String(tlen);

        GlobalData.Self.IsKickLogin = true;
        MessageManage.Socket_Game.Close();

        Ui_hall_Tip.Self.Show(des, 1, delegate(int btn) {
            Application.Quit();
        });
    }


    /// <summary>
    /// 玩家个人信息
    /// </summary>
    void DealMsg_2_10(MessageDate msg)
    {
        int uid = msg.ReadInt32();
        string nick = msg.ReadString(32, Encoding.GetEncoding("utf-8"));
        int money = msg.ReadInt32();
        int jifen = msg.ReadInt32();
        int agentCode = msg.ReadInt32();
        msg.ReadInt32();
        msg.ReadInt32();
        Int64 wincoin = msg.ReadInt64();
        Int64 losecoin = msg.ReadInt64();
        int ip = msg.ReadInt32();
        int index = msg.ReadInt32();
        sbyte netState = msg.ReadSByte();
        sbyte gameState = msg.ReadSByte();
        sbyte tsex = msg.ReadSByte();

        GlobalData.Self.AllPayCoin = jifen; //全体累计充值
        GlobalData.Self.AgentCode = agentCode;
        GameUserInfo user = GlobalData.Self.GetGameUser(uid);
        user.uid = uid;
        user.nick = nick;
        user.coin = money;
        user.ip = ip;
        user.uindex = index;
        user.netState = (PlayerNetState)netState;
        user.gameState = gameState;
        user.tsex = tsex.ToString();

        if(isReLogin == 2 || isReLogin == 0)
        {
            isReLogin = 0;
            Ui_hall_main.Self.Set();
        }
        else if(isReLogin == 1)
        {
            isReLogin = 0;
            if(Ui_hall_main.Self.Visible == true)
            {
                Ui_hall_main.Self.Set();
            }
            else
            {
                Ui_hall_main.Self.Show();
            }
            Ui_hall_Login.StaticHide();
            Ui_hall_Wait.StaticHide();
        }
    }

    /// <summary>
    /// 拉取玩家头像数据
    /// </summary>
    public void send_2_11(short siteId)
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 2, 11);

            sendMd.WriteDate((sbyte)1);
            sendMd.WriteDate(GlobalData.Self.currBF_id);
            sendMd.WriteDate((sbyte)1); //type=1,拉取头像

            if (DeskHelper.Self.PlayerArr[siteId] != null && DeskHelper.Self.PlayerArr[siteId].thead == string.Empty)
            {
                sendMd.WriteDate((sbyte)siteId);
                sendMd.WriteDate(DeskHelper.Self.PlayerArr[siteId].uid);

                MessageManage.SendGameMessage(sendMd);
            }
        }
    }

    void DealMsg_2_11(MessageDate msg)
    {
        sbyte res = msg.ReadSByte();
        int bfid = msg.ReadInt32();
        sbyte count = msg.ReadSByte();
        for (int i = 0; i < count; i++)
        {
            sbyte site = msg.ReadSByte();
            int uid = msg.ReadInt32();
            short tlen = msg.ReadInt16();
            string strThead = msg.ReadUTf8String(tlen);

            if (site >= 0 && site < DeskHelper.Self.PlayerArr.Length && DeskHelper.Self.PlayerArr[site] != null && DeskHelper.Self.PlayerArr[site].uid == uid)
            {
                DeskHelper.Self.SetThead(site, strThead);
            }
        }
    }

    void DealMsg_2_12(MessageDate msg)
    {
        sbyte variableType = msg.ReadSByte();
        Int64 val = msg.ReadInt64();
        switch (variableType)
        {
            case 1:
                int value = (int)val;
                GameUserInfo user = GlobalData.Self.GetGameUser(GlobalData.Self.LoginUserInfo.uid);
                user.coin = value;

                Ui_hall_main.Self.ReflashCoin();
                break;
            case 2:
                int value1 = (int)val;
                GlobalData.Self.AllPayCoin = value1;
                break;
            case 3:
                int value3 = (int)val;
                GlobalData.Self.AgentCode = value3;
                break;
        }
    }


    public void httpSendBug(BugData bug)
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 1);
        string json_str = JsonMapper.ToJson(bug);
        dicParm.Add("bug", json_str);
        HttpHelper.Self.GetHttpCmd("http://bug.example/api", "sendbug", dicParm, null, true);

    }

    void DealMsg_2_13(MessageDate msg)
    {
        sbyte type = msg.ReadSByte();
        int goodId = msg.ReadInt32();

        short tlen = msg.ReadInt16();
        string strMsg = msg.ReadUTf8String(tlen);
        if (type == 1)
        {
            Ui_hall_Shop.Self.lastflashTime = 0;
        }
        Ui_hall_Tip.Self.Show(strMsg);
    }

    void DealMsg_2_52(MessageDate msg)
    {
        sbyte type = msg.ReadSByte();
        sbyte res = msg.ReadSByte();
        int nlen = msg.ReadInt32();
        short tlen = msg.ReadInt16();
        string strAll = msg.ReadUTf8String(tlen);

        if (type == 1)
        {
            Ui_hall_main.Self.ShowNotice(strAll);
        }
    }

    // 心跳
    void send_2_100()
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 2, 100);
            sendMd.WriteDate(this.KeepLiveCount);
            MessageManage.SendGameMessage(sendMd);
            this.KeepLiveCount++;
        }
    }

    void DealMsg_2_100(MessageDate msg)
    {
        int userid = msg.ReadInt32();
        int serverTime = msg.ReadInt32();
        GlobalData.Self.ServerTime = serverTime;
    }

    //发送IP
    void send_2_200(int ipcode)
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 2, 200);
            sendMd.WriteDate(ipcode);
            MessageManage.SendGameMessage(sendMd); 

        }
    }




    /// <summary>
    /// 玩家信息(除了头像)
    /// </summary>
    public void DealMsg_3_2(MessageDate msg)
    {
        List<sbyte> seatArr = new List<sbyte>();
        sbyte isExit = msg.ReadSByte();
        int roomid = msg.ReadInt32();
        short cnt = msg.ReadInt16();
        byte other = msg.ReadByte();
        sbyte playerCount = msg.ReadSByte();
        for (int i = 0; i < playerCount; i++)
        {
            sbyte site = msg.ReadSByte();
            seatArr.Add(site);
            sbyte netstate = msg.ReadSByte();
            sbyte gameState = msg.ReadSByte();
            int uid = msg.ReadInt32();
            string nick = msg.ReadUTf8String(32);
            short sex = msg.ReadInt16();
            int jifen = msg.ReadInt32();
            int paytype = msg.ReadInt32();
            byte rdstate = msg.ReadByte();
            sbyte tsex = msg.ReadSByte();

            int ip = msg.ReadInt32();

            GameUserInfo user = GlobalData.Self.GetGameUser(uid);
            user.uid = uid;
            user.nick = nick;

            user.ip = ip;

            user.jifen = jifen;

            user.netState = (PlayerNetState)netstate;
            user.readyState = rdstate == 2 ? ReadyState.over : ReadyState.waitting;
            user.gameState = gameState;
            user.tsex = tsex.ToString();

            DeskHelper.Self.EnterDesk(site, uid);
        }
        for (sbyte i = 0; i < 4; i++)
        {
            if (!seatArr.Contains(i))
            {
                DeskHelper.Self.OutDesk(i);
            }
        }

    }


    public void send_3_9()
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 9);
            sendMd.WriteDate((sbyte)1);
            MessageManage.SendGameMessage(sendMd);
        }
    }

    void DealMsg_3_9(MessageDate msg)
    {
        sbyte ret = msg.ReadSByte();
        sbyte type = msg.ReadSByte();
        if (type == 1)//查询自己信息
        {
			Ui_hall_main.Self.Show();
			Ui_hall_Login.StaticHide();
            Ui_hall_Wait.StaticHide();

            GlobalData.Self.SendEventLogin(1);
        }
        else
        {
            Ui_hall_Login.StaticHide();
            Ui_hall_Wait.StaticHide();
            GlobalData.Self.SendEventLogin(2);
        }
    }

    /// <summary>
    /// 获取创建参数
    /// </summary>
    public void send_3_30()
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 30);
            sendMd.WriteDate((sbyte)1);
            MessageManage.SendGameMessage(sendMd);
        }
    }

    void DealMsg_3_30(MessageDate msg)
    {
        GlobalData.Self.CurrBFConfig = new BF_CreatType();

        sbyte dijinCnt = msg.ReadSByte();
        for(int i=0; i<dijinCnt; i++)
        {
            GlobalData.Self.CurrBFConfig.DijinArr.Add(msg.ReadInt16());
        }

        sbyte juCnt = msg.ReadSByte();
        for(int i=0; i<juCnt; i++)
        {
            GlobalData.Self.CurrBFConfig.JuArr.Add(new BF_CreatNeed(msg.ReadSByte(), msg.ReadSByte()));
        }
    }

    /// 创建房间
    public void send_3_31(int dijin, int jushu, int payType, int fangzb, int wanfa1, int wanfa2)
    {
        if (MessageManage.IsGameConnected == true)
        {
            Ui_hall_Wait.Self.Show("正在创建房间");
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 31);
            sendMd.WriteDate((sbyte)1);
            sendMd.WriteDate((short)dijin);
            sendMd.WriteDate((sbyte)jushu);
            //付钱类型

            sendMd.WriteDate((sbyte)payType);
            sendMd.WriteDate((sbyte)fangzb);
            sendMd.WriteDate(wanfa1);
            sendMd.WriteDate(wanfa2);
            sendMd.WriteDate((sbyte)fangzb);
            MessageManage.SendGameMessage(sendMd);
			Debug.Log(string.Format("wanfa1={0}, wanfa2={1}",wanfa1,wanfa2));
        }
    }

    void DealMsg_3_31(MessageDate msg)
    {
        Ui_hall_Wait.Self.Hide();
        Ui_hall_CreateRoom.StaticHide();
        byte type = msg.ReadByte();
        if (type == 1)
        {
            int roomId = msg.ReadInt32();
        }
        else if (type == 2)
        {
            int roomId = msg.ReadInt32();
            short tlen = msg.ReadInt16();
            string strErr = msg.ReadUTf8String(tlen);
            Ui_hall_CreateRoom.Self.Hide();
            Ui_hall_Tip.Self.Show(strErr);
        }
    }


    //进入房间
    public void send_3_32(int BF_pwd, byte enter)
    {
        if (MessageManage.IsGameConnected == true)
        {
            Ui_hall_Wait.Self.Show("正在进入房间");
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 32);
            sendMd.WriteDate((byte)10);
            sendMd.WriteDate(BF_pwd);
            sendMd.WriteDate(enter);
            MessageManage.SendGameMessage(sendMd);
        }
    }

    void DealMsg_3_32(MessageDate msg)
    {
        Ui_hall_Wait.Self.Hide();
        byte ret = msg.ReadByte();
        byte type = msg.ReadByte();
        sbyte site = msg.ReadSByte();
        int roomid = msg.ReadInt32();
        int roomIndex = msg.ReadInt32();
        if (type == 1)
        {
            Ui_hall_JoinRoom.StaticHide();
            GlobalData.Self.currBF_id = roomid;
            Ui_hall_main.StaticHide();
			DeskHelper.Self.Init();
            GlobalData.Self.SendEventEnterRoom(roomid);
			Debug.Log(string.Format("DealMsg_3_32,ret={0},roomid={1}",type,roomid));
			
        }
        else if (type == 2)
        {
            int t = msg.ReadInt32();
            short tlen = msg.ReadInt16();
            string errdes = msg.ReadUTf8String(tlen);
            if (ret == 2)
            {
                Ui_hall_JoinRoom.Self.setErr(errdes);
            }
            else if (ret != 0)
            {
                Ui_hall_Tip.Self.Show(errdes);
            }
        }
    }

    //离开房间
    public void send_3_33(int BF_id, int type)
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 33);
            sendMd.WriteDate((sbyte)10);
            sendMd.WriteDate(BF_id);
            sendMd.WriteDate((sbyte)type);
            MessageManage.SendGameMessage(sendMd);
        }
    }

    void DealMsg_3_33(MessageDate msg)
    {
        int type = msg.ReadSByte();
        sbyte ret = msg.ReadSByte();

        if (type != 0)
        {
            GlobalData.Self.SendEventOutRoom(0);
            GlobalData.Self.currBF_id = 0;

            DeskHelper.Self.MySite = -1;
        }
        else if (ret == 1)
        {
            sbyte site = msg.ReadSByte();
            int slen = msg.ReadInt32();
            GlobalData.Self.currBF_id = 0;
            DeskHelper.Self.MySite = -1;
            GlobalData.Self.SendEventOutRoom(slen);
        }
        else if (ret == 2)
        {
            int t = msg.ReadInt32();
            short tlen = msg.ReadInt16();
            string strErr = msg.ReadUTf8String(tlen);
        }
    }

    //上座
    public void send_3_34(int BF_id, int BF_index, int siteid)
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 34);
            sendMd.WriteDate((byte)10);
            sendMd.WriteDate(BF_id);
            sendMd.WriteDate(BF_index);
            sendMd.WriteDate((byte)2);
            sendMd.WriteDate((byte)siteid);
            MessageManage.SendGameMessage(sendMd);
        }
    }

    void DealMsg_3_34(MessageDate msg)
    {
        sbyte ret = msg.ReadSByte();
		Debug.LogError(string.Format("DealMsg_3_34,ret={0}",ret));
        if (ret == 1)
        {
            int rid = msg.ReadInt32();
            int index = msg.ReadInt32();
            sbyte site = msg.ReadSByte();

            DeskHelper.Self.MySite = site;
        }
        else if (ret == 2)
        {
            int t = msg.ReadInt32();
            short tlen = msg.ReadInt16();
            string strErr = msg.ReadUTf8String(tlen);

            GlobalData.Self.SendIndeskErr(strErr);
        }
    }

    //站起来
    public void send_3_35(int BF_id, int BF_index)
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 35);
            sendMd.WriteDate((byte)10);
            sendMd.WriteDate(BF_id);
            sendMd.WriteDate(BF_index);
            sendMd.WriteDate((byte)1);
            MessageManage.SendGameMessage(sendMd);
        }
    }

    void DealMsg_3_35(MessageDate msg)
    {
        sbyte ret = msg.ReadSByte();
        if (ret == 1)
        {
            sbyte site = msg.ReadSByte();
            int rid = msg.ReadInt32();
            int index = msg.ReadInt32();
        }
        else if (ret == 2)
        {
            int t = msg.ReadInt32();
            short tlen = msg.ReadInt16();
            string strErr = msg.ReadUTf8String(tlen);
        }
    }


    void DealMsg_3_36(MessageDate msg)
    {
        sbyte type = msg.ReadSByte();
        sbyte ret = msg.ReadSByte();

        int roomId = msg.ReadInt32();
        int roomIndex = msg.ReadInt32();
        int hostid = msg.ReadInt32();
        int time = msg.ReadInt32();
        int timeEnd = msg.ReadInt32();
        int dijin = msg.ReadInt32();
        int pwd = msg.ReadInt32();
        string hostNick = msg.ReadUTf8String(32);

        sbyte maxju = msg.ReadSByte();
        sbyte currju = msg.ReadSByte();
        sbyte roomState = msg.ReadSByte();
        sbyte paytype = msg.ReadSByte();
        sbyte payval = msg.ReadSByte();
        sbyte fangzb = msg.ReadSByte();

        int rule1 = msg.ReadInt32();
        int rule2 = msg.ReadInt32();

        BF_Room room = new BF_Room();
        room.bfid = roomId;
        room.bfidx = roomIndex;
        room.host = hostid;
        room.BF_c_time = time;
        room.BF_e_time = timeEnd;
        room.dijin = (short)dijin;
        room.bfpwd = pwd;
        room.maxju = maxju;
        room.currju = currju;
        room.paytype = paytype;
        room.payval = payval;
        room.fangzb = fangzb;
		room.rule1 = rule1;
		room.rule2 = rule2;

        GlobalData.Self.currBF_id = roomId;

        GlobalData.Self.CurrRoomArr.AddRoomInfo(room);
    }

    //准备
    public void send_3_37(int BF_id, int BF_index)
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 37);
            sendMd.WriteDate((byte)10);
            sendMd.WriteDate((byte)1);
            sendMd.WriteDate(BF_id);
            sendMd.WriteDate(BF_index);
            sendMd.WriteDate((byte)1);
            MessageManage.SendGameMessage(sendMd);
        }
    }


    void DealMsg_3_37(MessageDate msg)
    {
        sbyte ret = msg.ReadSByte();
        int _bfid = msg.ReadInt32();
        short action = msg.ReadInt16();
        sbyte count = msg.ReadSByte();
        sbyte playerCount = msg.ReadSByte();

        for (int i = 0; i < playerCount; i++)
        {
            sbyte site = msg.ReadSByte();
            sbyte netstate = msg.ReadSByte();
            sbyte gameState = msg.ReadSByte();
            int uid = msg.ReadInt32();
            string nick = msg.ReadUTf8String(32);
            short sex = msg.ReadInt16();
            int jifen = msg.ReadInt32();
            int paytype = msg.ReadInt32();
            sbyte readystate = msg.ReadSByte();
            sbyte tsex = msg.ReadSByte();

            int ip = msg.ReadInt32();

            GameUserInfo user = GlobalData.Self.GetGameUser(uid);
            user.uid = uid;

            if (uid == GlobalData.Self.MyUID)
            {
                DeskHelper.Self.MySite = site;
            }

            user.nick = nick;

            user.ip = ip;
            user.jifen = jifen;

            user.netState = (PlayerNetState)netstate;
            user.readyState = readystate == 2 ? ReadyState.over : ReadyState.waitting;
            user.gameState = gameState;
            user.tsex = tsex.ToString();

            DeskHelper.Self.EnterDesk(site, uid);
        }
    }

    void DealMsg_3_39(MessageDate msg)
    {
        sbyte ret = msg.ReadSByte();
        sbyte sucType = msg.ReadSByte();

        int bfid = msg.ReadInt32();
        int st = msg.ReadInt32();
        sbyte res = msg.ReadSByte();

        short nlen = msg.ReadInt16();
        string descc = msg.ReadUTf8String(nlen);

        if (sucType == 0)
        {
            GlobalData.Self.SendNextBegin(sucType);
        }

        if (sucType == 1)
        {
            Msg_3_39 info = new Msg_3_39();
            info.flag = res;
            info.desc = descc;

            GlobalData.Self.SendEventOverRoom(info);
        }
    }

    public void send_3_40(sbyte opt, int BF_id, int BF_index, sbyte site)
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 40);
            sendMd.WriteDate((byte)10);
            sendMd.WriteDate((byte)opt);
            sendMd.WriteDate(BF_id);
            sendMd.WriteDate(BF_index);
            sendMd.WriteDate((byte)site);
            MessageManage.SendGameMessage(sendMd);
        }
    }

    void DealMsg_3_40(MessageDate msg)
    {
        sbyte type = msg.ReadSByte();
        if (type == 1)
        {

            sbyte ret = msg.ReadSByte();
            int bfid = msg.ReadInt32();
            int index = msg.ReadInt32();
            sbyte resite = msg.ReadSByte();
            sbyte osite = msg.ReadSByte();
            sbyte opt = msg.ReadSByte();
            byte times = msg.ReadByte();
            sbyte count = msg.ReadSByte();

            Msg_3_40 info = new Msg_3_40();
            info.BF_id = bfid;
            info.BF_index = index;
            info.resite = resite;
            info.optSite = osite;
            info.opt = opt;
            info.time = times;
            for (int i = 0; i < count; i++)
            {
                sbyte state = msg.ReadSByte();
                if (i < info.stateArr.Length)
                {
                    info.stateArr[i] = state;
                }
            }

            GlobalData.Self.SendEventOverRoomRequest(info);

        }
        else if (type == 2)
        {
            int t = msg.ReadInt32();
            short tlen = msg.ReadInt16();
            string errdes = msg.ReadUTf8String(tlen);
            Ui_hall_Tip.Self.Show(errdes);

        }
    }

    void DealMsg_3_41(MessageDate msg)
    {
        if (DeskHelper.Self.MySite < 0)
        {
            return;
        }
        byte retype = msg.ReadByte();
        int bfid = msg.ReadInt32();
        int dijin = msg.ReadInt32();
        int pwd = msg.ReadInt32();
        int createTime = msg.ReadInt32();
        string nick = msg.ReadUTf8String(32);

        int playerCount = msg.ReadByte();
        if (playerCount == 0)
        {
            return;
        }
        BF_Record _record = GlobalData.Self.GetRecord(bfid.ToString());
        _record.bfid = bfid;
        _record.dijin = (short)dijin;
        _record.bfpwd = pwd;
        _record.btime = createTime;
        _record.hostnick = nick;
        _record.uarr = new Dictionary<string, user_Record>();
        for (sbyte i = 0; i < playerCount; i++)
        {
            //玩家信息
            int uid = msg.ReadInt32();
            int score = msg.ReadInt32();
            int tileCount = msg.ReadByte();

            sbyte[] v_cpgPai = new sbyte[16];
            sbyte[] v_handsPai = new sbyte[14];
            for (int j = 0; j < 16; j++)
            {
                v_cpgPai[j] = msg.ReadSByte();
            }
            for (int j = 0; j < 14; j++)
            {
                v_handsPai[j] = msg.ReadSByte();
            }
            for (int j = 30; j < tileCount; j++)
            {
                msg.ReadSByte();
            }
            GameUserInfo userInfo = GlobalData.Self.GetGameUser(uid);

            user_Record user = new user_Record()
            {
                jifen = score,
                nick = userInfo.nick,
                pai = string.Empty,
                site = i,
                tcp_cpgPai = v_cpgPai,
                tcp_handsPai = v_handsPai,
                thead = userInfo.thead,
                tsex = userInfo.tsex,
                uid = userInfo.uid
            };

            _record.uarr.Add(uid.ToString(), user);
        }
        sbyte round = msg.ReadSByte();
        _record.currju = round;
        _record.zhanjiId.Clear();
        _record.jutime.Clear();
        _record.jifen.Clear();
        //战绩Id
        for (sbyte j = 0; j < round; j++)
        {
            _record.zhanjiId.Add(msg.ReadInt32());
            _record.jutime.Add(msg.ReadInt32());
            int[] scoreArr = new int[4];
            for (int i = 0; i < 4; i++)
            {
                scoreArr[i] = msg.ReadInt32();
            }
            _record.jifen.Add(scoreArr);
        }
        _record.jutime.Reverse();
        _record.jifen.Reverse();
        _record.zhanjiId.Reverse();

        if (GlobalData.Self.currBF_id == bfid)
        {
            _record.rule1 = GlobalData.Self.CurrBf_Room.rule1;
            _record.rule2 = GlobalData.Self.CurrBf_Room.rule2;
            _record.paytype = GlobalData.Self.CurrBf_Room.paytype;
        }
    }

    /// <summary>
    /// 获取房间数统计
    /// </summary>
    public void send_3_42(List<int> bfIdArr)
    {
        if (MessageManage.IsGameConnected == true)
        {
            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 42);
            sendMd.WriteDate((byte)bfIdArr.Count);
            for (int i = 0; i < bfIdArr.Count; i++)
            {
                sendMd.WriteDate(bfIdArr[i]);
            }
            MessageManage.SendGameMessage(sendMd);
        }
    }

    public static GpsData GetGps()
    {
        sbyte openstate = 0;
        if (GpsManager.Self.GetLat() > 0)
        {
            openstate = 1;
        }
        else if (Input.location.status == LocationServiceStatus.Running || (Input.location.status == LocationServiceStatus.Initializing && GpsManager.Self.GetLat() == 0))
        {
            openstate = 2;
        }

        GpsData data = new GpsData(GpsManager.Self.GetLat(), GpsManager.Self.GetLon(), openstate);

        return data;
    }

    public void send_3_43()
    {
        if (MessageManage.IsGameConnected == true)
        {
            GpsData data = GetGps();

            MessageDate sendMd = new MessageDate();
            MessageManage.InitMessageHead(sendMd, 3, 43);
            sendMd.WriteDate((byte)10);
            sendMd.WriteDate(GlobalData.Self.CurrBf_Room.bfid);
            sendMd.WriteDate(GlobalData.Self.CurrBf_Room.bfidx);
			long lat = (long)(data.latitude * 100000000);
			long lon = (long)(data.longitude * 100000000);
            sendMd.WriteDate(data.openstate);
            sendMd.WriteDate(lat); 
            sendMd.WriteDate(lon);
            MessageManage.SendGameMessage(sendMd);
			Debug.Log(string.Format("send_3_43, openstate={0}, openstate={1}, longitude={2}", data.openstate,lat,lon));
        }
    }
    void DealMsg_3_42(MessageDate msg)
    {
        Dictionary<string, BF_Room> newArr = new Dictionary<string, BF_Room>();
        byte cnt = msg.ReadByte();
        for (int i = 0; i < cnt; i++)
        {
            BF_Room room = new BF_Room();
            room.bfid = msg.ReadInt32();
            room.bfpwd = msg.ReadInt32();
            room.dijin = (short)msg.ReadInt32();
            room.currju = msg.ReadSByte();
            room.maxju = msg.ReadSByte();
            room.curruser = msg.ReadSByte();
            room.paytype = msg.ReadSByte();
            newArr.Add(room.bfid.ToString(), room);
        }
        GlobalData.Self.CurrRoomArr.UpdateRoom(newArr);
    }

    void DealMsg_3_43(MessageDate msg)
    {
        for (int i = 0; i < 4; i++)
        {
            sbyte os = msg.ReadSByte();
            long lat = msg.ReadInt64();
            long lon = msg.ReadInt64();
            float fLat = lat * 0.00000001f;
            float fLon = lon * 0.00000001f;
            GpsManager.Self.PlayerGPS[i] = new GpsData(fLat, fLon, os);
            Debug.LogError(string.Format("DealMsg_3_43,  openstate={0}, lat={1}, lon={2}", os, lat, lon));
        }
        GpsManager.Self.FillDisList();
    }



    /// <summary>
    /// 拉取代理信息
    /// </summary>
    public void GetAgentInfo()
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 1);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getAgentInfo", dicParm, delegate (WWW www, string tag)
        {
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);
                if (ret.status == 0)
                {
                    httpData_common agentInfo = JsonMapper.ToObject<httpData_common>(ret.data.ToJson());

                    GlobalData.Self.AgentCode = agentInfo.code;
                }
                else
                {
                    Debug.LogError("getAgentInfo ret err = " + www.text);
                }
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "GetAgentInfo ex = " + ex.Message, id = 5, url = string.Empty, ret = www.text });
            }
        });
    }

    /// <summary>
    /// 绑定代理
    /// </summary>
    public void SetAgent(string agentID)
    {
        Ui_hall_Wait.Self.Show("绑定代理...");
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 2);
        dicParm.Add("code", agentID);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "setAgent", dicParm, delegate (WWW www, string tag)
        {
            Ui_hall_Wait.Self.Hide();
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);

                if (ret.status == 0)
                {
                    httpData_common code = JsonMapper.ToObject<httpData_common>(ret.data.ToJson());

                    GlobalData.Self.AgentCode = code.code;
                    
                    Ui_hall_Agent.Self.CallSetAgent(ret.status, string.Empty);
                }
                else
                {
                    string strErr = JsonMapper.ToObject<HttpRetData>(www.text).msg;
                    Ui_hall_Agent.Self.CallSetAgent(ret.status, strErr);
                }
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "SetAgent ex = " + ex.Message, id = 6, url = string.Empty, ret = www.text });
            }
        });
    }

    public void GetRecord()
    {
        Ui_hall_Wait.Self.Show("请求战绩列表...");

        string bfIdArrUpdate = string.Empty;
        foreach (string key in GlobalData.Self.CurrRecordArr.arr.Keys)
        {
            bfIdArrUpdate += string.Format("{0}|", key);
        }
        if (bfIdArrUpdate.Length > 0)
        {
            bfIdArrUpdate = bfIdArrUpdate.Substring(0, bfIdArrUpdate.Length - 1);
        }

        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 3);
        dicParm.Add("gameid", 3075.ToString());
        dicParm.Add("bfid", bfIdArrUpdate);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getRecord", dicParm, delegate(WWW www, string tag)
        {
            Ui_hall_Wait.Self.Hide();
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);

                if (ret.status == 0)
                {
                    BF_Record_list recordList = JsonMapper.ToObject<BF_Record_list>(ret.data.ToJson());

                    if (recordList != null && recordList.arr != null)
                    {
                        foreach (var item in recordList.arr.Values)
                        {
                            if (!GlobalData.Self.CurrRecordArr.arr.ContainsKey(item.bfid.ToString()))
                            {
                                GlobalData.Self.CurrRecordArr.arr.Add(item.bfid.ToString(), item);
                            }
                        }
                    }
                    Ui_hall_Record.Self.Show();
                }
                else
                {
                    string strErr = JsonMapper.ToObject<HttpRetData>(www.text).msg;
                    Ui_hall_Record.Self.Show();
                }
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "GetRecord ex = " + ex.Message, id = 7, url = string.Empty, ret = www.text });
            }
        });

    }

    public void GetRecordDetails(int bfid)
    {
        Ui_hall_Wait.Self.Show("请求战绩详情...");

        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 4);
        dicParm.Add("gameid", 3075.ToString());
        dicParm.Add("bfid", bfid.ToString());
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getRecordDetails", dicParm, delegate(WWW www, string tag)
        {
            Ui_hall_Wait.Self.Hide();
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);

                if (ret.status == 0)
                {
                    GlobalData.Self.CurrHttpRecordDetails = JsonMapper.ToObject<Http_BF_RecordDetails>(ret.data.ToJson());
                    string strBfid = GlobalData.Self.CurrHttpRecordDetails.bfid.ToString();
                    //先分好几局
                    Dictionary<int, Data_Http_RecordDetails> dic = new Dictionary<int, Data_Http_RecordDetails>();
                    foreach (var item in GlobalData.Self.CurrHttpRecordDetails.darr)
                    {
                        Data_Http_RecordDetails rRecord = null;
                        if (!dic.ContainsKey(item.currju))
                        {
                            rRecord = new Data_Http_RecordDetails();
                            rRecord.btime = item.deskt1;
                            rRecord.zjid = item.zjid;
                            dic.Add(item.currju, rRecord);
                        }
                        int site = GlobalData.Self.CurrRecordArr.arr[strBfid].uarr[item.uid.ToString()].site;

                        dic[item.currju].jifen[site] = item.jifen;
                    }

                    BF_Record _record = GlobalData.Self.GetRecord(GlobalData.Self.CurrHttpRecordDetails.bfid.ToString());
                    for (int j = _record.currju; j > 0; j--)
                    {
                        _record.jutime.Add(dic[j].btime);
                        _record.zhanjiId.Add(dic[j].zjid);
                        _record.jifen.Add(dic[j].jifen);
                    }

                    Ui_hall_RecordDetails.Self.Show(GlobalData.Self.CurrHttpRecordDetails.bfid);
                }
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "GetRecordDetails ex = " + ex.Message, id = 8, url = string.Empty, ret = www.text });
            }
        });
    }


    /// <summary>
    /// 拉取验证码相关
    /// </summary>
    public void SendPhoneInit()
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 10);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "sendendPhoneInit", dicParm, delegate (WWW www, string tag)
        {
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);

                if (ret.status == 0)
                {
                    httpData_common code = JsonMapper.ToObject<httpData_common>(ret.data.ToJson());

                    GlobalData.Self.PhoneCode = code.tel;
                }
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "sendendPhoneInit ex = " + ex.Message, id = 30, url = string.Empty, ret = www.text });
            }
        });
    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    public void SendPhoneMessage(string tel)
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 6);
        dicParm.Add("tel", tel);

        HttpHelper.Self.GetHttpCmd("http://bf.example/", "sendPhoneMessage", dicParm, delegate (WWW www, string tag)
        {
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);
				if (ret.status == 0)
				{
					Ui_hall_Phone.Self.CallSendPhoneMessage(ret.status, string.Empty);
				}
				else
				{
					string strErr = JsonMapper.ToObject<HttpRetData>(www.text).msg;
					Ui_hall_Phone.Self.CallSendPhoneMessage(ret.status, strErr);
				}
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "SendPhoneMessage ex = " + ex.Message, id = 10, url = string.Empty, ret = www.text });
            }
        });
    }
    /// <summary>
    /// 提交验证码
    /// </summary>
    public void GetVerifySMS(string tel, string code)
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 7);
        dicParm.Add("tel", tel);
        dicParm.Add("code", code);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getVerifySMS", dicParm, delegate (WWW www, string tag)
        {
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);
				if (ret.status == 0)
				{
					httpData_common json_tel = JsonMapper.ToObject<httpData_common>(ret.data.ToJson());

					GlobalData.Self.PhoneCode = json_tel.tel;

					Ui_hall_Phone.Self.CallGetVerifySMS(ret.status, string.Empty);
				}
				else
				{
					string strErr = JsonMapper.ToObject<HttpRetData>(www.text).msg;
					Ui_hall_Phone.Self.CallGetVerifySMS(ret.status, strErr);
				}
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "GetVerifySMS ex = " + ex.Message, id = 11, url = string.Empty, ret = www.text });
            }
        });
    }

    public void GetPlayBack(string bfid, int zjid, int currju)
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 8);
        dicParm.Add("bfid", bfid);
        dicParm.Add("gameid", 3075.ToString());
        dicParm.Add("zjid", zjid.ToString());
        dicParm.Add("currju", currju.ToString());
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getPlayBack", dicParm, delegate (WWW www, string tag)
        {
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);

                if (ret.status == 0)
                {
                    httpReplayInfo ri = JsonMapper.ToObject<httpReplayInfo>(ret.data.ToJson());
                    string replayStr = ri.replay;
                    string strBfd = ri.bfid.ToString();
                    int intCurrju = ri.currju;
                    byte[] bArr = GlobalData.Self.ConverString16ToBytes(replayStr);
                    GlobalData.Self.CurrRecordArr.arr[strBfd].replayData.Add(intCurrju, bArr);
                    VelnetraSDK.Self.CurrGameReplay.Replayer(strBfd, intCurrju);

                }
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "GetPlayBack ex = " + ex.Message, id = 12, url = string.Empty, ret = www.text });
            }
        });

    }


    public void GetSystemMsg()
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10002, 1);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getSystemMsg", dicParm, delegate(WWW www, string tag) 
        {
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "getSystemMsg ex = " + ex.Message, id = 25, url = string.Empty, ret = www.text });
            }
        });
    }

    public void GetUserFeedback(string tel, string cont)
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10002, 2);
        dicParm.Add("tel", tel);
        dicParm.Add("cont", cont);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getUserFeedback", dicParm, delegate (WWW www, string tag)
        {
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);

                if (ret.status == 0)
                {
					Ui_hall_Feedback.Self.CallGetUserFeedback(ret.status, string.Empty);
                }
                else
                {
					string strErr = JsonMapper.ToObject<HttpRetData>(www.text).msg;
					Ui_hall_Feedback.Self.CallGetUserFeedback(ret.status, strErr);		
                }
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "getUserFeedback ex = " + ex.Message, id = 24, url = string.Empty, ret = www.text });
            }
        });
    }
    public void GetFeedbackMsg()
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10002, 3);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getFeedbackMsg", dicParm, delegate(WWW www, string tag) 
        {
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "getFeedbackMsg ex = " + ex.Message, id = 23, url = string.Empty, ret = www.text });
            }
        });
    }
    public void GetBangdingMsg()
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10002, 6);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getBangdingMsg", dicParm, delegate (WWW www, string tag)
        {
            try
            {
                Debug.Log("getFeedbackMsg ret = " + www.text);
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);

                if (ret.status == 0)
                {
                    GlobalData.Self.picInfo = JsonMapper.ToObject<PicInfo>(ret.data.ToJson());
                }
                else
                {
                    Debug.LogError("getBangdingMsg ret err = " + www.text);
                }
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "getBangdingMsg ex = " + ex.Message, id = 26, url = string.Empty, ret = www.text });
            }
        });
    }

    public void GetInviteMsg()
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10002, 8);
        HttpHelper.Self.GetHttpCmd("http://bf.example/", "getInviteMsg", dicParm, delegate (WWW www, string tag)
        {
            try
            {
                Debug.Log("getInviteMsg ret = " + www.text);
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);

                if (ret.status == 0)
                {
                    GlobalData.Self.inviteData = JsonMapper.ToObject<InviteData>(ret.data.ToJson());
					StreamHelper.Self.SaveInviteData();
                }
                else
                {
                    Debug.LogError("getInviteMsg ret err = " + www.text);
                }
            }
            catch (Exception ex)
            {
				Debug.LogError(ex);
                HallMsg.Self.httpSendBug(new BugData() { des = "getInviteMsg ex = " + ex.Message, id = 27, url = string.Empty, ret = www.text });
            }
        });
    }

    public void GetIp()
    {
        Dictionary<string, string> dicParm = HttpHelper.Self.GetCommonForm(10001, 2);
        HttpHelper.Self.GetHttpCmd("http://bug.example/api", "GetIp", dicParm, delegate(WWW www, string tag)
        {
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);

                if (ret.status == 0)
                {
                    send_2_200(GlobalData.Self.IpToInt(ret.data["ip"].ToString()));
                }
                else
                {
                    Debug.LogError("GetIp ret err = " + www.text);
                }
            }
            catch (Exception ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "GetIp ex = " + ex.Message, id = 45, url = string.Empty, ret = www.text });
            }
        });

    }
}
