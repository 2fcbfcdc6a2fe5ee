/*
 * Shows a reusable modal message with either one confirm button or a confirm and cancel pair,
 * optionally with a title. Each Show call stores a callback. The buttons route through Oper, which
 * passes 1 for confirm and 0 for close or cancel to that callback, or hides the dialog when no
 * callback was given.
 */
using UnityEngine;

public class Ui_hall_Tip : UIBase
{

    UILabel lbInfoLeft;
    UILabel lbInfoMid;
    UILabel lbTitle;

    UILabel lbBtnOK;
    UILabel lbBtnOK2;
    UILabel lbBtnNO2;//取消

    GameObject btnClose;
    GameObject btnOK;
    GameObject btnOK2;
    GameObject btnNO2;//取消

    #region init and show hide
    static Ui_hall_Tip self = null;

    /// <summary>
    /// Callback from the latest Show. It is replaced on every Show, and passing null restores the
    /// auto-hide.
    /// </summary>
    CommonEventsInt CurrOperRet;
    public static Ui_hall_Tip Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Tip();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        formName = "hall_Tip";
        base.LoadGame();

        lbInfoMid = TranSelf.FindChild("root/lbdesMid").GetComponent<UILabel>();
        lbInfoLeft = TranSelf.FindChild("root/lbdesLeft").GetComponent<UILabel>();
        lbTitle = TranSelf.FindChild("root/lbtitle").GetComponent<UILabel>();
        lbBtnOK = TranSelf.FindChild("root/btnOK/Label").GetComponent<UILabel>();
        lbBtnOK2 = TranSelf.FindChild("root/btnOK2/Label").GetComponent<UILabel>();
        lbBtnNO2 = TranSelf.FindChild("root/btnNO2/Label").GetComponent<UILabel>();

        btnClose = TranSelf.FindChild("root/btn_close").gameObject;
        btnOK = TranSelf.FindChild("root/btnOK").gameObject;
        btnOK2 = TranSelf.FindChild("root/btnOK2").gameObject;
        btnNO2 = TranSelf.FindChild("root/btnNO2").gameObject;

        UIEventListener.Get(btnClose).onClick = close_click;
        UIEventListener.Get(btnOK).onClick = ok_click;
        UIEventListener.Get(btnOK2).onClick = ok_click;
        UIEventListener.Get(btnNO2).onClick = close_click;
    }

    void close_click(GameObject obj)
    {
        Oper(0);
    }

    void ok_click(GameObject obj)
    {
        Oper(1);
    }

    /// <summary>
    /// With a callback set the dialog stays open, so the callback must call Hide itself, as the
    /// shop's buy tip does.
    /// </summary>
    void Oper(int val)
    {
        if (CurrOperRet != null)
            CurrOperRet(val);
        else
            Hide();
    }

    /// <summary>
    /// Short form with no title, so the message goes to the centered label.
    /// </summary>
    public void Show(string msg, int type = 1, CommonEventsInt operRet = null)
    {
        Show(msg, string.Empty, type, operRet);
    }
    public void Show(string msg, string title, int type, CommonEventsInt operRet, string ok = "确定", string no = "取消")
    {
        UILabel lbInfo = lbInfoMid;
        base.Show();
        // An empty title hides the title label and uses the centered label; a non-empty title
        // switches the message to the left-aligned label.
        if (title.Equals(string.Empty))
        {
            lbTitle.gameObject.SetActive(false);
            lbInfoMid.gameObject.SetActive(true);
            lbInfoLeft.gameObject.SetActive(false);
            lbInfo = lbInfoMid;
        }
        else
        {
            lbTitle.gameObject.SetActive(true);
            lbInfoMid.gameObject.SetActive(false);
            lbInfoLeft.gameObject.SetActive(true);
            lbInfo = lbInfoLeft;
            lbTitle.text = title;
        }

        // The message is wrapped in an NGUI color tag to set its color.
        lbInfo.text = string.Format("[8b500dff]{0}[-]", msg);
        // Type 1 shows only the single OK button. Any other type shows close, OK2 and NO2, labeled
        // from ok and no.
        if (type == 1)
        {
            btnClose.SetActive(false);
            btnOK2.SetActive(false);
            btnNO2.SetActive(false);

            btnOK.SetActive(true);
            lbBtnOK.text = ok;
        }
        else
        {
            btnClose.SetActive(true);
            btnOK2.SetActive(true);
            btnNO2.SetActive(true);

            btnOK.SetActive(false);
            lbBtnOK2.text = ok;
            lbBtnNO2.text = no;
        }
        CurrOperRet = operRet;
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    #endregion
}
