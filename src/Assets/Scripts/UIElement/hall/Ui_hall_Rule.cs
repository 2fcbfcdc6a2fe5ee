/*
 * Rules panel created lazily as a singleton; its first load finds the rule label and wires the
 * close button to Hide.
 */
using UnityEngine;

public class Ui_hall_Rule : UIBase
{
    UILabel lb_rule;
    #region 单例
    private static Ui_hall_Rule self = null;
    public static Ui_hall_Rule Self
    {
        get                    
        {
            if (self == null)
            {
                self = new Ui_hall_Rule();
                self.LoadGame();
            }
            return self;
        }
    }
    #endregion

    protected override void LoadGame()
    {
        formName = "hall_Rule";
        base.LoadGame();
        lb_rule = TranSelf.FindChild("root/ScrollView/lb_rule").GetComponent<UILabel>();
        UIEventListener.Get(TranSelf.FindChild("root/btn_close").gameObject).onClick = delegate(GameObject go){
            Hide();
        };
    }

    public void SetRule () {
        // Clears the rule text; no other content is set here.
        lb_rule.text = string.Empty;
    }

    public override void Show()
    {
        // Showing does not call SetRule, so the label keeps its last text.
        base.Show();
    }
    public override void Hide()
    {
        base.Hide();
    }
}
