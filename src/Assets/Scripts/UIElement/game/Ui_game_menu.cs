/*
 * Runs an in-game menu with leave, dissolve and settings buttons. SetShow decides whether leave
 * and dissolve can be used, based on whether the game has begun, the local seat and who hosts the
 * room. A disabled button is drawn at alpha 100 with its collider turned off. The state is
 * refreshed on Show and on Indesk or ReadyState-begin player events, and hiding the menu
 * reactivates the main screen's menu button.
 */
using UnityEngine;

public class Ui_game_menu : UIBase
{
	GameObject btn_menu;
	GameObject obj_likai;
	UISprite sp_likai;
	BoxCollider2D box_likai;
	GameObject obj_jiesan;
	UISprite sp_jiesan;
	BoxCollider2D box_jiesan;
	GameObject sp_setting;

	private static Ui_game_menu self = null;


	public static void StaticHide()
	{
		if (self != null)
		{
			self.Hide();
		}
	}

	public static Ui_game_menu Self
	{
		get
		{
			if (self == null)
			{
				self = new Ui_game_menu();
				self.LoadGame();
			}
			return self;
		}
	}

	protected override void LoadGame()
	{
        formName = "game_menu";
		base.LoadGame();
		
        UIEventListener.Get(TranSelf.FindChild("root/bg0").gameObject).onClick = go => { Hide(); };

		// The subscription is made at load and kept, so button states update on desk events even
		// while the menu is hidden.
		DeskHelper.Self.PlayerChanged += Self_PlayerChanged;

		btn_menu = TranSelf.FindChild("root/TopRightAnchor/sp_menu").gameObject;
		UIEventListener.Get(btn_menu).onClick = OnCLick_btnmenu;

		obj_likai = TranSelf.FindChild("root/TopRightAnchor/sp_likai").gameObject;
		sp_likai = obj_likai.GetComponent<UISprite>();
		box_likai = obj_likai.GetComponent<BoxCollider2D>();
		UIEventListener.Get(obj_likai).onClick = OnCLick_sp_likai;

		obj_jiesan = TranSelf.FindChild("root/TopRightAnchor/sp_jiesan").gameObject;
		sp_jiesan = obj_jiesan.GetComponent<UISprite>();
		box_jiesan = obj_jiesan.GetComponent<BoxCollider2D>();
		UIEventListener.Get(obj_jiesan).onClick = OnCLick_sp_jiesan;

		sp_setting = TranSelf.FindChild("root/TopRightAnchor/sp_setting").gameObject;
		UIEventListener.Get(sp_setting).onClick = OnCLick_sp_setting;

        UIEventListener.Get(TranSelf.FindChild("root/bg0").gameObject).onClick = go => { Hide(); };
	}

    void Self_PlayerChanged(sbyte site, Desk_Event type)
	{
		switch (type)
		{
			case Desk_Event.Indesk:
				SetShow();
				break;
			case Desk_Event.OutDesk:

				break;
			case Desk_Event.ReadyState:
				// A ReadyState event refreshes the buttons only when that seat's state is begin.
				if (DeskHelper.Self.PlayerArr[site].readyState == ReadyState.begin)
				{
					SetShow();
				}
				break;
			case Desk_Event.NetState:

				break;
			case Desk_Event.Score:

				break;
			default:
				break;
		}
	}

	void OnCLick_sp_setting(GameObject go)
	{
		Ui_hall_setting.Self.Show(true);
		Hide();
	}
	

	void OnCLick_sp_jiesan(GameObject go)
	{
		// Once the game has begun, the dissolve request is sent at once; before that a
		// confirmation is shown and only button 1 sends it.
		if (DeskHelper.Self.IsGameBegin)
		{
			HallMsg.Self.send_3_40(0, GlobalData.Self.currBF_id, GlobalData.Self.CurrBf_Room.bfidx, DeskHelper.Self.MySite);
		}
		else
		{
			Ui_hall_Tip.Self.Show("解散房间不扣钻石，是否解散？", 0, btn =>
			{
				if (btn == 1)
				{
					HallMsg.Self.send_3_40(0, GlobalData.Self.currBF_id, GlobalData.Self.CurrBf_Room.bfidx, DeskHelper.Self.MySite);
				}
		        Ui_hall_Tip.Self.Hide();
			});
		}
		// The menu closes right away without waiting for the confirmation answer.
		Hide();
	}

	void OnCLick_sp_likai(GameObject go)
	{
		// In replay, leaving is handled locally with no server request: the room id is cleared and
		// MySite is set to -1.
		if (GlobalData.Self.IsReplay)
		{
			GlobalData.Self.SendEventOutRoom(0);
			GlobalData.Self.currBF_id = 0;
			DeskHelper.Self.MySite = -1;
			Hide();
			return;
		}
		// The second argument is 1 for a spectator and 0 for a seated player.
		if (DeskHelper.Self.MySite < 0)
		{
			HallMsg.Self.send_3_33(GlobalData.Self.currBF_id, 1); //观战离开

		}
		else
		{
			//退出房间
			HallMsg.Self.send_3_33(GlobalData.Self.currBF_id, 0);
		}

		Hide();
	}

	void OnCLick_btnmenu(GameObject go)
	{
		Hide();
	}

	/// <summary>
	/// After the game begins, spectators may only leave and seated players may only dissolve;
	/// before it begins, the host may do both and everyone else may only leave.
	/// </summary>
	void SetShow()
	{
		if (DeskHelper.Self.IsGameBegin)
		{
			if (DeskHelper.Self.MySite < 0)
			{
				sp_likai.color = new Color32(255, 255, 255, 255);
				box_likai.enabled = true;
				sp_jiesan.color = new Color32(255, 255, 255, 100);
				box_jiesan.enabled = false;
			}
			else
			{
				sp_likai.color = new Color32(255, 255, 255, 100);
				box_likai.enabled = false;
				sp_jiesan.color = new Color32(255, 255, 255, 255);
				box_jiesan.enabled = true;
			}
		}
		else
		{
			if (GlobalData.Self.LoginUserInfo.uid == GlobalData.Self.CurrBf_Room.host)
			{
				sp_likai.color = new Color32(255, 255, 255, 255);
				box_likai.enabled = true;
				sp_jiesan.color = new Color32(255, 255, 255, 255);
				box_jiesan.enabled = true;
			}
			else
			{
				sp_likai.color = new Color32(255, 255, 255, 255);
				box_likai.enabled = true;
				sp_jiesan.color = new Color32(255, 255, 255, 100);
				box_jiesan.enabled = false;
			}
		}
	}


	public override void Show()
	{
		base.Show();
		// Replay skips SetShow and always allows leaving only.
		if (!GlobalData.Self.IsReplay)
		{
			SetShow();
		}
		else
		{
			sp_likai.color = new Color32(255, 255, 255, 255);
			box_likai.enabled = true;
			sp_jiesan.color = new Color32(255, 255, 255, 100);
			box_jiesan.enabled = false;
		}


	}

	public override void Hide()
	{
		base.Hide();
		// Every hide, including the backdrop click and each button handler, reactivates btn_menu
		// on Ui_game_Main.
		Ui_game_Main.Self.btn_menu.SetActive(true);

	}
}
