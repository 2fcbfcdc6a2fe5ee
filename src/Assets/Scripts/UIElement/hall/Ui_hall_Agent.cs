/*
 * Panel for binding an agent code. OK sends the typed code to HallMsg.SetAgent, and the reply
 * comes back through CallSetAgent, which either switches to the bound layout or shows the error
 * for two seconds. Show(bool) chooses the layout and loads the invite picture once.
 */
using System.Collections;
using UnityEngine;


public class Ui_hall_Agent : UIBase
{

	private UIInput uiinput;
	private BoxCollider2D inputBox;
	private GameObject btn_ok;
	private GameObject btn_no;
	private UILabel lb_err;
	private Coroutine errCoroutine;
	private UITexture inviteTex;

	private bool inviteTexLoaded=false;
	
	private static Ui_hall_Agent self = null;
	public static Ui_hall_Agent Self
	{
		get
		{
			if (self == null)
			{
				self = new Ui_hall_Agent();
				self.LoadGame();
			}
			return self;
		}
	}
	public Ui_hall_Agent() {}
	

	protected override void LoadGame()
	{
		formName = "hall_Agent";
		base.LoadGame();
		
		UIEventListener.Get (TranSelf.FindChild ("root/btn_close").gameObject).onClick 
			= new UIEventListener.VoidDelegate (OnClick_btn_close);
		uiinput = TranSelf.FindChild ("root/right/Input").GetComponent<UIInput> ();
		inputBox = TranSelf.FindChild ("root/right/Input").GetComponent<BoxCollider2D> ();
		
		btn_ok = TranSelf.FindChild ("root/btn_ok").gameObject;
		UIEventListener.Get (btn_ok).onClick 
			= new UIEventListener.VoidDelegate (OnClick_btn_ok);
		btn_no = TranSelf.FindChild ("root/btn_no").gameObject;
		
		inviteTex = TranSelf.FindChild ("root/left/Texture").GetComponent<UITexture> ();

		lb_err = TranSelf.FindChild ("root/right/err").GetComponent<UILabel> ();
		lb_err.gameObject.SetActive (false);
	}

	/// <summary>
	/// Restarts the timer, so a second error within two seconds still stays visible for a full two
	/// seconds.
	/// </summary>
	public void setErr(string err)
	{
		lb_err.text = err;
		if (errCoroutine != null) {
			VelnetraSDK.Self.StopCoroutine (errCoroutine);
		}
		errCoroutine = VelnetraSDK.Self.StartCoroutine (ieSetErr ());
	}

	IEnumerator ieSetErr()
	{
		lb_err.gameObject.SetActive (true);
		yield return new WaitForSeconds (2);
		lb_err.gameObject.SetActive (false);
	}

	/// <summary>
	/// Bound: shows GlobalData's AgentCode, disables the input collider so the code can't be
	/// edited, and swaps OK for btn_no. Unbound reverses this.
	/// </summary>
	public void Set(bool isBangding)
	{
		if (isBangding) {
			uiinput.value = GlobalData.Self.AgentCode.ToString();
			btn_ok.SetActive(false);
			btn_no.SetActive (true);
			inputBox.enabled = false;
		} else {
			btn_ok.SetActive(true);
			btn_no.SetActive (false);
			inputBox.enabled = true;
		}
	}
	
	private void OnClick_btn_close(GameObject go)
	{
		Hide ();
	}

	private void OnClick_btn_ok(GameObject go)
	{
		string inputstr=uiinput.value;

		HallMsg.Self.SetAgent (inputstr);
	}

	/// <summary>
	/// A ret of 0 means the code was accepted.
	/// </summary>
	public void CallSetAgent(int ret, string msg)
	{
		if (ret == 0) {
			Set(true);
		} else {
			setErr(msg);
		}
	}

	public void Show(bool isBangding)
	{
		base.Show ();
		Set (isBangding);

		// Errors are swallowed and the flag stays false, so the next Show tries to load the
		// picture again.
		if (!inviteTexLoaded) {
			try{
			StreamHelper.Self.SetTextureImg (inviteTex, GlobalData.Self.picInfo.list ["1"].url);
			inviteTexLoaded = true;
			}catch{}
		}
	}
	
	public override void Hide()
	{
		base.Hide();
	}
	
}
