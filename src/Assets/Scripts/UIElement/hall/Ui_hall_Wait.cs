/// <summary>
/// Modal waiting screen with a message label, created on first use; the shop shows it while a
/// record request is pending and hides it in the callback.
/// </summary>
public class Ui_hall_Wait : UIBase
{

    UILabel lbInfo;
    #region init and show hide

    /// <summary>
    /// Hides only an instance that already exists, so calling it never loads the form just to hide
    /// it.
    /// </summary>
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }

    static Ui_hall_Wait self = null;
    public static Ui_hall_Wait Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Wait();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        formName = "hall_Wait";
        base.LoadGame();

        lbInfo = TranSelf.FindChild("root/info").GetComponent<UILabel>();
    }
    public void Show(string msg)
    {
        // The text is set before showing so the new message appears at once.
        lbInfo.text = msg;
        base.Show();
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
