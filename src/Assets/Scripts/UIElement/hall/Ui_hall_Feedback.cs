/*
 * Runs the feedback form as one lazily built instance. It checks that both fields are filled and
 * that the contact is an 11-digit number starting with 1, and only then sends them through
 * HallMsg.Self.GetUserFeedback. Errors and the reply are shown in a label that hides itself after
 * two seconds.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class Ui_hall_Feedback : UIBase
{
	private UIInput InputDetails;

	private UIInput InputContact;

	private GameObject btn_ok;

	private UILabel lb_err;

	private Coroutine errCoroutine;

	private static Ui_hall_Feedback self = null;

	public static Ui_hall_Feedback Self
	{
		get
		{
			if (Ui_hall_Feedback.self == null)
			{
				Ui_hall_Feedback.self = new Ui_hall_Feedback();
				Ui_hall_Feedback.self.LoadGame();
			}
			return Ui_hall_Feedback.self;
		}
	}

	protected override void LoadGame()
	{
		this.formName = "hall_Feedback";
		base.LoadGame();
		UIEventListener.Get(this.TranSelf.FindChild("root/btn_close").gameObject).onClick = delegate(GameObject go)
		{
			this.Hide();
		};
		this.InputDetails = this.TranSelf.FindChild("root/InputDetails").GetComponent<UIInput>();
		this.InputContact = this.TranSelf.FindChild("root/InputContact").GetComponent<UIInput>();
		this.btn_ok = this.TranSelf.FindChild("root/btn_ok").gameObject;
		UIEventListener.Get(this.btn_ok).onClick = new UIEventListener.VoidDelegate(this.OnClick_btn_ok);
		this.lb_err = this.TranSelf.FindChild("root/err").GetComponent<UILabel>();
		this.lb_err.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops any message timer that is still running, so a new message always gets its full two
	/// seconds. The coroutine runs on VelnetraSDK.Self.
	/// </summary>
	public void setErr(string err)
	{
		this.lb_err.text = err;
		if (this.errCoroutine != null)
		{
			VelnetraSDK.Self.StopCoroutine(this.errCoroutine);
		}
		this.errCoroutine = VelnetraSDK.Self.StartCoroutine(this.ieSetErr());
	}

	private IEnumerator ieSetErr()
	{
		this.lb_err.gameObject.SetActive(true);
		yield return new WaitForSeconds(2f);
		this.lb_err.gameObject.SetActive(false);
	}

	private void OnClick_btn_ok(GameObject go)
	{
		// When both fields are empty, the details message wins, because it is checked second and
		// overwrites the contact message.
		if (this.InputContact.value == string.Empty || this.InputDetails.value == string.Empty)
		{
			string err = string.Empty;
			if (this.InputContact.value == string.Empty)
			{
				err = "请输入您的联系方式！";
			}
			if (this.InputDetails.value == string.Empty)
			{
				err = "请输入您的问题或建议！";
			}
			this.setErr(err);
			return;
		}
		// Accepts only "1" followed by exactly ten digits, for example 12345678901; spaces or a
		// country prefix fail the check.
		if (Regex.IsMatch(this.InputContact.value, "^1\\d{10}$"))
		{
			HallMsg.Self.GetUserFeedback(this.InputContact.value, this.InputDetails.value);
			// Clears both fields right after sending, before any reply comes back.
			this.InputContact.value = string.Empty;
			this.InputDetails.value = string.Empty;
			return;
		}
		this.setErr("请填写正确的手机号！");
	}

	/// <summary>
	/// A val of 0 shows the success text; any other value shows the message from the reply.
	/// </summary>
	public void CallGetUserFeedback(int val, string msg)
	{
		if (val == 0)
		{
			this.setErr("反馈成功！");
		}
		else
		{
			this.setErr(msg);
		}
	}

	public override void Show()
	{
		base.Show();
		this.InputDetails.value = string.Empty;
		this.InputContact.value = string.Empty;
	}

	public override void Hide()
	{
		base.Hide();
	}
}
