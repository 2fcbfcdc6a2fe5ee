/*
 * Login panel offering WeChat login through the native platform and guest registration over HTTP,
 * both gated on the agreement toggle. LoadGame subscribes EventCallUnity3d to platform callbacks:
 * type 8880 carries the WeChat registration result, and 8882 reveals the WeChat button. On success
 * either path stores the parsed user in GlobalData.Self.LoginUserInfo, with type 1 for WeChat and
 * 0 for guest, and calls VelnetraSDK.Self.CallLogin. Failures go through TryRegist, which retries
 * after two seconds until tryCount reaches five and then offers only to quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ui_hall_Login : UIBase {
    GameObject btn_Wechat;
    GameObject btn_Visitors;
    GameObject objAgree;
    GameObject btn_info;
    UIToggle togAgree;
    #region 单例
    private static Ui_hall_Login self = null;
    /// <summary>
    /// 仅仅隐藏面板，不卸载资源
    /// </summary>
    public static void StaticHide() {
        if (self != null) {
            self.Hide();
        }
    }
    public static Ui_hall_Login Self {
        get {
            if (self == null) {
                self = new Ui_hall_Login();
                self.LoadGame();
            }
            return self;
        }
    }
    #endregion

    protected override void LoadGame() {
        formName = "hall_Login";
        base.LoadGame();
        btn_Wechat = TranSelf.FindChild("root/btn_WeChat").gameObject;
        btn_Visitors = TranSelf.FindChild("root/btn_Visitors").gameObject;
        objAgree = TranSelf.FindChild("root/agreement").gameObject;
        btn_info = TranSelf.FindChild("root/agreement/lb_agreement").gameObject;

        togAgree = TranSelf.FindChild("root/agreement/Toggle").GetComponent<UIToggle>();

        UIEventListener.Get(btn_Wechat).onClick = OnClick_btn_Wechat;
        UIEventListener.Get(btn_Visitors).onClick = OnClick_btn_Visitors;
        UIEventListener.Get(btn_info).onClick = click_Agree;

        // LoadGame runs only when Self first creates the panel, so this subscription is made once.
        VelnetraSDK.Self.EventCallUnity3d += EventCallUnity3d;
    }
    void OnClick_btn_Wechat(GameObject go) {
        if (togAgree.value) {
            Ui_hall_Wait.Self.Show("登录游戏...");
            // Type 0 hides both login buttons and the agreement while the platform call is
            // pending.
            Show(0);
            VelnetraSDK.CallPlatform_API(DataHelpher.Android_ClassName, 5, string.Empty);
        }
        else {
            Ui_hall_Tip.Self.Show("请确认并同意用户协议", 1);
        }

    }
    /// <summary>
    /// 平台返回
    /// </summary>
    /// <param name="data"></param>
    private void EventCallUnity3d(PlatRetData data) {
        // Platform result strings are matched exactly; other types are ignored.
        if (data.type.Equals("8880")) {
            //注册
            try {
                HttpRetData ret = LitJson.JsonMapper.ToObject<HttpRetData>(data.jsonstr);
                // Status 0 is success; any other status, or a parse error caught below, schedules
                // a WeChat retry.
                if (ret.status == 0) {
                    LocalUserInfo user = LitJson.JsonMapper.ToObject<LocalUserInfo>(ret.data.ToJson());
                    user.type = 1;
                    GlobalData.Self.LoginUserInfo = user;
                    VelnetraSDK.Self.CallLogin();
                }
                else {
                    TryRegist(1);
                }
            }
            catch (System.Exception ex) {
                Debug.LogError("regist ret err = " + ex.Message);
                TryRegist(1);
            }
        }
        else if (data.type.Equals("8882")) {
            Ui_hall_Wait.StaticHide();
            // Type 1 shows the WeChat button and the agreement but keeps the guest button hidden.
            Self.Show(1);
        }
    }

    /// <summary>
    /// Counts scheduled retries across both paths; it is incremented only after a retry has fired.
    /// </summary>
    int tryCount = 0;
    void OnClick_btn_Visitors(GameObject go) {
        if (togAgree.value) {
            Ui_hall_Wait.Self.Show("登录游戏...");

            // The form also carries an empty user name, the hashed empty password, the channel and
            // device UUID from GlobalData, an empty head and sex 0.
            Dictionary<string, string> args = HttpHelper.Self.GetCommonForm(10000, 2);
            args.Add("uname", string.Empty);
            args.Add("pwd", MessageDate.JalrevexPwdMd5(string.Empty));
            args.Add("lqd", GlobalData.Self.GameQD);
            args.Add("uuid", GlobalData.Self.UUID);
            args.Add("thead", string.Empty);
            args.Add("tsex", "0");
            HttpHelper.Self.GetHttpCmd("http://api.gamehall.example/", "visitor_regist", args, delegate (WWW www, string tag) {
                try {
                    HttpRetData ret = LitJson.JsonMapper.ToObject<HttpRetData>(www.text);
                    if (ret.status == 0) {
                        LocalUserInfo user = LitJson.JsonMapper.ToObject<LocalUserInfo>(ret.data.ToJson());
                        user.type = 0;
                        GlobalData.Self.LoginUserInfo = user;
                        VelnetraSDK.Self.CallLogin();
                    }
                    else {
                        TryRegist(0);
                    }
                }
                catch (System.Exception ex) {
                    // Response text that cannot be parsed is reported along with the raw body
                    // before retrying.
                    HallMsg.Self.httpSendBug(new BugData() { des = "visitor_regist ex = " + ex.Message, id = 1, url = string.Empty, ret = www.text });
                    TryRegist(0);
                }
            }, false, false);
        }
        else {
            Ui_hall_Tip.Self.Show("请确认并同意用户协议", 1);
        }
    }
    /// <summary>
    /// 试图再次注册,类型 0 为游客，其他为微信
    /// </summary>
    void TryRegist(int type) {
        // With tryCount 0 through 4 a retry is scheduled; at 5 the tip's button callback quits the
        // application.
        if (tryCount < 5) {
            VelnetraSDK.Self.StartCoroutine(laterRegist(type));
        }
        else {
            Ui_hall_Tip.Self.Show("注册失败，请检查您的网络是否异常。", 1, delegate (int btn) {
                Application.Quit();
            });
        }
    }
    IEnumerator laterRegist(int type) {
        yield return new WaitForSeconds(2);
        if (type == 0) {
            // The handlers ignore their GameObject argument, so null is passed; the agreement
            // toggle is checked again on each retry.
            OnClick_btn_Visitors(null);
        }
        else {
            OnClick_btn_Wechat(null);
        }
        tryCount++;
    }

    void click_Agree(GameObject go) {
        Ui_hall_Agreement.Self.Show();
    }

    /// <summary>
    /// Any type other than 0 or 1 selects the guest layout: the guest button and agreement are
    /// shown and WeChat is hidden.
    /// </summary>
    public void Show(int type) {
        switch (type) {
            case 0:
                btn_Visitors.SetActive(false);
                btn_Wechat.SetActive(false);
                objAgree.SetActive(false);
                break;
            case 1:
                btn_Visitors.SetActive(false);
                btn_Wechat.SetActive(true);
                objAgree.SetActive(true);
                break;
            default:
                btn_Visitors.SetActive(true);
                btn_Wechat.SetActive(false);
                objAgree.SetActive(true);
                break;
        }
        base.Show();
    }

    public override void Hide() {
        base.Hide();
    }

}
