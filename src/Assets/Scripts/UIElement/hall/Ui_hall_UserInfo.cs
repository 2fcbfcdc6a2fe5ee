/// <summary>
/// Shows the local player's profile card: head image, sex icon, nickname, id, IP, bound agent code
/// and a masked phone number. Every Show reloads the data through Set. Set reads the player's entry
/// in GlobalData.Self.GameUserInfoDic by MyUID, so the card reflects the current global data.
/// </summary>
public class Ui_hall_UserInfo : UIBase
{

    UITexture textureHead;
    UISprite sp_sex;
    UILabel lb_nick;
    UILabel lb_uid;
    UILabel lb_Ip;
    UILabel lb_agent;
    UILabel lb_phone;
    #region init and show hide

    static Ui_hall_UserInfo self = null;
    public static Ui_hall_UserInfo Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_UserInfo();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        formName = "hall_UserInfo";
        base.LoadGame();

        UIEventListener.Get(TranSelf.FindChild("root/bg1/bg0").gameObject).onClick =
            (_obj) =>
            {
                Hide();
            };
        textureHead = TranSelf.FindChild("root/sp_icon").GetComponent<UITexture>();
        sp_sex = TranSelf.FindChild("root/sp_sex").GetComponent<UISprite>();
        lb_nick = TranSelf.FindChild("root/lb_name").GetComponent<UILabel>();
        lb_uid = TranSelf.FindChild("root/lb_id").GetComponent<UILabel>();
        lb_Ip = TranSelf.FindChild("root/lb_ip").GetComponent<UILabel>();
        lb_agent = TranSelf.FindChild("root/lb_agent").GetComponent<UILabel>();
        lb_phone = TranSelf.FindChild("root/lb_phone").GetComponent<UILabel>();
    }
    public void Set()
    {
        // The dictionary indexer throws when MyUID has no entry, so player info must be loaded
        // before the card is shown.
        GameUserInfo gameUserInfo = GlobalData.Self.GameUserInfoDic[GlobalData.Self.MyUID];
        StreamHelper.Self.SetHeadImg(textureHead, gameUserInfo);

        // The sprite name is built from the sex value, e.g. tsex 1 gives "sex_1".
        sp_sex.spriteName = "sex_" + gameUserInfo.tsex;
        lb_nick.text = gameUserInfo.nick;
        lb_uid.text = string.Format("{0}", gameUserInfo.uid);
        lb_Ip.text = GlobalData.Self.IntToIp(gameUserInfo.ip);

        // An agent code of 0 means no agent is bound.
        if (GlobalData.Self.AgentCode == 0)
        {
            lb_agent.text = "未绑定代理";
        }
        else
        {
            lb_agent.text = GlobalData.Self.AgentCode.ToString();
        }

        if (GlobalData.Self.PhoneCode == string.Empty)
        {
            lb_phone.text = "未绑定手机";
        }
        else
        {
            string phone = GlobalData.Self.PhoneCode;
            // Keeps the first three characters and everything from index 8, so an 11-digit number
            // shows its first 3 and last 3 digits with five asterisks between them.
            lb_phone.text = phone.Substring(0, 3) + "*****" + phone.Substring(8);
        }
    }
    public override void Show()
    {
        base.Show();
        Set();
    }

    public override void Hide()
    {
        base.Hide();
    }

    #endregion
}
