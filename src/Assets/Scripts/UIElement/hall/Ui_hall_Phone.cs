/*
 * Phone binding panel where the player enters a mobile number, requests an SMS code with a 60-step
 * resend countdown, then submits the number and code through HallMsg. Server replies arrive
 * through CallSendPhoneMessage and CallGetVerifySMS. A failure restores the request button and
 * shows the message, while a successful verification switches to the bound view via Set(true). The
 * countdown is driven by VelnetraSDK.Self.OnTimeTickCount, subscribed once at first load, and only
 * advances while the countdown object is visible.
 */
using System.Collections;
using UnityEngine;

public class Ui_hall_Phone : UIBase {

    GameObject obj_phoneRoot;

    GameObject obj_phoneOkRoot;
    UILabel lb_phoneOkNum;



    UIInput input_phone;
    UIInput input_phoneCode;


    GameObject obj_getPhoneCode;

    GameObject obj_CountDown;
    UILabel lb_CountDown;
    /// <summary>
    /// Remaining countdown steps; reset to 60 whenever a request starts or fails.
    /// </summary>
    int timeNum = 60;

    GameObject btn_ok;
    GameObject btn_no;

    UITexture inviteTex;

    UILabel lb_err;
    Coroutine errCoroutine;

    #region 单例
    private static Ui_hall_Phone self = null;
    public static Ui_hall_Phone Self {
        get {
            if (self == null) {
                self = new Ui_hall_Phone();
                self.LoadGame();
            }
            return self;
        }
    }

    #endregion

    protected override void LoadGame() {
        formName = "hall_Phone";
        base.LoadGame();

        VelnetraSDK.Self.OnTimeTickCount += Self_OnTimeTickCount;

        obj_phoneRoot = TranSelf.FindChild("root/right/root").gameObject;
        obj_phoneOkRoot = TranSelf.FindChild("root/right/lb_bangdingOk").gameObject;
        lb_phoneOkNum = TranSelf.FindChild("root/right/lb_bangdingOk/lb_phone").GetComponent<UILabel>();

        input_phone = TranSelf.FindChild("root/right/root/phoneNum/Input").GetComponent<UIInput>();
        input_phoneCode = TranSelf.FindChild("root/right/root/phoneCode/Input").GetComponent<UIInput>();
        obj_getPhoneCode = TranSelf.FindChild("root/right/root/btn_achieveCode").gameObject;
        UIEventListener.Get(obj_getPhoneCode).onClick = OnClick_obj_getPhoneCode;

        obj_CountDown = TranSelf.FindChild("root/right/root/CountDown").gameObject;
        lb_CountDown = TranSelf.FindChild("root/right/root/CountDown/Label").GetComponent<UILabel>();

        inviteTex = TranSelf.FindChild("root/left/Texture").GetComponent<UITexture>();

        lb_err = TranSelf.FindChild("root/right/err").GetComponent<UILabel>();
        lb_err.gameObject.SetActive(false);
        obj_CountDown.SetActive(false);
        btn_ok = TranSelf.FindChild("root/btn_ok").gameObject;
        UIEventListener.Get(btn_ok).onClick = OnClick_btn_ok;
        btn_no = TranSelf.FindChild("root/btn_no").gameObject;
        UIEventListener.Get(TranSelf.FindChild("root/btn_close").gameObject).onClick = delegate (GameObject go) {
            Hide();
        };
    }
    /// <summary>
    /// 设置错误信息
    /// </summary>
    public void setErr (string err) {
        // The text is set before the coroutine restarts, so a second error replaces the first and
        // gets its own full two seconds.
        lb_err.text = err;
        if (errCoroutine != null) {
            VelnetraSDK.Self.StopCoroutine(errCoroutine);
        }
        errCoroutine = VelnetraSDK.Self.StartCoroutine(ieSetErr());
    }

    /// <summary>
    /// 设置错误信息
    /// </summary>
    IEnumerator ieSetErr () {
        lb_err.gameObject.SetActive(true);
        yield return new WaitForSeconds(2);
        lb_err.gameObject.SetActive(false);
    }
    public void CallSendPhoneMessage(int val,string msg) {
        // A zero result is left alone, so the countdown keeps running until it expires.
        if (val != 0) {
            obj_CountDown.SetActive(false);
            obj_getPhoneCode.SetActive(true);
            timeNum = 60;
            setErr(msg);
           
        }
    }
    public void CallGetVerifySMS(int val, string msg) {
        if (val == 0) {
            Set(true);
        }
        else {
            obj_CountDown.SetActive(false);
            obj_getPhoneCode.SetActive(true);
            timeNum = 60;
            setErr(msg);
        }
    }

    private void Self_OnTimeTickCount() {
        if (obj_CountDown.activeSelf) {
            // For example, after a request 60 ticks count the label down to 0, and the next tick
            // swaps the countdown back to the request button.
            if (timeNum > 0) {
                timeNum--;
                lb_CountDown.text = string.Format("{0}秒后重发",timeNum);
            }
            else {
                obj_CountDown.SetActive(false);
                obj_getPhoneCode.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Becomes true only after SetTextureImg returns without throwing, so a failed load is retried
    /// on the next Show.
    /// </summary>
    bool inviteTexLoaded = false;
    void OnClick_obj_getPhoneCode(GameObject go) {
        string phone = input_phone.value;
        // Accepts exactly eleven digits starting with 1; anything else only shows an error.
        if (!System.Text.RegularExpressions.Regex.IsMatch(phone, @"^1\d{10}$")) {
            setErr("请填写正确的手机号！");
        }
        else {
            obj_getPhoneCode.SetActive(false);
            obj_CountDown.SetActive(true);
            timeNum = 60;
            HallMsg.Self.SendPhoneMessage(input_phone.value);
        }
    }
    void OnClick_btn_ok(GameObject go) {
        string phone = input_phone.value;
        if (!System.Text.RegularExpressions.Regex.IsMatch(phone, @"^1\d{10}$")) {
            setErr("请填写正确的手机号！");
        }
        else {
            // Only the number is validated here; the code is sent as typed, and the reply comes
            // back through CallGetVerifySMS.
            HallMsg.Self.GetVerifySMS(input_phone.value, input_phoneCode.value);
        }
    }

    public void Set(bool isBangding) {
        if (isBangding) {
            obj_phoneRoot.SetActive(false);
            obj_phoneOkRoot.SetActive(true);
            // The mask keeps the first three characters and everything from index 8, so
            // "12345678901" shows as 123*****901.
            if (GlobalData.Self.PhoneCode == string.Empty) {
                lb_phoneOkNum.gameObject.SetActive(false);
            }
            else {
                string phone = GlobalData.Self.PhoneCode;
                lb_phoneOkNum.gameObject.SetActive(true);
                lb_phoneOkNum.text = phone.Substring(0, 3) + "*****" + phone.Substring(8);
            }

            // The bound view hides the confirm button and shows btn_no in its place.
            btn_ok.SetActive(false);
            btn_no.SetActive(true);
        }
        else {
            obj_phoneRoot.SetActive(true);
            obj_phoneOkRoot.SetActive(false);
            
            btn_ok.SetActive(true);
            btn_no.SetActive(false);
        }
    }

    public void Show(bool isBangding) {
        base.Show();
        Set(isBangding);
        // The invite image comes from picInfo entry "2"; a missing entry or any other exception is
        // swallowed.
        if (!inviteTexLoaded) {
            try {
                StreamHelper.Self.SetTextureImg(inviteTex, GlobalData.Self.picInfo.list["2"].url);
                inviteTexLoaded = true;
            }
            catch {

            }
        }
    }
    public override void Hide() {
        base.Hide();
    }

}
