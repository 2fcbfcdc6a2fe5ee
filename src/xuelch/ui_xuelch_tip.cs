using System.Collections;
using UnityEngine;

namespace xuelch
{
    /// <summary>
    /// 牌桌上短暂显示的提示
    /// </summary>
    public class ui_xuelch_tip : UIBase
    {
        UILabel lb_tip;

        private static ui_xuelch_tip self = null;
        public static void StaticHide()
        {
            if (self != null)
                self.Hide();
        }
        public static ui_xuelch_tip Self
        {
            get
            {
                if (self == null)
                {
                    self = new ui_xuelch_tip();
                    self.LoadGame();
                }
                return self;
            }
        }

        protected override void LoadGame()
        {
            this.formName = "xuelch_tip";
            base.LoadGame();
            lb_tip = TranSelf.FindChild("root/lb_tip").GetComponent<UILabel>();
        }

        public IEnumerator showGpsTip(string str)
        {
            lb_tip.text = str;
            Show();
            yield return new WaitForSeconds(3f);
            Hide();
        }
    }
}
