using UnityEngine;
using xuelch;

/// <summary>
/// 牌桌上的主界面:菜单,聊天,语音,局数,剩余牌数,听牌,下一局,战绩
/// </summary>
public class Ui_game_Main : UIBase
{
    public GameObject btn_menu;
    GameObject btn_chat;
    GameObject btn_voice;
    GameObject btn_next;
    GameObject btn_zhanji;
    GameObject sp_ting;
    UILabel lb_room;
    UILabel lb_jushu;
    UILabel lb_leftnum;
    public Ui_xuelch_uiGameOper.frmTingArr ObjHallTingFrm;

    bool isNext = false;    //服务器通知可以开始下一局
    bool isZhanji = false;  //房间结束,可以看战绩

    private static Ui_game_Main self = null;

    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }

    public static Ui_game_Main Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_game_Main();
                self.LoadGame();
            }
            return self;
        }
    }

    protected override void LoadGame()
    {
        formName = "game_main";
        base.LoadGame();

        btn_menu = TranSelf.FindChild("root/TopRightAnchor/btn_menu").gameObject;
        UIEventListener.Get(btn_menu).onClick = OnClick_btn_menu;

        btn_chat = TranSelf.FindChild("root/RightAnchor/btn_chat").gameObject;
        UIEventListener.Get(btn_chat).onClick = go => { Ui_game_Voice.Self.Show(); };

        btn_voice = TranSelf.FindChild("root/RightAnchor/btn_voice").gameObject;
        UIEventListener.Get(btn_voice).onPress = (go, state) => { Ui_game_speak.Self.startSpeak(state); };
        UIEventListener.Get(btn_voice).onDrag = (go, delta) => { Ui_game_speak.Self.OnDrag_sp_Voice(delta); };

        btn_next = TranSelf.FindChild("root/BottomAnchor/btn_next").gameObject;
        UIEventListener.Get(btn_next).onClick = OnClick_btn_next;

        btn_zhanji = TranSelf.FindChild("root/BottomAnchor/btn_zhanji").gameObject;
        UIEventListener.Get(btn_zhanji).onClick = go => { GameSDK.Self.ShowZhanji(true); };

        sp_ting = TranSelf.FindChild("root/BottomAnchor/sp_ting").gameObject;
        UIEventListener.Get(sp_ting).onPress = OnPress_sp_ting;

        lb_room = TranSelf.FindChild("root/TopLeftAnchor/lb_room").GetComponent<UILabel>();
        lb_jushu = TranSelf.FindChild("root/TopLeftAnchor/lb_jushu").GetComponent<UILabel>();
        lb_leftnum = TranSelf.FindChild("root/TopLeftAnchor/lb_leftnum").GetComponent<UILabel>();

        ObjHallTingFrm = new Ui_xuelch_uiGameOper.frmTingArr(TranSelf.FindChild("root/BottomAnchor/tingpais"));
    }

    void OnClick_btn_menu(GameObject go)
    {
        btn_menu.SetActive(false);  //菜单关闭时再显示
        Ui_game_menu.Self.Show();
    }

    void OnClick_btn_next(GameObject go)
    {
        isNext = false;
        ShowNextOrZhanji();
        HallMsg.Self.send_3_37(GlobalData.Self.currBF_id, GlobalData.Self.CurrBf_Room.bfidx);
    }

    //按住听牌标记显示听的牌
    void OnPress_sp_ting(GameObject go, bool state)
    {
        if (state)
        {
            GameSDK.Self.ShowTingArr();
        }
        else
        {
            ObjHallTingFrm.Hide();
        }
    }

    public override void Show()
    {
        base.Show();
        isNext = false;
        isZhanji = false;
        ShowNextOrZhanji();
        btn_menu.SetActive(true);
        btn_chat.SetActive(true);
        btn_voice.SetActive(true);
        SetJushu();
    }

    /// <summary>
    /// 回放
    /// </summary>
    public void ShowReplay(BF_Record record, int currju, sbyte maxju)
    {
        base.Show();
        isNext = false;
        isZhanji = false;
        ShowNextOrZhanji();
        btn_menu.SetActive(true);
        btn_chat.SetActive(false);
        btn_voice.SetActive(false);
        HideSp_Ting();
        SetLeftNum(0);
        lb_room.text = "房号:" + record.bfpwd;
        lb_jushu.text = string.Format("第{0}/{1}局", currju, maxju);
    }

    public void SetJushu()
    {
        BF_Room room = GlobalData.Self.CurrBf_Room;
        lb_room.text = "房号:" + room.bfpwd;
        lb_jushu.text = string.Format("第{0}/{1}局", room.currju, room.maxju);
    }

    public void SetLeftNum(int num)
    {
        lb_leftnum.text = string.Format("剩余{0}张", num);
    }

    public void ShowSp_Ting()
    {
        sp_ting.SetActive(true);
    }

    public void HideSp_Ting()
    {
        sp_ting.SetActive(false);
        ObjHallTingFrm.Hide();
    }

    public void ShowNextBeginBtn()
    {
        isNext = true;
        ShowNextOrZhanji();
    }

    public void ShowZhanjiBtn()
    {
        isZhanji = true;
        ShowNextOrZhanji();
    }

    //局结束:房间结束显示战绩,否则服务器通知后显示下一局
    public void ShowNextOrZhanji()
    {
        btn_zhanji.SetActive(isZhanji);
        btn_next.SetActive(isNext && !isZhanji);
    }
}
