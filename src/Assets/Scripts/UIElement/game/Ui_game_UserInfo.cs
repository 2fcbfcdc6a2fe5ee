/*
 * Runs a panel that shows one seated player's profile: head image, sex icon, nickname, id, IP and
 * a star bar. From it the local player can send an effect to that seat, replay that player's last
 * voice clip, or start a GPS distance animation. Show(uid) finds the player in
 * DeskHelper.PlayerArr, then stores the seat in CurrSite and GpsManager.SiteNum and the uid in
 * currUid; the click handlers read that state later. A tick callback on VelnetraSDK counts
 * speaktime down to re-enable the speak button. The GPS sequence runs as a coroutine on
 * VelnetraSDK, so it keeps going after this panel hides.
 */
using System.Collections;
using UnityEngine;
using xuelch;

public class Ui_game_UserInfo : UIBase
{
	private int currUid;
	private UITexture t_head;

	private UILabel lb_nick;
	private UILabel lb_Id;
	private UILabel lb_Ip;

	private UISlider sl_star;
	private UIScrollView currScroll;
	private UIGrid currGrid;
	private GameObject[] obj_effArr;
	private GameObject bg;
	private UISprite sp_sex;

	/// <summary>
	/// Seat index of the shown player, starting at -1. Show never resets it, so if a uid is not
	/// found it keeps the seat from the previous call.
	/// </summary>
	private sbyte CurrSite = -1;
	private GameObject obj_speak;
	/// <summary>
	/// Cleared by a replay click and set again by Self_OnTimeTickCount once speaktime has run out.
	/// </summary>
	private bool canClickSpeak = true;
	private GameObject obj_gps;
	/// <summary>
	/// Loaded with the clip's Time and reduced by 1000 each tick; for Time 2500 it reads 1500, 500
	/// and then -500, and the fourth tick re-enables the button.
	/// </summary>
	private int speaktime;
	/// <summary>
	/// True while GpsAniStart is running, so a second GPS click cannot start an overlapping
	/// sequence.
	/// </summary>
	private bool isplaying;

	private static Ui_game_UserInfo self = null;

	/// <summary>
	/// Hides the panel only if it was already created, so calling this never builds the panel.
	/// </summary>
	public static void StaticHide()
	{
		if (self != null)
		{
			self.Hide();
		}
	}

	/// <summary>
	/// The panel is built and loaded on first access, which also makes LoadGame and its tick
	/// subscription run only once.
	/// </summary>
	public static Ui_game_UserInfo Self
	{
		get
		{
			if (self == null)
			{
				self = new Ui_game_UserInfo();
				self.LoadGame();
			}
			return self;
		}
	}

	protected override void LoadGame()
	{
		formName = "game_UserInfo";
		base.LoadGame();
        // The panel subscribes once and stays subscribed, so the countdown runs even while it is
        // hidden.
        VelnetraSDK.Self.OnTimeTickCount +=Self_OnTimeTickCount;

        UIEventListener.Get(TranSelf.FindChild("root/bg1/bg0").gameObject).onClick = go => { Hide(); };

        sp_sex = TranSelf.FindChild("root/sp_sex").GetComponent<UISprite>();

		t_head = TranSelf.FindChild("root/sp_icon").GetComponent<UITexture>();

		lb_nick = TranSelf.FindChild("root/lb_name").GetComponent<UILabel>();
		lb_Id = TranSelf.FindChild("root/lb_id").GetComponent<UILabel>();
		lb_Ip = TranSelf.FindChild("root/lb_ip").GetComponent<UILabel>();

		sl_star = TranSelf.FindChild("root/sp_star").GetComponent<UISlider>();

		currScroll = TranSelf.FindChild("root/ScrollView").GetComponent<UIScrollView>();
		currGrid = TranSelf.FindChild("root/ScrollView/Grid").GetComponent<UIGrid>();
		bg = TranSelf.FindChild("root/bgpanel/bg").gameObject;

        // Expects seven children named "1" to "7"; OnClick_effect parses the clicked child's name
        // as the effect id, so the names must stay numeric.
        obj_effArr = new GameObject[7];
        for (int i = 1; i < 8; i++)
        {
            obj_effArr[i - 1] = TranSelf.FindChild("root/ScrollView/Grid/" + i).gameObject;
            UIEventListener.Get(obj_effArr[i - 1]).onClick = OnClick_effect;
        }

        obj_speak = TranSelf.FindChild("root/speak").gameObject;
        UIEventListener.Get(obj_speak).onClick = OnClick_obj_speak;

        obj_gps = TranSelf.FindChild("root/bg1/GPS").gameObject;
        UIEventListener.Get(obj_gps).onClick = OnClick_obj_gps;
	}
    private void Self_OnTimeTickCount()
    {
        if (speaktime > 0)
        {
            speaktime -= 1000;
        }
        else
        {
            canClickSpeak = true;
        }
    }
    void OnClick_obj_gps(GameObject go)
    {
        // If the selected seat has openstate 0, the panel just closes and no animation plays.
        if (GpsManager.Self.PlayerGPS[GpsManager.Self.SiteNum].openstate == 0)
        {
            Hide();
        }
        else
        {
            // The seat is copied before the coroutine starts, so a later Show that changes SiteNum
            // does not redirect a running animation.
            sbyte SiteNum = GpsManager.Self.SiteNum;
            if (!isplaying)
            {
                VelnetraSDK.Self.StartCoroutine(GpsAniStart(SiteNum));
            }
            Hide();
        }
    }
    /// <summary>
    /// Shows the GPS picture for each of seats 0 to 3 except the given one.
    /// </summary>
    void showGpsOtherPic(sbyte site)
    {
        for (sbyte i = 0; i < 4; i++)
        {
            if (site == i)
                continue;
            Ui_xuelch_user.Self.showGpsPic(i);
        }
    }
    /// <summary>
    /// Draws a line from the site to every other seat that passes noLineBetween.
    /// </summary>
    void showGpsLines(sbyte site)
    {
        for (sbyte i = 0; i < 4; i++)
        {
            if (noLineBetween(site, i))
                continue;
            Ui_xuelch_user.Self.lookPos(site, i);
        }
    }
    void showGpsWhiteLines(sbyte site)
    {
        for (sbyte i = 0; i < 4; i++)
        {
            if (noLineBetween(site, i))
                continue;
            // The pairwise distance from DisDate is passed to shootLine for labelling that line.
            var Distance = GpsManager.Self.DisDate[site, i];
            Ui_xuelch_user.Self.shootLine(site, i, Distance);
        }
    }
    /// <summary>
    /// Skips the seat itself and any seat whose GPS openstate is 0.
    /// </summary>
    bool noLineBetween(sbyte site, sbyte i)
    {
        return site == i || GpsManager.Self.PlayerGPS[i].openstate == 0;
    }
    /// <summary>
    /// Timeline: 2 s of the seat animation, then lines, then 1 s later the distance lines, then 1 s
    /// later the lines are cleared, and 4 s later all GPS display stops, about 8 s in total.
    /// </summary>
    IEnumerator GpsAniStart(sbyte site)
    {
        isplaying = true;
        Ui_xuelch_user.Self.playAni(site);
        showGpsOtherPic(site);
        yield return new WaitForSeconds(2);
        Ui_xuelch_user.Self.stopAni(site);
        showGpsLines(site);
        yield return new WaitForSeconds(1);
        showGpsWhiteLines(site);
        yield return new WaitForSeconds(1);
        Ui_xuelch_user.Self.clearLines();
        yield return new WaitForSeconds(4);
        Ui_xuelch_user.Self.stopAllGps();
        isplaying = false;
        yield return null;
    }

    void OnClick_obj_speak(GameObject go)
    {
        // Acts only when a voice history entry exists for the shown uid, and a click during the
        // countdown is ignored.
        if (canClickSpeak && Ui_game_speak.Self.dicspeakHistory.ContainsKey(currUid))
        {
            speaktime = Ui_game_speak.Self.dicspeakHistory[currUid].Time;
            canClickSpeak = false;
            VelnetraSDK.Self.CurrGameSDK.ShowSpeaker(currUid);
            // The local player's own clip passes its Url as PlayAudio's first argument; anyone
            // else's passes it as the second.
            if (currUid == GlobalData.Self.LoginUserInfo.uid)
            {
                VelnetraSDK.Self.StartCoroutine(Ui_game_speak.Self.PlayAudio(Ui_game_speak.Self.dicspeakHistory[currUid].Url
                    , string.Empty, Ui_game_speak.Self.dicspeakHistory[currUid].Time));
            }
            else
            {
                VelnetraSDK.Self.StartCoroutine(Ui_game_speak.Self.PlayAudio(string.Empty
                    , Ui_game_speak.Self.dicspeakHistory[currUid].Url, Ui_game_speak.Self.dicspeakHistory[currUid].Time));
            }
        }
    }

    void OnClick_effect(GameObject go)
    {
        // systype 3 sends a targeted effect from the local seat to the shown seat, with the effect
        // id taken from the button name.
        chatData data = new chatData
        {
            systype = 3,
            from = DeskHelper.Self.MySite,
            to = CurrSite,
            effID = sbyte.Parse(go.name),
            textval = string.Empty
        };
        HallMsg.Self.currGameMsg.SendMsg_4_110(data);
        Hide();
    }

    /// <summary>
    /// Scans every seat; if one uid sits in several slots, the last match sets CurrSite and
    /// SiteNum.
    /// </summary>
    public void Show(int uid)
    {
        GameUserInfo gameUser = null;
        for (sbyte i = 0; i < DeskHelper.Self.PlayerArr.Length; i++)
        {
            if (DeskHelper.Self.PlayerArr[i] != null && uid == DeskHelper.Self.PlayerArr[i].uid)
            {
                gameUser = DeskHelper.Self.PlayerArr[i];
                CurrSite = i;
                GpsManager.Self.SiteNum = i;
            }
        }

        // When no player matches, the widgets keep their old values and the panel is not shown,
        // but bg is still toggled below.
        if (gameUser != null)
        {
            currUid = gameUser.uid;
            StreamHelper.Self.SetHeadImg(t_head, gameUser);
            sp_sex.spriteName = "sex_" + gameUser.tsex;
            lb_nick.text = gameUser.nick;
            lb_Id.text = gameUser.uid.ToString();
            lb_Ip.text = GlobalData.Self.IntToIp(gameUser.ip);
            // Maps star to the slider's 0 to 1 range; star 3 gives 0.6.
            sl_star.value = gameUser.star / 5f;
            base.Show();
            // The scroll view and grid are reset after base.Show so the effect buttons are laid
            // out again each time the panel opens.
            currScroll.ResetPosition();
            currGrid.Reposition();
        }

        // The background is shown when viewing one's own profile or when spectating (MySite below
        // 0).
        if (CurrSite == DeskHelper.Self.MySite || DeskHelper.Self.MySite < 0)
        {
            bg.SetActive(true);
        }
        else
        {
            bg.SetActive(false);
        }

    }

	public override void Hide()
	{
		base.Hide();

	}

}
