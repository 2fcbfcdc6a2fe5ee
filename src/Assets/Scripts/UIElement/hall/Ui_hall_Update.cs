/*
 * Shows download progress for a new game package, driven by progress messages that the SDK raises
 * through EventCallUnity3d. Each matching message is parsed and forwarded to Show, which sets the
 * bar and labels.
 */
using UnityEngine;
using LitJson;
public class Ui_hall_Update : UIBase
{

    UILabel lbInfo;
    UILabel lbDes;
    UIProgressBar prgsBar;
    float currProgress;
    #region init and show hide
    static Ui_hall_Update self = null;
    public static Ui_hall_Update Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Update();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        formName = "hall_Update";
        base.LoadGame();
        // Subscribed once, when the singleton is first created; from then on the window opens
        // itself on any progress message.
        VelnetraSDK.Self.EventCallUnity3d += Self_EventCallUnity3d;

        lbInfo = TranSelf.FindChild("root/btnOK/Label").GetComponent<UILabel>();
        lbDes = TranSelf.FindChild("root/lbdesMid").GetComponent<UILabel>();
        prgsBar = TranSelf.FindChild("root/Progress Bar").GetComponent<UIProgressBar>();
    }
    void Self_EventCallUnity3d(PlatRetData data)
    {
        // Only messages of this type carry progress. A malformed payload is logged and leaves the
        // window as it was.
        if (data.type.Equals("8881"))
        {
            try
            {
                DL_Progress dlProgress = JsonMapper.ToObject<DL_Progress>(data.jsonstr);
                Show(dlProgress.downporgress,dlProgress.size);
            }
            catch (System.Exception _ex)
            {
                Debug.LogError(_ex.Message);
            }
        }
    }
    public void Show(string pr,string size)
    {
        base.Show();
        // pr is a whole percentage: "45" gives 0.45 for the bar and, with the P0 format, 45% in
        // the label; a non-numeric value throws.
        int prInt = int.Parse(pr);
        float prF = prInt / 100f;
        string des = string.Format("正在下载最新的游戏包...", size);
        // The size line, in megabytes, is added only when size is non-empty.
        if(!size.Equals(string.Empty))
        {
            des = string.Format("正在下载最新的游戏包...\n(大小：{0}M)" , size);
        }
        prgsBar.value = prF;
        lbInfo.text = string.Format("已下载{0:P0}", prF); ;
        lbDes.text = des;

    }

    public override void Show()
    {
        Show("0", string.Empty);
    }

    public override void Hide()
    {
        base.Hide();
    }

    #endregion
}
