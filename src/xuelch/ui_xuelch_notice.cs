namespace xuelch
{
    /// <summary>
    /// 牌桌上的通知,点击关闭
    /// </summary>
    public class ui_xuelch_notice : UIBase
    {
        UILabel lb_notice;

        private static ui_xuelch_notice self = null;
        public static void StaticHide()
        {
            if (self != null)
                self.Hide();
        }
        public static ui_xuelch_notice Self
        {
            get
            {
                if (self == null)
                {
                    self = new ui_xuelch_notice();
                    self.LoadGame();
                }
                return self;
            }
        }

        protected override void LoadGame()
        {
            this.formName = "xuelch_notice";
            base.LoadGame();
            lb_notice = TranSelf.FindChild("root/lb_notice").GetComponent<UILabel>();
            UIEventListener.Get(TranSelf.FindChild("root/bg").gameObject).onClick = go => { Hide(); };
        }

        public void ShowNotice(string str)
        {
            lb_notice.text = str;
            Show();
        }
    }
}
