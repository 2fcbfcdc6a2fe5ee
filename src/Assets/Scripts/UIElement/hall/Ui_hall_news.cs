/*
 * Lazily created news panel. SetNews only writes text into the scrolling label, so callers such as
 * the lobby's news button set the text and then call Show. The close button hides the panel.
 */
using UnityEngine;

public class Ui_hall_news : UIBase
{
    #region 变量
    private static Ui_hall_news self = null;

    public static Ui_hall_news Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_news();
                self.LoadGame();
            }
            return self;
        }
    }
    #endregion

    #region 初始化
    protected override void LoadGame()
    {
        formName = "hall_news";
        base.LoadGame();

        lb_news = TranSelf.FindChild("root/ScrollView/lb_news").GetComponent<UILabel>();

        // 关闭
        UIEventListener.Get(TranSelf.FindChild("root/btn_close").gameObject).onClick = delegate(GameObject go)
        {
            this.Hide();
        };
    }

    #endregion

    #region 事件、回调

    public void SetNews(string txt)
    {
        // The text stays until the next SetNews call, because neither Show nor Hide clears it.
        lb_news.text = txt;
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

    #region 对象
    UILabel lb_news;
    #endregion
}
