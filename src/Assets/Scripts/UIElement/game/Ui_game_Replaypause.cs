using UnityEngine;

/// <summary>
/// 回放的暂停/继续
/// </summary>
public class Ui_game_Replaypause : UIBase
{
    public bool isPause = false;
    UISprite sp_pause;

    private static Ui_game_Replaypause self = null;

    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }

    public static Ui_game_Replaypause Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_game_Replaypause();
                self.LoadGame();
            }
            return self;
        }
    }

    protected override void LoadGame()
    {
        formName = "game_replaypause";
        base.LoadGame();

        GameObject btn_pause = TranSelf.FindChild("root/BottomAnchor/btn_pause").gameObject;
        sp_pause = btn_pause.GetComponent<UISprite>();
        UIEventListener.Get(btn_pause).onClick = go => { SetPause(!isPause); };
    }

    void SetPause(bool val)
    {
        isPause = val;
        sp_pause.spriteName = isPause ? "btn_play" : "btn_pause";
    }

    public override void Show()
    {
        base.Show();
        SetPause(false);
    }
}
