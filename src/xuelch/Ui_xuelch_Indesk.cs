/*
 * Seat-picking panel for a four-seat table. The panel is a lazily built singleton: its LoadGame
 * hooks the desk's player-change event and wires a click handler to four seat objects found by
 * name. Show and every join or leave event call ShowSite, which hides the panel once the local
 * player holds a seat and otherwise shows only the empty seats. Clicking a seat starts GPS, hides
 * the panel and maps the clicked object's name to a seat index. It then sends a sit request,
 * unless the room flag asks for an ip check and a seated player shares the local user's ip.
 * Afterwards it sends send_3_43 and starts a GPS tip coroutine when GPS is off.
 */
using UnityEngine;

namespace xuelch
{
    public class Ui_xuelch_Indesk : UIBase
    {
        /// <summary>
        /// One object per seat index 0 to 3; the index matches the trailing digit of the "sp_site"
        /// object name, which the switch in OnClick_Site relies on.
        /// </summary>
        GameObject[] obj_site = new GameObject[4];

        #region 子类逻辑
        /// <summary>
        /// Set on first access to Self; until then StaticHide does nothing, so it never builds the
        /// panel.
        /// </summary>
        private static Ui_xuelch_Indesk self = null;
        public static void StaticHide()
        {
            if (self != null)
                self.Hide();
        }
        public static Ui_xuelch_Indesk Self
        {
            get
            {
                if (self == null)
                {
                    self = new Ui_xuelch_Indesk();
                    // LoadGame runs only here, once per instance, so the event subscription it
                    // makes is not repeated.
                    self.LoadGame();
                }
                return self;
            }
        }
        #endregion

        #region 事件
        void event_PlayerChanged(sbyte site, Desk_Event type)
        {
            // Join and leave both recompute the seat display the same way; other event types are
            // ignored.
            switch (type)
            {
                case Desk_Event.FillDesk://玩家加入牌桌
                    ShowSite();
                    break;
                case Desk_Event.OutDesk://玩家离开牌桌
                    ShowSite();
                    break;//玩家离桌的话刷新显示
                default:
                    break;
            }
        }
        #endregion
        protected override void LoadGame()
        {
            this.formName = "xuelch_Indesk";
            base.LoadGame();
            DeskHelper.Self.PlayerChanged += event_PlayerChanged;

            for (int i = 0; i < obj_site.Length; i++)
            {
                // Children must be named sp_site0 to sp_site3 for OnClick_Site's switch to match.
                obj_site[i] = TranSelf.FindChild("root/sp_site" + i).gameObject;
                // Assigned with = rather than +=, so it replaces any click handler already set on
                // that object.
                UIEventListener.Get(obj_site[i]).onClick = OnClick_Site;
            }
        }

        void OnClick_Site(GameObject go)
        {
            GpsManager.Self.GpsStart();
            // Hide runs before the seat request; if InSite rejects the seat because of a matching
            // ip it calls Show again. An unmatched name sends no sit request but still reaches
            // send_3_43 and the GPS check.
            Hide();
            switch (go.name)
            {
                case "sp_site0":
                    InSite(0);
                    break;
                case "sp_site1":
                    InSite(1);
                    break;
                case "sp_site2":
                    InSite(2);
                    break;
                case "sp_site3":
                    InSite(3);
                    break;
                default:
                    break;
            }
            HallMsg.Self.send_3_43();
            //进入gps检测流程
            if (!GpsManager.Self.GpsIsOpen())
            {
                VelnetraSDK.Self.StartCoroutine(ui_xuelch_tip.Self.showGpsTip("您暂未开GPS功能"));
            }
        }
        void InSite(int site)
        {
            bool isSameIp = false;
            // The ip check runs only when fangzb equals 1; otherwise isSameIp stays false and the
            // request always goes out. The loop skips empty seats and stops at the first player
            // whose ip equals the local user's.
            if (GlobalData.Self.CurrBf_Room.fangzb == 1)
            {
                int ip = GlobalData.Self.GetGameUser(GlobalData.Self.MyUID).ip;
                foreach (var item in DeskHelper.Self.PlayerArr)
                {
                    if (item != null && item.ip == ip)
                    {
                        isSameIp = true;
                        break;
                    }
                }
            }
            if (isSameIp)
            {
                Ui_hall_Tip.Self.Show("IP相似或地理位置太近的玩家无法进入同一个牌桌。", string.Empty, 1, null, "确定", "取消");
                // Showing again re-runs ShowSite, so the free seats reappear.
                this.Show();
            }
            else
            {
                HallMsg.Self.send_3_34(GlobalData.Self.CurrBf_Room.bfid, GlobalData.Self.CurrBf_Room.bfidx, site);
            }
        }
        void ShowSite()
        {
            // A MySite above -1 counts as a held seat, so the panel hides instead of listing
            // seats.
            if (DeskHelper.Self.MySite > -1)
            {
                Hide();
            }
            else
            {
                // Reads PlayerArr[0] to [3] directly, so it assumes at least four entries.
                for (int i = 0; i < 4; i++)
                {
                    if (DeskHelper.Self.PlayerArr[i] == null)
                    {
                        obj_site[i].SetActive(true);
                    }
                    else
                    {
                        obj_site[i].SetActive(false);
                    }
                }
            }
        }
        public override void Show()
        {
            base.Show();
            ShowSite();
        }
        public override void Hide()
        {
            base.Hide();
        }
    }
}
