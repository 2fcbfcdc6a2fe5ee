/*
 * Builds the lobby screen as a lazily created singleton. LoadGame binds the buttons, player
 * header, room list and scrolling notice to child objects found under TranSelf. Show requests room
 * data from HallMsg and redraws, while the roomlist-changed event redraws only when the lobby is
 * visible; a tick counter resends the room request periodically. Top buttons and the drop-down
 * menu switch on the clicked object's name to open other hall panels. The news button fetches a
 * system notice over HTTP once and caches it, and nested classes draw the player header and a
 * pooled list of room rows.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;

public class Ui_hall_main : UIBase
{
    /// <summary>
    /// Shape of the data field in the HTTP reply for form 10002, 1, as parsed by getSysMsgInfo.
    /// </summary>
    public class data10002_1
    {
        public List<data10002_1_item> list = new List<data10002_1_item>();
    }

    /// <summary>
    /// One notice entry: apkid is compared as a string with GlobalData.Self.ApkID, and cont is the
    /// text shown in the news panel.
    /// </summary>
    public class data10002_1_item
    {
        public int id;
        public int apkid;
        public string cont = string.Empty;
        public int time;
    }
    #region 变量
    /// <summary>
    /// Single instance, created on first access to Self.
    /// </summary>
    private static Ui_hall_main self = null;
    public static void StaticHide()
    {
        // Hides only an instance that already exists, instead of creating one through Self just to
        // hide it.
        if (self != null)
            self.Hide();
    }

    public static Ui_hall_main Self
    {
        get
        {
            if (self == null)
            {
                // LoadGame runs once, right after construction, so every child reference exists
                // before Self returns.
                self = new Ui_hall_main();
                self.LoadGame();
            }
            return self;
        }
    }
    #endregion

    #region 初始化
    protected override void LoadGame()
    {
        // formName is assigned first so it is already set when base.LoadGame runs; the child
        // lookups below happen after that call.
        formName = "hall_Main";
        base.LoadGame();
        // These subscriptions are made once per instance, because LoadGame runs only from the Self
        // getter.
        GlobalData.Self.Event_RoomlistChanged += Self_Event_RoomlistChanged;
        VelnetraSDK.Self.OnTimeTickCount += self.OnTimeTickCount;

        objShop = TranSelf.FindChild("root/top/btnShop").gameObject;
        UIEventListener.Get(objShop).onClick = OnClick_shop;

        //logo
        texture_logo = TranSelf.FindChild("root/top/logo").GetComponent<UITexture>();

        ui_userInfo = new Ui_userInfo(TranSelf.FindChild("root/top/userInfo"));

        //主菜单
        for (int i = 0; i < btns.Length; i++)
        {
            // Expects children named btn0 to btn4; OnClick_btns switches on these same names.
            btns[i] = TranSelf.FindChild("root/top/btnArr/btn" + i).gameObject;
            UIEventListener.Get(btns[i]).onClick = OnClick_btns;
        }

        menuRoot = TranSelf.FindChild("root/top/menu").gameObject;
        for (int i = 0; i < menuBtns.Length; i++)
        {
            // Menu children are named btn0 to btn4 as well, and OnClick_menuBtns dispatches on
            // those names.
            menuBtns[i] = TranSelf.FindChild("root/top/menu/btn" + i).gameObject;
            UIEventListener.Get(menuBtns[i]).onClick = OnClick_menuBtns;
        }
        // The first top button is shown only when the invite data has isExtend set.
        if (GlobalData.Self.inviteData.isExtend)
        {
            btns[0].SetActive(true);
        }
        else
        {
            btns[0].SetActive(false);
        }
        // The label of menu button 1 matches its click behavior: phone binding when isMobile is
        // set, otherwise the shop.
        if (GlobalData.Self.inviteData.isMobile)
        {
            menuBtns[1].transform.FindChild("lb").GetComponent<UILabel>().text = "绑定";
        }
        else
        {
            menuBtns[1].transform.FindChild("lb").GetComponent<UILabel>().text = "充值";
        }
        //创建房间
        btn_create = TranSelf.FindChild("root/btnCreate").gameObject;
        UIEventListener.Get(btn_create).onClick = OnClick_btn_create;
        //加入房间
        btn_join = TranSelf.FindChild("root/btnJoin").gameObject;
        UIEventListener.Get(btn_join).onClick = OnClick_btn_join;

        // The drop-down menu starts hidden and is toggled by top button btn4.
        menuRoot.SetActive(false);

        ui_roomList = new Ui_roomList(TranSelf.FindChild("root/left/roomList"));

        SysNotice = TranSelf.FindChild("root/top/bgNotice").gameObject;
        lb_sysnotice = TranSelf.FindChild("root/top/bgNotice/ScrollView/sysNotice").GetComponent<UILabel>();
    }

    void OnClick_shop(GameObject go)
    {
        Ui_hall_Shop.Self.SetShow();
    }

    public void ShowNotice(string str)
    {
        // The banner is hidden first, so an empty or null string leaves it hidden; Show relies on
        // this to clear the banner.
        SysNotice.SetActive(false);
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        lb_sysnotice.text = str;
        // The label scrolls right to left from x 320 until its right end passes x -320. For
        // example, a 10-character notice 200 units wide moves to -520 over 5 + 10 * 0.5 = 10
        // seconds.
        Vector3 startPos = new Vector3(320, -2, 0);
        float endX = -320 - lb_sysnotice.width;
        float fTime = 5f + str.Length * 0.5f;
        lb_sysnotice.transform.localPosition = startPos;
        SysNotice.SetActive(true);
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(lb_sysnotice.transform.DOLocalMoveX(endX, fTime, false).SetEase(Ease.Linear));
        // The banner is hidden at fTime, the moment the linear move finishes.
        mySequence.InsertCallback(fTime, delegate()
        {
            SysNotice.SetActive(false);
        });
    }


    public void ReflashCoin()
    {
        ui_userInfo.ReflashCoin();
    }

    private int heartCount = 0;
    private int RefreshRate = 60;
    private void OnTimeTickCount()
    {
        // With RefreshRate 60, the counter passes 60 on the 61st tick. The room request therefore
        // goes out once every 61 ticks while the lobby is visible, and the counter restarts
        // whether or not it was sent.
        heartCount++;
        if (heartCount > RefreshRate)
        {
            if (Visible)
            {
                HallMsg.Self.send_3_42(GlobalData.Self.CurrRoomArr.GetBfIDs());
            }
            heartCount = 0;
        }
    }

    private void Self_Event_RoomlistChanged(int val)
    {
        // Changes that arrive while the lobby is hidden are dropped here, but Show redraws from
        // GlobalData when the lobby opens again.
        if (Visible)
        {
            Set();
        }
    }

    void OnClick_btn_create(GameObject go)
    {
        Ui_hall_CreateRoom.Self.Show();
    }

    void OnClick_btn_join(GameObject go)
    {
        Ui_hall_JoinRoom.Self.Show();
    }

    GameObject[] menuBtns = new GameObject[5];
    void OnClick_menuBtns(GameObject go)
    {
        // Dispatches on the clicked GameObject's name from the scene hierarchy; any other name
        // only closes the menu.
        switch (go.name)
        {
            case "btn0":
                Ui_hall_Rule.Self.Show();
                break;
            case "btn1":
                if (GlobalData.Self.inviteData.isMobile)
                {
                    // Passes true when a phone code is already stored, that is, when PhoneCode is
                    // not empty.
                    Ui_hall_Phone.Self.Show(!GlobalData.Self.PhoneCode.Equals(string.Empty));
                }
                else
                {
                    Ui_hall_Shop.Self.Show();
                }
                break;
            case "btn2":
                Ui_hall_Feedback.Self.Show();
                break;
            case "btn3":
                Ui_hall_setting.Self.Show(false);
                break;
            #region case
            case "btn4":
                //退出
                Ui_hall_Tip.Self.Show("是否要退出游戏？", 0, (btn) =>
                {
                    // The tip callback receives the chosen button index: 0 closes the tip, and any
                    // other value quits the application.
                    if (btn == 0)
                    {
                        Ui_hall_Tip.Self.Hide();
                    }
                    else
                    {
                        Application.Quit();
                    }
                });
                break;
            #endregion
            default: break;
        }
        // Every menu click, including an unknown name, closes the drop-down.
        menuRoot.SetActive(false);
    }

    GameObject[] btns = new GameObject[5];
    void OnClick_btns(GameObject go)
    {
        switch (go.name)
        {
            case "btn0":
                // Passes true when AgentCode is non-zero.
                Ui_hall_Agent.Self.Show(!(GlobalData.Self.AgentCode == 0));
                break;
            case "btn1":
                HallMsg.Self.GetRecord();
                break;
            case "btn2":
                // Fetches only until a matching entry has been cached; later clicks reuse
                // currSysNews without a request.
                if (currSysNews == null)
                {
                    getSysMsgInfo();
                }
                else
                {
                    Ui_hall_news.Self.SetNews(currSysNews.cont);
                    Ui_hall_news.Self.Show();
                }
                break;
            case "btn3":
                Ui_hall_share.Self.Show();
                break;
            case "btn4":
                menuRoot.SetActive(!menuRoot.activeSelf);
                break;
            default: break;
        }
    }

    private void getSysMsgInfo()
    {
        Ui_hall_Wait.Self.Show("请求系统信息");
        Dictionary<string, string> data = HttpHelper.Self.GetCommonForm(10002, 1);
        HttpHelper.Self.GetHttpCmd("http://games.example/", "gethttpmsg", data, delegate(WWW www, string tag)
        {
            // The wait panel is hidden before parsing, so it closes even when the reply fails to
            // parse.
            Ui_hall_Wait.Self.Hide();
            try
            {
                HttpRetData ret = JsonMapper.ToObject<HttpRetData>(www.text);
                // Only status 0 is handled; any other status ends the request with nothing shown.
                if (ret.status == 0)
                {
                    data10002_1 db = JsonMapper.ToObject<data10002_1>(ret.data.ToJson());
                    if (db.list != null)
                    {
                        foreach (var item in db.list)
                        {
                            // The first entry whose apkid matches is cached and shown. If none
                            // match, currSysNews stays null and the next click fetches again.
                            if (item.apkid.ToString().Equals(GlobalData.Self.ApkID))
                            {
                                currSysNews = item;
                                Ui_hall_news.Self.SetNews(currSysNews.cont);
                                Ui_hall_news.Self.Show();
                                break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Parse failures are reported with id 13 and the raw response text.
                HallMsg.Self.httpSendBug(new BugData { des = "getSysMsgInfo ex = " + ex.Message, id = 13, url = string.Empty, ret = www.text });
            }
        }, false, false);
    }

    /// <summary>
    /// Cached notice entry, null until a fetch finds one for this ApkID.
    /// </summary>
    data10002_1_item currSysNews = null;
    #endregion

    #region 事件、回调
    public override void Show()
    {
        base.Show();
        // Sends the room request for the rooms currently held, then draws what GlobalData already
        // has without waiting for a reply.
        HallMsg.Self.send_3_42(GlobalData.Self.CurrRoomArr.GetBfIDs());
        Set();
        // An empty string hides the notice banner.
        ShowNotice(string.Empty);
    }

    public override void Hide()
    {
        base.Hide();

    }

    public void Set()
    {
        // Redraws both the header and the room list from GlobalData.
        ui_userInfo.Set();
        ui_roomList.SetRoomList();
    }
    #endregion

    #region 用户信息部分
    private static Dictionary<string, int> gameCountDic;
    private static CommonEventsInt gameCountCallback;
    private static Dictionary<string, int> gameCountDicExtra;
    /// <summary>
    /// Player header: clicking the panel opens the user-info window, and clicking the coin
    /// background opens the shop.
    /// </summary>
    private class Ui_userInfo
    {
        public GameObject objSelf;
        public UISprite sp_sex;
        public UILabel lb_nick;
        public UILabel lb_uid;
        public UILabel lb_coin;
        public UITexture headImg;

        public Ui_userInfo(Transform ts)
        {
            objSelf = ts.gameObject;
            UIEventListener.Get(objSelf).onClick = OnClick_userInfo;
            sp_sex = ts.FindChild("sex").GetComponent<UISprite>();
            lb_nick = ts.FindChild("nick").GetComponent<UILabel>();
            lb_uid = ts.FindChild("uid").GetComponent<UILabel>();
            lb_coin = ts.FindChild("bg/lbCoin").GetComponent<UILabel>();
            headImg = ts.FindChild("head").GetComponent<UITexture>();
            UIEventListener.Get(ts.FindChild("bg").gameObject).onClick = OnClick_coin;
        }

        void OnClick_coin(GameObject go)
        {
            Ui_hall_Shop.Self.SetShow();
        }

        void OnClick_userInfo(GameObject go)
        {
            Ui_hall_UserInfo.Self.Show();
        }

        public void Set()
        {
            // Reads the local player's entry keyed by MyUID, so that entry must be present before
            // Set or ReflashCoin runs.
            GameUserInfo gu = GlobalData.Self.GameUserInfoDic[GlobalData.Self.MyUID];
            // The sprite name follows the sex value; for example, tsex 1 gives sex_1.
            sp_sex.spriteName = "sex_" + gu.tsex;
            lb_nick.text = gu.nick;
            lb_uid.text = string.Format("{0}", gu.uid);
            lb_coin.text = gu.coin.ToString();
            StreamHelper.Self.SetHeadImg(headImg, gu);
        }

        public void ReflashCoin()
        {
            // Updates only the coin label and leaves the name, id and head image unchanged.
            lb_coin.text = GlobalData.Self.GameUserInfoDic[GlobalData.Self.MyUID].coin.ToString();
        }
    }
    #endregion

    #region 房间列表部分
    /// <summary>
    /// Keeps a pool of row objects cloned from the template Item. The pool only grows, and spare
    /// rows are hidden rather than destroyed.
    /// </summary>
    private class Ui_roomList
    {
        GameObject objSelf;
        UIScrollView currScrollView;
        UIGrid currGrid;
        GameObject empty;
        GameObject germObj;
        List<Ui_roomListItem> ui_roomListItemList = new List<Ui_roomListItem>();
        public Ui_roomList(Transform trs)
        {
            objSelf = trs.gameObject;
            currScrollView = trs.FindChild("ScrollView").GetComponent<UIScrollView>();
            currGrid = trs.FindChild("ScrollView/Grid").GetComponent<UIGrid>();
            empty = trs.FindChild("bg/empty").gameObject;
            germObj = trs.FindChild("ScrollView/Item").gameObject;
            // The template is hidden so it never appears as a row itself; the clones are activated
            // individually.
            germObj.SetActive(false);
        }

        public void SetRoomList()
        {
            int count = GlobalData.Self.CurrRoomArr.Bf_RoomDic.Count;
            if (count == 0)
            {
                empty.SetActive(true);
            }
            else
            {
                empty.SetActive(false);
            }
            // Example: with 3 pooled rows and 5 rooms, clones named 3 and 4 are added. If there
            // are later 2 rooms, rows 2 to 4 are hidden through Set(null).
            if (ui_roomListItemList.Count < count)
            {
                for (int i = ui_roomListItemList.Count; i < count; i++)
                {
                    GameObject go = UnityEngine.Object.Instantiate(germObj);
                    go.name = i.ToString();
                    // Parented under the grid so Reposition lays it out; scale and position are
                    // reset after reparenting.
                    go.transform.parent = currGrid.transform;
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;
                    go.SetActive(true);
                    ui_roomListItemList.Add(new Ui_roomListItem(go.transform));
                }
            }
            int ii = 0;
            List<int> bfIdList = GlobalData.Self.CurrRoomArr.GetBfIDs();
            // Fills rows in GetBfIDs order. Each ID, turned into a string, must be a key of
            // Bf_RoomDic, and there can be no more IDs than the dictionary count the pool was
            // sized to.
            foreach (var item in bfIdList)
            {
                ui_roomListItemList[ii].Set(GlobalData.Self.CurrRoomArr.Bf_RoomDic[item.ToString()]);
                ii++;
            }
            for (int i = ii; i < ui_roomListItemList.Count; i++)
            {
                ui_roomListItemList[i].Set(null);   //空房间
            }
            // Scroll position and grid layout are reset after rows change visibility.
            currScrollView.ResetPosition();
            currGrid.Reposition();
        }
    }

    /// <summary>
    /// One room row; bf_id and fanghaoNum stay 0 until Set receives a room.
    /// </summary>
    private class Ui_roomListItem
    {
        private GameObject objSelf;
        private int fanghaoNum;
        private UILabel lb_bfid;
        private UILabel lb_difen;
        private UILabel lb_ju;
        private UILabel lb_num;
        private GameObject btn_yaoq;
        private int bf_id;

        public Ui_roomListItem(Transform trs)
        {
            objSelf = trs.gameObject;
            UIEventListener.Get(objSelf).onClick = OnClick_btn_objSelf;
            lb_bfid = trs.FindChild("lb_bfid").GetComponent<UILabel>();
            lb_difen = trs.FindChild("lb_difen").GetComponent<UILabel>();
            lb_ju = trs.FindChild("lb_ju").GetComponent<UILabel>();
            lb_num = trs.FindChild("lb_num").GetComponent<UILabel>();
            btn_yaoq = trs.FindChild("btn_yaoq").gameObject;
            UIEventListener.Get(btn_yaoq).onClick = OnClick_btn_yaoq;
        }

        void OnClick_btn_objSelf(GameObject go)
        {
            // Clicking the row sends the room's bfpwd together with 1.
            HallMsg.Self.send_3_32(fanghaoNum, 1);
        }

        /// <summary>
        /// Shares with first argument 2 and this row's bfid; the hall share panel passes 0 or 1 and
        /// 0.
        /// </summary>
        void OnClick_btn_yaoq(GameObject go)
        {
            //邀请
            ShareManage.OnClickShare(2, bf_id);
        }

        public void Set(BF_Room room)
        {
            // A null room hides the row; SetRoomList uses this for spare pooled rows.
            if (room == null)
            {
                objSelf.SetActive(false);
                return;
            }
            bf_id = room.bfid;
            fanghaoNum = room.bfpwd;
            // The displayed number is bfpwd, the same value sent on click, not bfid.
            lb_bfid.text = room.bfpwd.ToString();
            lb_difen.text = room.dijin.ToString();
            lb_ju.text = room.maxju.ToString();
            // Shows occupants against a fixed 4 seats; for example, 3 players gives 3/4.
            lb_num.text = string.Format("{0}/{1}", room.curruser, 4);
            objSelf.SetActive(true);
        }
    }
    #endregion

    #region 对象
    UITexture texture_logo;
    Ui_userInfo ui_userInfo;
    GameObject menuRoot;
    GameObject btn_create;
    GameObject btn_join;
    Ui_roomList ui_roomList;

    GameObject SysNotice;
    UILabel lb_sysnotice;
    GameObject objShop;
    #endregion
}
