/*
 * Lazily created share panel. Clicking the backdrop bg0 closes it, and its two icon buttons call
 * ShareManage.OnClickShare with first argument 0 or 1 and second argument 0. The lobby's room rows
 * call the same method with 2 and a room id. Show and Hide only forward to UIBase.
 */
using UnityEngine;

public class Ui_hall_share : UIBase
{
    #region 变量
    private static Ui_hall_share self = null;

    public static Ui_hall_share Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_share();
                self.LoadGame();
            }
            return self;
        }
    }
    #endregion

    #region 初始化
    protected override void LoadGame()
    {
        formName = "hall_share";
        base.LoadGame();

        UIEventListener.Get(TranSelf.FindChild("root/bg1/bg0").gameObject).onClick = delegate(GameObject go)
        {
            this.Hide();
        };
        btn_wexin = TranSelf.FindChild("root/iconWeChat").gameObject;
        UIEventListener.Get(btn_wexin).onClick = OnClick_weixin;

        btn_pengyouquan = TranSelf.FindChild("root/iconCircles").gameObject;
        UIEventListener.Get(btn_pengyouquan).onClick = OnClick_pengyq;
    }

    private void OnClick_weixin(GameObject go)
    {
       ShareManage.OnClickShare(0,0);
    }

    private void OnClick_pengyq(GameObject go)
    {
        ShareManage.OnClickShare(1, 0);
    }

    #endregion

    #region 事件、回调

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    #endregion

    #region 对象
    GameObject btn_wexin;
    GameObject btn_pengyouquan;
    #endregion
}
