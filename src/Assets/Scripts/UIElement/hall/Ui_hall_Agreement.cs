/*
 * Agreement panel that closes from its close button; Self creates and loads the single instance on
 * first use.
 */
using UnityEngine;


public class Ui_hall_Agreement : UIBase
{

	private static Ui_hall_Agreement self = null;
	public static Ui_hall_Agreement Self
	{
		get
		{
			if (self == null)
			{
				self = new Ui_hall_Agreement();
				self.LoadGame();
			}
			return self;
		}
	}
	public Ui_hall_Agreement() {}
	

	protected override void LoadGame()
	{
		formName = "hall_Agreement";
		base.LoadGame();
		
		UIEventListener.Get (TranSelf.FindChild ("root/btn_close").gameObject).onClick = 
			delegate(GameObject go){
				Hide();
			};

	}

	public override void Show()
	{
		base.Show();
	}
	
	public override void Hide()
	{
		base.Hide();
	}
	
}
