/*
 * Runs the create-room dialog as one lazily built instance. LoadGame wraps five panels (base
 * score, round count, fee, advanced and play options), and each one writes the player's current
 * choice into a public field as its widgets change. The OK handler reads those fields and passes
 * them, as integers, to HallMsg.Self.send_3_31. The nested panels reach the outer instance through
 * the static self to use the shared colour pair and to call ReFlash. For that reason self has to
 * be assigned before LoadGame builds them.
 */
using System;
using UnityEngine;

public class Ui_hall_CreateRoom : UIBase
{
	/// <summary>
	/// Has no explicit values, so piao0 to piao5 cast to the integers 0 to 5, which is the number
	/// OnClick_btn_ok sends.
	/// </summary>
	public enum BF_JiaPiao
	{
		piao0,
		piao1,
		piao2,
		piao3,
		piao4,
		piao5
	}

	/// <summary>
	/// Show runs each panel's Init only while this is false.
	/// </summary>
	private bool IsInit;

	private Ui_hall_CreateRoom.Ui_difen ui_difen;

	private Ui_hall_CreateRoom.Ui_jushu ui_jushu;

	private Ui_hall_CreateRoom.Ui_fangfei ui_fangfei;

	private Ui_hall_CreateRoom.Ui_gaoji ui_gaoji;

	private Ui_hall_CreateRoom.Ui_wanfa ui_wanfa;

	private GameObject btn_ok;

	/// <summary>
	/// Index 0 colours a label that is not selected and index 1 colours the selected label; every
	/// toggle handler below uses this pair.
	/// </summary>
	private Color32[] colorArr = new Color32[]
	{
		new Color32(113, 51, 12, 255),
		new Color32(217, 83, 47, 255)
	};

	/// <summary>
	/// Shared with the nested panels, which read colorArr and call ReFlash through it, so those
	/// handlers need the dialog to exist first.
	/// </summary>
	private static Ui_hall_CreateRoom self = null;

	/// <summary>
	/// Hides the dialog only if it was ever built; it never creates one just to hide it.
	/// </summary>
	public static void StaticHide()
	{
		if (Ui_hall_CreateRoom.self != null)
		{
			Ui_hall_CreateRoom.self.Hide();
		}
	}

	/// <summary>
	/// Assigns self before calling LoadGame, so that callbacks reached while the panels are built
	/// can already find the instance.
	/// </summary>
	public static Ui_hall_CreateRoom Self
	{
		get
		{
			if (Ui_hall_CreateRoom.self == null)
			{
				Ui_hall_CreateRoom.self = new Ui_hall_CreateRoom();
				Ui_hall_CreateRoom.self.LoadGame();
			}
			return Ui_hall_CreateRoom.self;
		}
	}

	/// <summary>
	/// formName has to be set before base.LoadGame, which needs it to load the form; each panel
	/// then takes its own child root under root/.
	/// </summary>
	protected override void LoadGame()
	{
		this.formName = "hall_CreateRoom";
		base.LoadGame();
		this.ui_difen = new Ui_hall_CreateRoom.Ui_difen(this.TranSelf.FindChild("root/difenRoot"));
		this.ui_jushu = new Ui_hall_CreateRoom.Ui_jushu(this.TranSelf.FindChild("root/jushuRoot"));
		this.ui_fangfei = new Ui_hall_CreateRoom.Ui_fangfei(this.TranSelf.FindChild("root/fangfeiRoot"));
		this.ui_gaoji = new Ui_hall_CreateRoom.Ui_gaoji(this.TranSelf.FindChild("root/gaojiRoot"));
		this.ui_wanfa = new Ui_hall_CreateRoom.Ui_wanfa(this.TranSelf.FindChild("root/wanfaRoot"));
		this.btn_ok = this.TranSelf.FindChild("root/btn_ok").gameObject;
		UIEventListener.Get(this.btn_ok).onClick = new UIEventListener.VoidDelegate(this.OnClick_btn_ok);
		UIEventListener.Get(this.TranSelf.FindChild("root/btn_close").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClick_btn_close);
	}

	private void OnClick_btn_close(GameObject go)
	{
		this.Hide();
	}

	/// <summary>
	/// Enum choices go to the message as their integer values, and the play option arrives as 0 to
	/// 5 from BF_JiaPiao.
	/// </summary>
	private void OnClick_btn_ok(GameObject go)
	{
		int difen = this.ui_difen.Difen;
		int jushu = this.ui_jushu.Jushu;
		BF_PayType fangfei = this.ui_fangfei.Fangfei;
		BF_Fangzb isFangzb = this.ui_gaoji.IsFangzb;
		GPS_Fangzb gpsIsOpen = this.ui_gaoji.GpsIsOpen;
		int jiaopaoNum = (int)this.ui_wanfa.JiaopaoNum;
		HallMsg.Self.send_3_31(difen, jushu, (int)fangfei, (int)isFangzb, (int)gpsIsOpen, jiaopaoNum);
	}

	/// <summary>
	/// Updates the two cost labels for the current fee mode, using config values that Ui_jushu.Init
	/// also writes.
	/// </summary>
	public void ReFlash()
	{
		if (this.ui_fangfei.Fangfei == BF_PayType.One)
		{
			this.ui_jushu.cost0.text = string.Format("({0}个钻石)", GlobalData.Self.CurrBFConfig.JuArr[0].NeedCoin);
			this.ui_jushu.cost1.text = string.Format("({0}个钻石)", GlobalData.Self.CurrBFConfig.JuArr[1].NeedCoin);
		}
		else
		{
			// Under any fee mode other than One, the label shows four times the config cost: a
			// NeedCoin of 2 is shown as 8.
			this.ui_jushu.cost0.text = string.Format("({0}个钻石)", GlobalData.Self.CurrBFConfig.JuArr[0].NeedCoin * 4);
			this.ui_jushu.cost1.text = string.Format("({0}个钻石)", GlobalData.Self.CurrBFConfig.JuArr[1].NeedCoin * 4);
		}
	}

	/// <summary>
	/// Without a loaded CurrBFConfig the dialog stays hidden, because every panel's Init indexes
	/// into that config.
	/// </summary>
	public override void Show()
	{
		if (GlobalData.Self.CurrBFConfig == null)
		{
			return;
		}
		base.Show();
		// Each Init puts its panel back to its default, except Ui_difen, which keeps its last
		// index, and Ui_wanfa, which restores the stored choice.
		if (!this.IsInit)
		{
			this.ui_difen.Init();
			this.ui_jushu.Init();
			this.ui_fangfei.Init();
			this.ui_wanfa.Init();
			this.ui_gaoji.Init();
		}
	}

	/// <summary>
	/// Closes any open help popups first, so they are not already showing the next time the dialog
	/// opens.
	/// </summary>
	public override void Hide()
	{
		this.ui_gaoji.HideHelp();
		this.ui_wanfa.HideHelp();
		base.Hide();
	}

	/// <summary>
	/// Steps through CurrBFConfig.DijinArr with left and right buttons and exposes the chosen value
	/// as Difen.
	/// </summary>
	private class Ui_difen
	{
		public int Difen;

		/// <summary>
		/// Keeps its value between openings, because Init rereads the array at this index and does
		/// not reset it.
		/// </summary>
		private int DifenIndex;

		private GameObject objSelf;

		private GameObject btn_left;

		private GameObject btn_right;

		private UILabel lb_difen;

		public Ui_difen(Transform trs)
		{
			this.objSelf = trs.gameObject;
			this.btn_left = trs.FindChild("btn_left").gameObject;
			UIEventListener.Get(this.btn_left).onClick = new UIEventListener.VoidDelegate(this.OnClick_btn_left);
			this.btn_right = trs.FindChild("btn_right").gameObject;
			UIEventListener.Get(this.btn_right).onClick = new UIEventListener.VoidDelegate(this.OnClick_btn_right);
			this.lb_difen = trs.FindChild("lb_num").GetComponent<UILabel>();
		}

		/// <summary>
		/// Clamps at 0, so pressing left at the first entry shows the same value again.
		/// </summary>
		private void OnClick_btn_left(GameObject go)
		{
			this.DifenIndex--;
			if (this.DifenIndex < 0)
			{
				this.DifenIndex = 0;
			}
			this.Difen = GlobalData.Self.CurrBFConfig.DijinArr[this.DifenIndex];
			this.lb_difen.text = GlobalData.Self.CurrBFConfig.DijinArr[this.DifenIndex].ToString();
		}

		/// <summary>
		/// Clamps at the last index: with three entries at index 2, a right press goes to 3 and is
		/// set back to 2. Assumes DijinArr is not empty.
		/// </summary>
		private void OnClick_btn_right(GameObject go)
		{
			this.DifenIndex++;
			if (this.DifenIndex > GlobalData.Self.CurrBFConfig.DijinArr.Count - 1)
			{
				this.DifenIndex = GlobalData.Self.CurrBFConfig.DijinArr.Count - 1;
			}
			this.Difen = GlobalData.Self.CurrBFConfig.DijinArr[this.DifenIndex];
			this.lb_difen.text = GlobalData.Self.CurrBFConfig.DijinArr[this.DifenIndex].ToString();
		}

		/// <summary>
		/// Takes Difen and the label from the array at the saved index, so changed config values
		/// show up when the dialog opens again.
		/// </summary>
		public void Init()
		{
			this.Difen = GlobalData.Self.CurrBFConfig.DijinArr[this.DifenIndex];
			this.lb_difen.text = GlobalData.Self.CurrBFConfig.DijinArr[this.DifenIndex].ToString();
		}
	}

	/// <summary>
	/// Offers two round counts taken from JuArr[0] and JuArr[1] and stores the selected one in
	/// Jushu.
	/// </summary>
	private class Ui_jushu
	{
		public int Jushu;

		private GameObject objSelf;

		private UIToggle toggle0;

		private UILabel jushu0;

		public UILabel cost0;

		private UIToggle toggle1;

		private UILabel jushu1;

		public UILabel cost1;

		/// <summary>
		/// cost0 and cost1 are public so that ReFlash on the outer dialog can rewrite them when the
		/// fee mode changes.
		/// </summary>
		public Ui_jushu(Transform trs)
		{
			this.objSelf = trs.gameObject;
			this.toggle0 = trs.FindChild("Toggle0").GetComponent<UIToggle>();
			this.jushu0 = trs.FindChild("Toggle0/Label").GetComponent<UILabel>();
			this.cost0 = trs.FindChild("Toggle0/Label1").GetComponent<UILabel>();
			this.toggle1 = trs.FindChild("Toggle1").GetComponent<UIToggle>();
			this.jushu1 = trs.FindChild("Toggle1/Label").GetComponent<UILabel>();
			this.cost1 = trs.FindChild("Toggle1/Label1").GetComponent<UILabel>();
			// Toggle0 starts selected; the handler is only added after this, so this first
			// assignment cannot reach it.
			this.toggle0.value = true;
			this.toggle0.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle0Changed)));
		}

		/// <summary>
		/// Toggle1 has no handler of its own, so the false branch here stands for toggle1 being
		/// selected: Jushu takes JuArr[1] and the highlight moves to its labels.
		/// </summary>
		private void OnToggle0Changed()
		{
			if (this.toggle0.value)
			{
				try
				{
					this.Jushu = GlobalData.Self.CurrBFConfig.JuArr[0].JuNum;
					this.jushu0.color = Ui_hall_CreateRoom.self.colorArr[1];
					this.cost0.color = Ui_hall_CreateRoom.self.colorArr[1];
					this.jushu1.color = Ui_hall_CreateRoom.self.colorArr[0];
					this.cost1.color = Ui_hall_CreateRoom.self.colorArr[0];
				}
				catch (Exception ex)
				{
					Debug.LogError(string.Format("err:CurrBFConfig.JuArr:{0}", ex.Message));
				}
			}
			else
			{
				try
				{
					this.Jushu = GlobalData.Self.CurrBFConfig.JuArr[1].JuNum;
					this.jushu0.color = Ui_hall_CreateRoom.self.colorArr[0];
					this.cost0.color = Ui_hall_CreateRoom.self.colorArr[0];
					this.jushu1.color = Ui_hall_CreateRoom.self.colorArr[1];
					this.cost1.color = Ui_hall_CreateRoom.self.colorArr[1];
				}
				catch (Exception ex)
				{
					Debug.LogError(string.Format("err:CurrBFConfig.JuArr:{0}", ex.Message));
				}
			}
		}

		/// <summary>
		/// A config with fewer than two JuArr entries stops partway through; the error is logged
		/// rather than thrown, so Show goes on.
		/// </summary>
		public void Init()
		{
			try
			{
				this.toggle0.value = true;
				this.jushu0.text = string.Format("{0}局", GlobalData.Self.CurrBFConfig.JuArr[0].JuNum);
				this.cost0.text = string.Format("({0}个钻石)", GlobalData.Self.CurrBFConfig.JuArr[0].NeedCoin);
				this.jushu1.text = string.Format("{0}局", GlobalData.Self.CurrBFConfig.JuArr[1].JuNum);
				this.cost1.text = string.Format("({0}个钻石)", GlobalData.Self.CurrBFConfig.JuArr[1].NeedCoin);
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("err:CurrBFConfig.JuArr:{0}", ex.Message));
			}
		}
	}

	/// <summary>
	/// Holds the fee mode. Toggle0 maps to BF_PayType.One, and any other state maps to All.
	/// </summary>
	private class Ui_fangfei
	{
		public BF_PayType Fangfei;

		private GameObject objSelf;

		private UIToggle toggle0;

		private UILabel lb_0;

		private UIToggle toggle1;

		private UILabel lb_1;

		private UILabel lb_difen;

		public Ui_fangfei(Transform trs)
		{
			this.objSelf = trs.gameObject;
			this.toggle0 = trs.FindChild("Toggle0").GetComponent<UIToggle>();
			this.lb_0 = trs.FindChild("Toggle0/Label").GetComponent<UILabel>();
			this.toggle1 = trs.FindChild("Toggle1").GetComponent<UIToggle>();
			this.lb_1 = trs.FindChild("Toggle1/Label").GetComponent<UILabel>();
			// Toggle1 is selected by default, and this assignment comes before the handler is
			// added.
			this.toggle1.value = true;
			this.toggle0.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle0Changed)));
		}

		public void Init()
		{
			try
			{
				this.toggle1.value = true;
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("err:Ui_fangfei.", ex.Message));
			}
		}

		/// <summary>
		/// Calls ReFlash after changing the mode, so the round-cost labels follow the new fee mode.
		/// </summary>
		private void OnToggle0Changed()
		{
			if (this.toggle0.value)
			{
				this.Fangfei = BF_PayType.One;
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[1];
				this.lb_1.color = Ui_hall_CreateRoom.self.colorArr[0];
			}
			else
			{
				this.Fangfei = BF_PayType.All;
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_1.color = Ui_hall_CreateRoom.self.colorArr[1];
			}
			Ui_hall_CreateRoom.self.ReFlash();
		}
	}

	/// <summary>
	/// Holds two flags. Toggle0 sets IsFangzb, toggle1 sets GpsIsOpen, and a help button shows or
	/// hides a details popup.
	/// </summary>
	private class Ui_gaoji
	{
		public BF_Fangzb IsFangzb;

		private GameObject objSelf;

		private UIToggle toggle0;

		private UIToggle toggle1;

		private GameObject btn_help;

		private UILabel lb_0;

		private GameObject helpDetails;

		/// <summary>
		/// Starts at Close, so GPS is reported off until toggle1's handler runs.
		/// </summary>
		public GPS_Fangzb GpsIsOpen = GPS_Fangzb.Close;

		public Ui_gaoji(Transform trs)
		{
			this.objSelf = trs.gameObject;
			this.toggle0 = trs.FindChild("Toggle0").GetComponent<UIToggle>();
			this.toggle1 = trs.FindChild("Toggle1").GetComponent<UIToggle>();
			// Both toggles get their starting values before their handlers are added.
			this.toggle1.value = false;
			this.toggle1.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle1Changed)));
			this.lb_0 = trs.FindChild("Toggle0/Label").GetComponent<UILabel>();
			this.toggle0.value = true;
			this.toggle0.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle0Changed)));
			this.btn_help = trs.FindChild("btn_help").gameObject;
			UIEventListener.Get(this.btn_help).onClick = new UIEventListener.VoidDelegate(this.OnClick_btn_help);
			this.helpDetails = trs.FindChild("helpDetails").gameObject;
			this.helpDetails.SetActive(false);
		}

		/// <summary>
		/// The outer Hide calls this so that the popup is closed when the dialog closes.
		/// </summary>
		public void HideHelp()
		{
			if (this.helpDetails.activeSelf)
			{
				this.helpDetails.SetActive(false);
			}
		}

		/// <summary>
		/// Each press flips the popup between shown and hidden.
		/// </summary>
		private void OnClick_btn_help(GameObject go)
		{
			if (this.helpDetails.activeSelf)
			{
				this.helpDetails.SetActive(false);
			}
			else
			{
				this.helpDetails.SetActive(true);
			}
		}

		/// <summary>
		/// Sets the flag and highlights only toggle0's label.
		/// </summary>
		private void OnToggle0Changed()
		{
			if (this.toggle0.value)
			{
				this.IsFangzb = BF_Fangzb.Open;
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[1];
			}
			else
			{
				this.IsFangzb = BF_Fangzb.Close;
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[0];
			}
		}

		private void OnToggle1Changed()
		{
			if (this.toggle1.value)
			{
				this.GpsIsOpen = GPS_Fangzb.Open;
			}
			else
			{
				this.GpsIsOpen = GPS_Fangzb.Close;
			}
		}

		/// <summary>
		/// Puts both toggles back to their defaults: toggle0 selected and toggle1 cleared.
		/// </summary>
		public void Init()
		{
			try
			{
				this.toggle0.value = true;
				this.toggle1.value = false;
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("err:Ui_fangfei.", ex.Message));
			}
		}
	}

	/// <summary>
	/// Offers six play options, toggle0 to toggle5, each mapped to the BF_JiaPiao member with the
	/// same number.
	/// </summary>
	private class Ui_wanfa
	{
		public Ui_hall_CreateRoom.BF_JiaPiao JiaopaoNum;

		private GameObject objSelf;

		private UIToggle toggle0;

		private UILabel lb_0;

		private UIToggle toggle1;

		private UILabel lb_1;

		private UIToggle toggle2;

		private UILabel lb_2;

		private UIToggle toggle3;

		private UILabel lb_3;

		private UIToggle toggle4;

		private UILabel lb_4;

		private UIToggle toggle5;

		private UILabel lb_5;

		private GameObject btn_help;

		private GameObject helpDetails;

		public Ui_wanfa(Transform trs)
		{
			this.objSelf = trs.gameObject;
			this.toggle0 = trs.FindChild("Toggle0").GetComponent<UIToggle>();
			this.lb_0 = trs.FindChild("Toggle0/Label").GetComponent<UILabel>();
			this.toggle1 = trs.FindChild("Toggle1").GetComponent<UIToggle>();
			this.lb_1 = trs.FindChild("Toggle1/Label").GetComponent<UILabel>();
			this.toggle2 = trs.FindChild("Toggle2").GetComponent<UIToggle>();
			this.lb_2 = trs.FindChild("Toggle2/Label").GetComponent<UILabel>();
			this.toggle3 = trs.FindChild("Toggle3").GetComponent<UIToggle>();
			this.lb_3 = trs.FindChild("Toggle3/Label").GetComponent<UILabel>();
			this.toggle4 = trs.FindChild("Toggle4").GetComponent<UIToggle>();
			this.lb_4 = trs.FindChild("Toggle4/Label").GetComponent<UILabel>();
			this.toggle5 = trs.FindChild("Toggle5").GetComponent<UIToggle>();
			this.lb_5 = trs.FindChild("Toggle5/Label").GetComponent<UILabel>();
			// Each toggle has its own handler, and each handler highlights its own label and dims
			// the other five when selected.
			this.toggle0.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle0Changed)));
			this.toggle1.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle1Changed)));
			this.toggle2.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle2Changed)));
			this.toggle3.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle3Changed)));
			this.toggle4.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle4Changed)));
			this.toggle5.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnToggle5Changed)));
			this.btn_help = trs.FindChild("btn_help").gameObject;
			UIEventListener.Get(this.btn_help).onClick = new UIEventListener.VoidDelegate(this.Onclick_btn_help);
			this.helpDetails = trs.FindChild("helpDetails").gameObject;
			this.helpDetails.SetActive(false);
		}

		/// <summary>
		/// Called from the outer Hide, in the same way as the advanced panel's help popup.
		/// </summary>
		public void HideHelp()
		{
			if (this.helpDetails.activeSelf)
			{
				this.helpDetails.SetActive(false);
			}
		}

		private void Onclick_btn_help(GameObject go)
		{
			if (this.helpDetails.activeSelf)
			{
				this.helpDetails.SetActive(false);
			}
			else
			{
				this.helpDetails.SetActive(true);
			}
		}

		/// <summary>
		/// On selection it sets JiaopaoNum and makes this label the only highlighted one. On
		/// deselection it only dims this label and leaves JiaopaoNum to whichever handler selects
		/// next. Both branches refresh the cost labels.
		/// </summary>
		private void OnToggle0Changed()
		{
			if (this.toggle0.value)
			{
				this.JiaopaoNum = Ui_hall_CreateRoom.BF_JiaPiao.piao0;
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[1];
				this.lb_1.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_2.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_3.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_4.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_5.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
			else
			{
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
		}

		private void OnToggle1Changed()
		{
			if (this.toggle1.value)
			{
				this.JiaopaoNum = Ui_hall_CreateRoom.BF_JiaPiao.piao1;
				this.lb_1.color = Ui_hall_CreateRoom.self.colorArr[1];
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_2.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_3.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_4.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_5.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
			else
			{
				this.lb_1.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
		}

		private void OnToggle2Changed()
		{
			if (this.toggle2.value)
			{
				this.JiaopaoNum = Ui_hall_CreateRoom.BF_JiaPiao.piao2;
				this.lb_2.color = Ui_hall_CreateRoom.self.colorArr[1];
				this.lb_1.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_3.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_4.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_5.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
			else
			{
				this.lb_2.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
		}

		private void OnToggle3Changed()
		{
			if (this.toggle3.value)
			{
				this.JiaopaoNum = Ui_hall_CreateRoom.BF_JiaPiao.piao3;
				this.lb_3.color = Ui_hall_CreateRoom.self.colorArr[1];
				this.lb_1.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_2.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_4.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_5.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
			else
			{
				this.lb_3.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
		}

		private void OnToggle4Changed()
		{
			if (this.toggle4.value)
			{
				this.JiaopaoNum = Ui_hall_CreateRoom.BF_JiaPiao.piao4;
				this.lb_4.color = Ui_hall_CreateRoom.self.colorArr[1];
				this.lb_1.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_2.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_3.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_5.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
			else
			{
				this.lb_4.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
		}

		private void OnToggle5Changed()
		{
			if (this.toggle5.value)
			{
				this.JiaopaoNum = Ui_hall_CreateRoom.BF_JiaPiao.piao5;
				this.lb_5.color = Ui_hall_CreateRoom.self.colorArr[1];
				this.lb_1.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_2.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_3.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_4.color = Ui_hall_CreateRoom.self.colorArr[0];
				this.lb_0.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
			else
			{
				this.lb_5.color = Ui_hall_CreateRoom.self.colorArr[0];
				Ui_hall_CreateRoom.self.ReFlash();
			}
		}

		public void Hidehelp()
		{
			if (this.helpDetails.activeSelf)
			{
				this.helpDetails.SetActive(false);
			}
		}

		private void OnClick_btn_help(GameObject go)
		{
			if (this.helpDetails.activeSelf)
			{
				this.helpDetails.SetActive(false);
			}
			else
			{
				this.helpDetails.SetActive(true);
			}
		}

		/// <summary>
		/// Selects toggle1 first as the fallback, then switches to the stored choice when it is 0
		/// to 5. A stored value of 7, for example, leaves toggle1 selected.
		/// </summary>
		public void Init()
		{
			try
			{
				this.toggle0.value = false;
				this.toggle1.value = true;
				this.toggle2.value = false;
				this.toggle3.value = false;
				this.toggle4.value = false;
				this.toggle5.value = false;
				// Reads the player's last saved play option from StreamHelper, so the dialog
				// reopens on that option.
				int playerChoosePiao = StreamHelper.Self.GetPlayerChoosePiao();
				if (playerChoosePiao == 0)
				{
					this.toggle0.value = true;
					this.toggle1.value = false;
					this.toggle2.value = false;
					this.toggle3.value = false;
					this.toggle4.value = false;
					this.toggle5.value = false;
				}
				else if (playerChoosePiao == 1)
				{
					this.toggle1.value = true;
					this.toggle0.value = false;
					this.toggle2.value = false;
					this.toggle3.value = false;
					this.toggle4.value = false;
					this.toggle5.value = false;
				}
				else if (playerChoosePiao == 2)
				{
					this.toggle2.value = true;
					this.toggle1.value = false;
					this.toggle0.value = false;
					this.toggle3.value = false;
					this.toggle4.value = false;
					this.toggle5.value = false;
				}
				else if (playerChoosePiao == 3)
				{
					this.toggle3.value = true;
					this.toggle1.value = false;
					this.toggle2.value = false;
					this.toggle0.value = false;
					this.toggle4.value = false;
					this.toggle5.value = false;
				}
				else if (playerChoosePiao == 4)
				{
					this.toggle4.value = true;
					this.toggle1.value = false;
					this.toggle2.value = false;
					this.toggle3.value = false;
					this.toggle0.value = false;
					this.toggle5.value = false;
				}
				else if (playerChoosePiao == 5)
				{
					this.toggle5.value = true;
					this.toggle1.value = false;
					this.toggle2.value = false;
					this.toggle3.value = false;
					this.toggle4.value = false;
					this.toggle0.value = false;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("err:CurrBFConfig.JuArr:{0}", ex.Message));
			}
		}
	}
}
