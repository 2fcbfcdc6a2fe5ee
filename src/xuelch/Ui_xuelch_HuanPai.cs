/*
 * Drives the three-tile exchange panel as a lazily created singleton that, on first access, loads
 * its layout, finds its nodes, wires its button, press and timer handlers, and then hides itself.
 * In a live game, ShowHuanpaiBtn starts a ten-tick countdown, and the exchange button sends the
 * three selected tiles once they pass the suit check. During replay, ReplayMessge sets the
 * direction flag and the received tiles directly. Holding the flag button reveals the received
 * tiles and releasing it hides them, while Hide closes every part and resets the clock.
 */
using UnityEngine;
using System.Collections.Generic;
namespace xuelch
{
/// <summary>
/// 换牌界面
/// </summary>
public class Ui_xuelch_HuanPai : UIBase
{

	/// <summary>
	/// Number of exchanged tiles; the loops over paiSprArr and the tile value lists depend on it.
	/// </summary>
	private const int paiNum = 3;

	#region csharp_singleton_pattern
	private Ui_xuelch_HuanPai() { }
	
	private static Ui_xuelch_HuanPai self = null;

	/// <summary>
	/// Does nothing if the panel was never created, so hiding never triggers a load.
	/// </summary>
	public static void StaticHide()
	{
		if (self != null)
		{
			self.Hide();
		}
	}


	/// <summary>
	/// Creates the instance and runs LoadGame on first access; self is assigned before LoadGame,
	/// which relies on it.
	/// </summary>
	public static Ui_xuelch_HuanPai Self
	{
		get
		{
			if (self == null)
			{
				self = new Ui_xuelch_HuanPai();
				self.LoadGame();
			}
			return self;
		}
	}

	#endregion


	#region  实例化显示对象结点
	//换牌按钮
    private GameObject huanpaiBtnRoot = null;
    //换牌按钮
    private UISprite huanpaiBtn = null;
    //重新选择按钮
    private UISprite reSelectBtn = null;
    //换牌选择的种类按钮根节点
	private GameObject huanpaiInfoRoot = null;
	//换牌选择的种类按钮
	private UISprite huanpaiFlagBtn = null;
	//换牌数值根节点
	private GameObject huanpaiValRoot = null;
	//换牌的3张牌
	private UISprite[] paiSprArr = null;

    private UILabel lb_time = null;
    private UISprite sp_clock = null;
    private UISpriteAnimation ani_clock = null;
    #endregion

    #region 常量字段

    //计时器
    private int timeLimit = 10;

	#endregion

    #region 父类虚方法重写

	// Use this for initialization
	protected override void LoadGame()
	{
        this.formName = "ui_xuelch_huanpai";
                
        base.LoadGame();

        //初始化换牌按钮
        Transform root = this.TranSelf;

        huanpaiBtnRoot = root.Find("HuanPaiBtnArr").gameObject;
        //初始化按钮
        reSelectBtn = root.Find("HuanPaiBtnArr/bt0").gameObject.GetComponent<UISprite>();
        huanpaiBtn = root.Find("HuanPaiBtnArr/bt1").gameObject.GetComponent<UISprite>();
		huanpaiInfoRoot = root.Find("showHuanpai").gameObject;
		huanpaiFlagBtn = root.Find("showHuanpai/flagBtn").gameObject.GetComponent<UISprite>();
		huanpaiValRoot = root.Find("showHuanpai/flagBtn/paiarr").gameObject;
		//初始化3张牌
		paiSprArr = new UISprite[paiNum];
		for (int i = 0 ; i < paiNum ; i++)
		{
			paiSprArr[i] = root.Find("showHuanpai/flagBtn/paiarr/pai" + i).gameObject.GetComponent<UISprite>();
		}

        //倒计时
        lb_time = huanpaiBtnRoot.transform.Find("clock/Label").GetComponent<UILabel>();

        UIEventListener.Get(reSelectBtn.gameObject).onClick += this.OnReSelectBtnClick;
        UIEventListener.Get(huanpaiBtn.gameObject).onClick += this.OnHuanpaiBtnClick;
		UIEventListener.Get(huanpaiFlagBtn.gameObject).onPress += this.OnHuanpaiFlagPress;

		// Uses the static self, which the Self getter has already assigned; the getter calls
		// LoadGame once, so the handler is added once.
		VelnetraSDK.Self.OnTimeTickCount += self.OnTimeTickCount;

        //时钟动画
        sp_clock = huanpaiBtnRoot.transform.Find("clock").gameObject.GetComponent<UISprite>();
        // The animation is added here and stays disabled until the countdown reaches 0.
        ani_clock = sp_clock.gameObject.AddComponent<UISpriteAnimation>();
        ani_clock.framesPerSecond = 4;
        ani_clock.namePrefix = "radar_";
    
        ani_clock.enabled = false;
        
        // Starts hidden; callers show individual parts as needed.
        this.Hide();
	}

    /// <summary>
    /// 倒计时事件
    /// </summary>
    private void OnTimeTickCount()
    { 
        // Each tick while visible counts down by one and shows the value; starting from 10, it
        // reaches 0 after ten ticks. After that it stays at 0, re-showing "0" with the clock
        // animation on.
        if(this.Visible 
            && timeLimit >= 0 
            )
        {
            if (timeLimit > 0)
            {
                timeLimit--;
            }
            lb_time.text = timeLimit.ToString();

            if(timeLimit == 0)
            {
                ani_clock.enabled = true;
            }
        }
    }

	#endregion



	#region  公共方法

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
		this.Hide();
	}
   
    public void Show()
    {
        base.Show();
    }


    /// <summary>
    /// 显示换牌按钮
    /// </summary>
    public void ShowHuanpaiBtn()
	{
        // Resets the countdown to 10 each time the button is shown.
        timeLimit = 10;
        lb_time.text = timeLimit.ToString();
        huanpaiBtnRoot.SetActive(true);
        this.Show();
	}

	/// <summary>
	/// 显示换牌信息
	/// </summary>
	public void ShowHuanpaiInfoRoot()
	{
		huanpaiInfoRoot.SetActive(true);
		this.Show();
	}

	/// <summary>
	/// 显示换牌信息Array
	/// </summary>
	public void ShowHuanpaiArr()
	{
		huanpaiValRoot.SetActive(true);
		this.Show();
	}

    /// <summary>
    /// 主动Hide
    /// </summary>
    public new void Hide()
    {
        // Because this method hides UIBase.Hide with new, a call made through a UIBase reference
        // skips these resets.
        HideHuanpaiBtn();
        HideHuanpaiInfoRoot();
        HideHuanpaiArr();
        base.Hide();
        sp_clock.spriteName = "zhong_1";
        ani_clock.enabled = false;
    }

	public void HideHuanpaiBtn()
	{
		huanpaiBtnRoot.SetActive(false);
	}

	public void HideHuanpaiInfoRoot()
	{
		huanpaiInfoRoot.SetActive(false);
    }

	public void HideHuanpaiArr()
	{
		huanpaiValRoot.SetActive(false);
	}


	/// <summary>
	/// 设置换牌的flag Sprite
	/// </summary>
	public void SetHuanpaiFlag(sbyte huanpaiorient)
	{
		// Values 1 to 3 pick a sprite; any other value keeps the current one.
		switch(huanpaiorient)
		{
		case 1:huanpaiFlagBtn.spriteName = "g_huanpaiflag1";break;
		case 2: huanpaiFlagBtn.spriteName = "g_huanpaiflag2"; break;
		case 3: huanpaiFlagBtn.spriteName = "g_huanpaiflag3"; break;
				
		}

    }

    /// <summary>
    /// 提示是什么方向换
    /// </summary>
    /// <param name="saizi"></param>
    public void ReSetHuanpaiFlag(sbyte saizi)
    {
        // Dice values 1–2, 3–4 and 5–6 map to flags 3, 2 and 1; any other value keeps the current
        // sprite.
        switch(saizi)
        {
            case 1:
            case 2:
                huanpaiFlagBtn.spriteName = "g_huanpaiflag3";
                break;
            case 3:
            case 4:
                huanpaiFlagBtn.spriteName = "g_huanpaiflag2";
                break;
            case 5:
            case 6:
                huanpaiFlagBtn.spriteName = "g_huanpaiflag1";
                break;
        }
    }

	/// <summary>
	/// 设置换牌Array
	/// </summary>
	public void SetHuanpaiValArr()
	{
		List<sbyte> paiValArr = DeskData.Self.MyHuanpaiValList;
		for (sbyte i = 0 ; i < paiNum ; i++)
		{
			// The sprite name is the tile value as text, so 23 gives "23"; the list needs at least
			// three entries.
			paiSprArr[i].spriteName = paiValArr[i].ToString();
		}
	}

	public void Replay_SetHuanpaiValArr(List<sbyte> huanhuilist)
	{
		List<sbyte> paiValArr = huanhuilist;
		for (sbyte i = 0 ; i < paiNum ; i++)
		{
			paiSprArr[i].spriteName = paiValArr[i].ToString();
		}
	}


	#region EventCallBack
	/// <summary>
	/// 重选按钮
	/// </summary>
	/// <param name="o"></param>
    public void OnReSelectBtnClick(GameObject o)
	{
		List<Majiang> pailist = new List<Majiang>();
		pailist = _HandsPai.Self.GetAllSelectPaiInMyHands();
        foreach (Majiang mj in pailist)
        {
            GameSDK.Self.playerHandsPai_eventsHandsPai(mj, 0);
        }

		
	}

    /// <summary>
    /// 换牌按钮
    /// </summary>
    /// <param name="o"></param>
    private void OnHuanpaiBtnClick(GameObject o)
    {
		List<Majiang> pailist = new List<Majiang>();
		pailist = _HandsPai.Self.GetAllSelectPaiInMyHands();

        List<sbyte> huanCards = new List<sbyte>();
        foreach (Majiang mj in pailist)
        {
            huanCards.Add(mj.PaiVal);
        }


        // Sends only when exactly three tiles are selected and GetHuaseByPaiVal gives the same
        // value for all of them; otherwise the click does nothing and the button stays.
        if (huanCards.Count == 3 && _MJHelper.Self.GetHuaseByPaiVal(huanCards[0]) == _MJHelper.Self.GetHuaseByPaiVal(huanCards[1])
            && _MJHelper.Self.GetHuaseByPaiVal(huanCards[1]) == _MJHelper.Self.GetHuaseByPaiVal(huanCards[2]))
        {
            HideHuanpaiBtn();
            // Hiding the button and turning off hand input keeps the selection from changing after
            // it is sent.
            _HandsPai.Self.OpenEvents(false);
            GameSDK.Self.G_SendMyHuanpai(huanCards);
        }
	}


    /// <summary>
    /// 换牌标志长按
    /// </summary>
    /// <param name="o"></param>
	/// <param name="ispress"></param>
	private void OnHuanpaiFlagPress(GameObject o, bool ispress)
	{
		// The received tiles are visible only while the flag button is held down.
		if (ispress)
		{
			this.ShowHuanpaiArr();
		}else{
			this.HideHuanpaiArr();
		}
	}
        #endregion


    #endregion

    #region  pivate function

    /// <summary>
    /// 自动换牌
    /// </summary>
    public void AutoOperHuanpai()
    {
	
    }

    #endregion

}

}
