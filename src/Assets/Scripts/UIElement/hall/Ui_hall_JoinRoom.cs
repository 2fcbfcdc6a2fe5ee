/*
 * Lazily built singleton panel for typing a six-digit room number on a twelve-key pad and
 * submitting it. LoadGame wires keys named 0 to 11, and OnClick_btns edits the fanghaoNum string.
 * reFlash then redraws the six digit labels and sends the join request through HallMsg once six
 * digits are present. Show clears the entry each time the panel opens, and setErr shows a message
 * for two seconds.
 */
using System.Collections;
using UnityEngine;

public class Ui_hall_JoinRoom : UIBase
{
    UILabel lb_err;
    Coroutine errCoroutine;
    /// <summary>
    /// Key objects are found as Grid children named by index; the object's name, not its array
    /// slot, decides the action in OnClick_btns.
    /// </summary>
    GameObject[] btns= new GameObject[12];
    string fanghaoNum = string.Empty;
    UILabel[] lbsNum = new UILabel[6];

    #region 单例
    private static Ui_hall_JoinRoom self = null;
    /// <summary>
    /// 仅仅隐藏面板，不卸载资源
    /// </summary>
    public static void StaticHide()
    {
        // Hides only an already created panel, so calling it never builds or loads one.
        if(self != null){
            self.Hide();
        }
    }
    public static Ui_hall_JoinRoom Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_JoinRoom();
                self.LoadGame();
            }
            return self;
        }
    }
    #endregion

    protected override void LoadGame()
    {
        formName = "hall_JoinRoom";
        base.LoadGame();
        for (int i = 0; i < btns.Length;i++ )
        {
            btns[i] = TranSelf.FindChild("root/right/Grid/" + i).gameObject;
            UIEventListener.Get(btns[i]).onClick = OnClick_btns;
        }
        for (int i = 0; i < lbsNum.Length; i++)
        {
            lbsNum[i] = TranSelf.FindChild("root/left/roomNum/" + i).GetComponent<UILabel>();
        }
        lb_err = TranSelf.FindChild("root/left/err").GetComponent<UILabel>();
        lb_err.gameObject.SetActive(false);
        UIEventListener.Get(TranSelf.FindChild("root/btn_close").gameObject).onClick = OnClick_btn_close;
    }
    /// <summary>
    /// 按键点击
    /// </summary>
    /// <param name="go"></param>
    void OnClick_btns(GameObject go)
    {
        
        switch (go.name)
        {
            case "0":
            case "1":
            case "2":
            case "3":
            case "4":
            case "5":
            case "6":
            case "7":
            case "8":
            case "9":
                // Digits stop at six characters, the length at which reFlash submits.
                if (fanghaoNum.Length < 6)
                {
                    fanghaoNum += go.name;
                    reFlash();
                }
                break;
            // Key 10 removes the last digit; key 11 clears everything.
            case "10":
                if (fanghaoNum.Length > 0)
                {
                    fanghaoNum = fanghaoNum.Substring(0, fanghaoNum.Length - 1);
                    reFlash();
                }
                break;
            case "11":
                fanghaoNum = string.Empty;
                reFlash();
                break;
            default:
                break;
        }
        
    }
    /// <summary>
    /// 刷新
    /// </summary>
    void reFlash()
    {
        foreach (UILabel l in lbsNum)
        {
            l.text = string.Empty;
        }
        char[] s = fanghaoNum.ToCharArray();
        for (int i = 0; i < s.Length;i++ )
        {
            lbsNum[i].text = s[i].ToString();
        }
        // This is sent on every redraw that leaves six digits, so deleting one digit and typing
        // another sends again. int.Parse drops leading zeros, so "012345" goes out as 12345.
        if (fanghaoNum.Length == 6)
        {
            HallMsg.Self.send_3_32(int.Parse(fanghaoNum), 2);
        }
    }

    void OnClick_btn_close(GameObject go)
    {
        Hide();
    }

    public void setErr(string err_desc)
    {
        // Stopping the running coroutine lets a new message restart the full two-second display,
        // instead of being hidden early by the previous timer.
        if (errCoroutine != null)
        {
            VelnetraSDK.Self.StopCoroutine(errCoroutine);
        }
        errCoroutine = VelnetraSDK.Self.StartCoroutine(ieSetErr(err_desc));
    }

    IEnumerator ieSetErr(string err_desc)
    {
        lb_err.text = err_desc;
        lb_err.gameObject.SetActive(true);
        yield return new WaitForSeconds(2);
        lb_err.gameObject.SetActive(false);
    }

    void Init()
    {
        foreach (UILabel l in lbsNum)
        {
            l.text = string.Empty;
        }
        fanghaoNum = string.Empty;
    }

    public override void Show()
    {
        base.Show();
        Init();
    }

    public override void Hide()
    {
        base.Hide();
    }
}
