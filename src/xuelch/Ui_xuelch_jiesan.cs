/*
 * Panel for a vote on dissolving the room, built lazily as a singleton and wired to the global
 * tick, the accept and refuse buttons and four player rows. Show takes a Msg_3_40, starts a
 * countdown from data.time and calls Set. Set names the requester, decides from the local seat
 * whether the local player still has to vote, shows each seat's state and reacts to data.opt. Each
 * button sends send_3_40 with 1 or 2 and the local seat. When opt is 2, a coroutine waits three
 * seconds and, unless a later Set with opt 0 cleared the flag, hides the panel and reports which
 * player refused.
 */
using UnityEngine;

namespace xuelch
{
    public class Ui_xuelch_jiesan : UIBase
    {

        #region 自定义类型
        class Ui_jiesanPlayerItem
        {
            GameObject objSelf;

            UITexture texture_Head;

            UILabel lb_name;

            GameObject obj_ok;
            GameObject obj_no;
            GameObject obj_wait;

            public Ui_jiesanPlayerItem(Transform trs)
            {
                this.objSelf = trs.gameObject;
                texture_Head = trs.FindChild("sp_head").GetComponent<UITexture>();
                lb_name = trs.FindChild("lb_name").GetComponent<UILabel>();

                obj_ok = trs.FindChild("lb_ok").gameObject;
                obj_no = trs.FindChild("lb_no").gameObject;
                obj_wait = trs.FindChild("lb_wait").gameObject;
            }
            /// <summary>
            /// All three markers are cleared first; type 0 then shows waiting, 1 agreed, 2 refused,
            /// and any other value shows none.
            /// </summary>
            public void Set(GameUserInfo tmpUinfo, sbyte type)
            {
                StreamHelper.Self.SetHeadImg(texture_Head,tmpUinfo);
                lb_name.text = tmpUinfo.nick;
                obj_ok.SetActive(false);
                obj_no.SetActive(false);
                obj_wait.SetActive(false);
                switch (type)
                {
                    case 0:
                        obj_wait.SetActive(true); break;
                    case 1:
                        obj_ok.SetActive(true); break;
                    case 2:
                        obj_no.SetActive(true); break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region UI组件对象
        UILabel lb_details;
        GameObject btn_ok;
        GameObject btn_no;
        GameObject lb_wait;
        UILabel lb_time;

        #endregion

        #region 变量

        /// <summary>
        /// Seconds remaining, set from data.time in Show.
        /// </summary>
        int leftTime;

        /// <summary>
        /// Ticks count down only while true; Hide clears it, so a hidden panel stops counting.
        /// </summary>
        bool isDaojishi = false;

        /// <summary>
        /// Read by WaitHide after its delay; a later Set with opt 0 sets it false and so cancels
        /// the pending hide.
        /// </summary>
        bool flg_needHide = false;

        #endregion

        Ui_jiesanPlayerItem[] ui_jiesanPlayerItemArr = new Ui_jiesanPlayerItem[4];

        #region 子类逻辑
        private static Ui_xuelch_jiesan self = null;
        public static void StaticHide()
        {
            if (self != null)
                self.Hide();
        }
        public static Ui_xuelch_jiesan Self
        {
            get
            {
                if (self == null)
                {
                    self = new Ui_xuelch_jiesan();
                    self.LoadGame();
                }
                return self;
            }
        }
        #endregion


        protected override void LoadGame()
        {
            this.formName = "xuelch_jiesan";
            base.LoadGame();
            VelnetraSDK.Self.OnTimeTickCount += Self_OnTimeTickCount;
            lb_details = TranSelf.FindChild("root/lb_details").GetComponent<UILabel>();
            btn_ok = TranSelf.FindChild("root/btn_ok").gameObject;
            UIEventListener.Get(btn_ok).onClick = OnClick_btn_ok;
            btn_no = TranSelf.FindChild("root/btn_no").gameObject;
            UIEventListener.Get(btn_no).onClick = OnClick_btn_no;
            lb_wait = TranSelf.FindChild("root/lb_wait").gameObject;
            lb_time = TranSelf.FindChild("root/lb_time").GetComponent<UILabel>();
            for (int i = 0; i < 4; i++)
            {
                ui_jiesanPlayerItemArr[i] = new Ui_jiesanPlayerItem(TranSelf.FindChild("root/player/playe" + i));
            }
        }
        private void Self_OnTimeTickCount()
        {
            if (isDaojishi)
            {
                // Decrements before checking: starting at 3, the label shows 2s and then 1s, and
                // at 0 the panel hides and still writes "0s".
                leftTime--;
                if (leftTime == 0)
                {
                    this.Hide();
                }
                this.lb_time.text = leftTime + "s";
            }
        }
        void OnClick_btn_ok(GameObject go)
        {
            // Accept sends code 1 and the refuse handler below sends 2, each with the current room
            // id, room index and local seat.
            HallMsg.Self.send_3_40(1, GlobalData.Self.currBF_id, GlobalData.Self.CurrBf_Room.bfidx, DeskHelper.Self.MySite);
        }
        void OnClick_btn_no(GameObject go)
        {
            HallMsg.Self.send_3_40(2, GlobalData.Self.currBF_id, GlobalData.Self.CurrBf_Room.bfidx, DeskHelper.Self.MySite);
        }
        public void Set(Msg_3_40 data)
        {
            // The requester's nick is read from PlayerArr at resite.
            lb_details.text = string.Format("[884423]玩家[-][4D6EB4]{0}[-][884423]申请解散房间，请等待其他玩家选择。[-]", DeskHelper.Self.PlayerArr[data.resite].nick);
            // The requester, and any seat whose stateArr entry is already nonzero, only wait; a
            // MySite of -1 leaves the buttons as they were.
            if (data.resite == DeskHelper.Self.MySite)
            {
                btn_ok.SetActive(false);
                btn_no.SetActive(false);
                lb_wait.SetActive(true);
            }
            else if(DeskHelper.Self.MySite > -1)
            {
                // 0 means no vote yet, the same value that shows the waiting marker in the rows.
                if (data.stateArr[DeskHelper.Self.MySite] == 0)
                {
                    btn_ok.SetActive(true);
                    btn_no.SetActive(true);
                    lb_wait.SetActive(false);
                }
                else
                {
                    btn_ok.SetActive(false);
                    btn_no.SetActive(false);
                    lb_wait.SetActive(true);
                }
            }
            // Expects PlayerArr and stateArr to hold at least four entries.
            for (int i = 0; i < 4; i++)
            {
                ui_jiesanPlayerItemArr[i].Set(DeskHelper.Self.PlayerArr[i], data.stateArr[i]);
            }
            if (data.opt == 2)
            {
                flg_needHide = true;
                // Each opt 2 message starts another coroutine, and all of them read the same flag.
                VelnetraSDK.Self.StartCoroutine(WaitHide(data.optSite));
            }
            else if (data.opt == 0)
            {
                flg_needHide = false;
            }
        }
        System.Collections.IEnumerator WaitHide(sbyte optSite)
        {
            yield return new UnityEngine.WaitForSeconds(3);
            if (flg_needHide)
            {
                Hide();
                Ui_hall_Tip.Self.Show(string.Format("由于玩家[4D6EB4]{0}[-]拒绝，房间解散失败，游戏继续。", DeskHelper.Self.PlayerArr[optSite].nick), 1, null);
            }
        }

        public void Show(Msg_3_40 data)
        {
            base.Show();
            // The countdown is set before Set runs, so the label matches data.time even when Set
            // then schedules a hide.
            leftTime = data.time;
            this.lb_time.text = leftTime + "s";
            isDaojishi = true;
            Set(data);
        }
        public override void Hide()
        {
            // Cleared before hiding so no further tick decrements the count.
            isDaojishi = false;
            base.Hide();
        }
    }
}
