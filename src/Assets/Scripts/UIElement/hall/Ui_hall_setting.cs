/*
 * Settings panel used from the lobby or in game. Show(bool) copies the stored settingConfig into
 * the sliders and toggles and adjusts the layout, and slider moves then apply to SoundHelper at
 * once. Toggle handlers write their settingConfig field and save immediately, while sound and
 * music levels are saved only when the panel hides. The confirm button, shown only outside a game,
 * clears stored user info, flags an account change and closes the game socket.
 */
using UnityEngine;


public class Ui_hall_setting : UIBase
{
    #region 变量
    /// <summary>
    /// Set together with settingConfig.chupai by the card toggles; Show does not reset it.
    /// </summary>
    public int paiClick = 0; //0 点击  1滑动 


    private static Ui_hall_setting self = null;
    public static Ui_hall_setting Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_setting();
                self.LoadGame();
            }
            return self;
        }
    }
    #endregion

    #region 初始化
    protected override void LoadGame()
    {
        formName = "hall_setting";
        base.LoadGame();
        UIEventListener.Get(TranSelf.FindChild("root/btn_close").gameObject).onClick = delegate(GameObject go)
        {
            this.Hide();
        };
        sliderSound = TranSelf.FindChild("root/Sound/Progress Bar").GetComponent<UISlider>();
        sliderSound.onChange.Add(new EventDelegate(OnChang_sliderSound));
        sp_sound = TranSelf.FindChild("root/Sound/sp_sound").GetComponent<UISprite>();
        UIEventListener.Get(sp_sound.gameObject).onClick = OnClick_sp_sound;

        sliderMusic = TranSelf.FindChild("root/Music/Progress Bar").GetComponent<UISlider>();
        sliderMusic.onChange.Add(new EventDelegate(OnChang_sliderMusic));
        sp_music = TranSelf.FindChild("root/Music/sp_music").GetComponent<UISprite>();
        UIEventListener.Get(sp_music.gameObject).onClick = OnClick_sp_music;
        btn_ok = TranSelf.FindChild("root/btn_ok").gameObject;
        UIEventListener.Get(btn_ok).onClick = OnClick_btn_ok;

        //出牌方式
        tgChupai[0] = TranSelf.FindChild("root/Chupai/tab0").GetComponent<UIToggle>();
        tgChupai[1] = TranSelf.FindChild("root/Chupai/tab1").GetComponent<UIToggle>();
        tgChupai[0].onChange.Add(new EventDelegate(Tog0Changed));
        tgChupai[1].onChange.Add(new EventDelegate(Tog1Changed));

        tgSpeak[0] = TranSelf.FindChild("root/playOwn/tab0").GetComponent<UIToggle>();
        tgSpeak[1] = TranSelf.FindChild("root/playOwn/tab1").GetComponent<UIToggle>();
        tgSpeak[0].onChange.Add(new EventDelegate(SpeakTog0Changed));
        tgSpeak[1].onChange.Add(new EventDelegate(SpeakTog1Changed));

        // 背景
        bg = TranSelf.FindChild("root/bg/bg").GetComponent<UISprite>();
    }


    private void SpeakTog0Changed()
    {
        // Toggle on stores 0 and toggle off stores 1, so Show turns the toggle on for a stored 0.
        // The click sound plays and the config is saved on either change.
        if (tgSpeak[0].value)
        {
            GlobalData.Self.settingConfig.playOwnSpeak = 0;
        }
        else
        {
            GlobalData.Self.settingConfig.playOwnSpeak = 1;
        }
        SoundHelper.Self.PlaySound("btnClick", 3, 1f, 1.5f);
        StreamHelper.Self.SaveSettingConfig(GlobalData.Self.settingConfig);
    }


    private void SpeakTog1Changed()
    {
        // Same rule as SpeakTog0Changed, applied to playOtherSpeak.
        if (tgSpeak[1].value)
        {
            GlobalData.Self.settingConfig.playOtherSpeak = 0;
        }
        else
        {
            GlobalData.Self.settingConfig.playOtherSpeak = 1;
        }
        SoundHelper.Self.PlaySound("btnClick", 3, 1f, 1.5f);
        StreamHelper.Self.SaveSettingConfig(GlobalData.Self.settingConfig);
    }

    private void Tog0Changed()
    {
        // Only the toggle turning on writes chupai; the handler of the toggle turning off does
        // nothing, so a tab switch saves once.
        if (tgChupai[0].value)
        {
            SoundHelper.Self.PlaySound("btnClick", 3, 1f, 1.5f);
            GlobalData.Self.settingConfig.chupai = 0;
            paiClick = 0;
            StreamHelper.Self.SaveSettingConfig(GlobalData.Self.settingConfig);
        }
    }
    private void Tog1Changed()
    {
        if (tgChupai[1].value)
        {
            SoundHelper.Self.PlaySound("btnClick", 3, 1f, 1.5f);
            GlobalData.Self.settingConfig.chupai = 1;
            paiClick = 1;
            StreamHelper.Self.SaveSettingConfig(GlobalData.Self.settingConfig);
        }
    }

    void OnChang_sliderSound()
    {
        //设置音量
        SoundHelper.Self.SoundValOther = sliderSound.value;
        SoundHelper.Self.SoundValPlayer = sliderSound.value;
        // Levels under 0.02 count as muted: the icon switches to ico_laba0 and both effect
        // channels are disabled, though the level itself is still applied.
        if (sliderSound.value < 0.02f)
        {
            sp_sound.spriteName = "ico_laba0";
            SoundHelper.Self.OtherSoundEnable = false;
            SoundHelper.Self.PlayerSoundEnable = false;
        }
        else
        {
            sp_sound.spriteName = "ico_laba1";
            SoundHelper.Self.OtherSoundEnable = true;
            SoundHelper.Self.PlayerSoundEnable = true;
        }
    }

    void OnChang_sliderMusic()
    {
        SoundHelper.Self.SoundValBack = sliderMusic.value;
        // Same 0.02 mute threshold as the sound slider, applied only to the background channel.
        if (sliderMusic.value < 0.02f)
        {
            sp_music.spriteName = "ico_laba0";
            SoundHelper.Self.BackSoundEnable = false;
        }
        else
        {
            sp_music.spriteName = "ico_laba1";
            SoundHelper.Self.BackSoundEnable = true;
        }
    }

    void OnClick_sp_sound(GameObject go)
    {
        // Clicking the icon toggles mute: a muted slider jumps to 0.5, and any other value drops
        // to 0.
        if (sliderSound.value < 0.02f)
        {
            sliderSound.value = 0.5f;
        }
        else
        {
            sliderSound.value = 0;
        }
    }

    void OnClick_sp_music(GameObject go)
    {
        if (sliderMusic.value < 0.02f)
        {
            // Music comes back at 0.2, not the 0.5 used for sound.
            sliderMusic.value = 0.2f;
        }
        else
        {
            sliderMusic.value = 0;
        }
    }

    void saveSoundConfig(float sound, float music)
    {
        // Stored as whole percent by truncation; for example, 0.557 becomes 55, and Show divides
        // by 100 to get 0.55 back.
        GlobalData.Self.settingConfig.soundval = (int)(sound * 100);
        GlobalData.Self.settingConfig.musicval = (int)(music * 100);
        StreamHelper.Self.SaveSettingConfig(GlobalData.Self.settingConfig);
    }

    void OnClick_btn_ok(GameObject go)
    {
        // Clears the stored login, marks the account change and closes the game socket before
        // hiding the panel.
        StreamHelper.Self.ClearUserInfo();
        GlobalData.Self.IsChangeAccount = true;
        MessageManage.Socket_Game.Close();
        this.Hide();
    }


    UISlider sliderSound;
    UISprite sp_sound;
    UISlider sliderMusic;
    UISprite sp_music;
    #endregion

    #region 事件、回调
    public void Show(bool isInGame)
    {
        // In game, the confirm button is hidden and a shorter background is used: height 326,
        // against 433 in the lobby.
        if (isInGame)
        {
            btn_ok.SetActive(false);
            bg.spriteName = "91";
            bg.height = 326;
        }
        else
        {
            btn_ok.SetActive(true);
            bg.spriteName = "4";
            bg.height = 433;
        }
        sliderSound.value = GlobalData.Self.settingConfig.soundval / 100f;
        sliderMusic.value = GlobalData.Self.settingConfig.musicval / 100f;


        tgChupai[0].value = (GlobalData.Self.settingConfig.chupai == 0);
        // Exactly one card toggle is set, depending on whether chupai is 0.
        tgChupai[1].value = !(GlobalData.Self.settingConfig.chupai == 0);

        tgSpeak[0].value = (GlobalData.Self.settingConfig.playOwnSpeak == 0);
        // Each speak toggle is on when its stored value is 0.
        tgSpeak[1].value = (GlobalData.Self.settingConfig.playOtherSpeak == 0);
        base.Show();
    }

    public override void Hide()
    {
        // Sound levels are saved on every hide, including through the close button.
        this.saveSoundConfig(sliderSound.value, sliderMusic.value);
        base.Hide();
    }

    #endregion

    #region 对象 
    GameObject btn_ok;
    UISprite bg;
    private UIToggle[] tgChupai = new UIToggle[2];
    private UIToggle[] tgSpeak = new UIToggle[2];

    #endregion
}
