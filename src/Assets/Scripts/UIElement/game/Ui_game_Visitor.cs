/*
 * Runs a seat-switch panel for spectators. Show opens it only when MySite is below 0 and otherwise
 * hides it. Each of its three buttons maps its number to a seat through GetSiteByIndex, stores
 * that seat as DeskHelper.CurrViewSite, and rotates the desk to it.
 */
using UnityEngine;

public class Ui_game_Visitor : UIBase
{
	private GameObject objRoot;


	private static Ui_game_Visitor self = null;

	public static void StaticHide()
	{
		if (self != null)
		{
			self.Hide();
		}
	}

	public static Ui_game_Visitor Self
	{
		get
		{
			if (self == null)
			{
				self = new Ui_game_Visitor();
				self.LoadGame();
			}
			return self;
		}
	}

	protected override void LoadGame()
	{
        formName = "game_Vistor";
		base.LoadGame();

		objRoot = TranSelf.FindChild("root").gameObject;

		// The buttons must be named "1" to "3"; OnClick_site parses the name as the index.
		for (int i = 1; i < 4; i++)
		{
			GameObject btn_site = TranSelf.FindChild("root/" + i).gameObject;
			UIEventListener.Get(btn_site).onClick = OnClick_site;
		}
	}

    void OnClick_site(GameObject go)
    {
        sbyte site = sbyte.Parse(go.name);
        DeskHelper.Self.CurrViewSite = VelnetraSDK.Self.CurrGameSDK.GetSiteByIndex(site);
        VelnetraSDK.Self.CurrGameSDK.DeskRotate(DeskHelper.Self.CurrViewSite, true);
    }

    public override void Show()
    {
        if (DeskHelper.Self.MySite < 0)
        {
            objRoot.SetActive(true);
            base.Show();
        }
        else
        {
            Hide();
        }        
    }
}
