/*
 * Shows a finished room's record. LoadGame finds the info labels, four player rows, sixteen meld
 * tile sprites and fourteen hand tile sprites. Set looks up bfId in GlobalData's record table,
 * fills the room labels, ranks players by score to mark a top winner and last loser, and
 * optionally reorders them by display position. It then fills the rows and lays out the local
 * user's tiles, and it shows the form even when the id is not found. Show dims the backing sprite
 * first, and ShowShare and HideShare switch that backing between full and half alpha around
 * sharing. The nested row type turns one player record into a seat wind, head image, nick, id,
 * colored score and a background and flag state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace xuelch
{
    public class Ui_xuelch_Zhanji : UIBase, IGameShare
    {
        #region UI组件对象
        GameObject btnReturn;
        GameObject btnShare;
        UILabel lb_roomNumber;
        UILabel lb_gameName;
        UILabel lb_difnen;
        UILabel lb_ju;
        UILabel lb_wanfa;

        /// <summary>
        /// Four rows, filled in list order by Set.
        /// </summary>
        Ui_zhanjiUserInfo[] ui_zhanjiUserInfo;

        /// <summary>
        /// 16 meld slots and 14 hand slots; Set reads tcp_cpgPai and tcp_handsPai up to these
        /// lengths.
        /// </summary>
        UISprite[] sp_cpgPaiArr;
        UISprite[] sp_handsPaiArr;

        /// <summary>
        /// Its alpha is 0.5 for normal display and 1 while sharing.
        /// </summary>
        UISprite backTexture;
        #endregion

        #region 子类逻辑
        private static Ui_xuelch_Zhanji self = null;
        public static void StaticHide()
        {
            if (self != null)
                self.Hide();
        }
        public static Ui_xuelch_Zhanji Self
        {
            get
            {
                if (self == null)
                {
                    self = new Ui_xuelch_Zhanji();
                    self.LoadGame();
                }
                return self;
            }
        }
        #endregion
        protected override void LoadGame()
        {
            this.formName = "xuelch_zhanji";
            base.LoadGame();

            this.backTexture = TranSelf.FindChild("backTexture").GetComponent<UISprite>();

            btnReturn = TranSelf.FindChild("root/btn_back").gameObject;
            UIEventListener.Get(btnReturn).onClick = OnClick_btnReturn;
            btnShare = TranSelf.FindChild("root/btn_share").gameObject;
            UIEventListener.Get(btnShare).onClick = OnClick_btnShare;
            lb_roomNumber = TranSelf.FindChild("root/info/lbid").GetComponent<UILabel>();
            lb_gameName = TranSelf.FindChild("root/info/lbname").GetComponent<UILabel>();
            lb_difnen = TranSelf.FindChild("root/info/lbdifen").GetComponent<UILabel>();
            lb_ju = TranSelf.FindChild("root/info/lbju").GetComponent<UILabel>();
            lb_wanfa = TranSelf.FindChild("root/info/lbwanfa").GetComponent<UILabel>();

            ui_zhanjiUserInfo = new Ui_zhanjiUserInfo[4];
            for (int i = 0; i < 4; i++)
            {
                ui_zhanjiUserInfo[i] = new Ui_zhanjiUserInfo(TranSelf.FindChild("root/info/uarr/user" + i));
            }

            sp_cpgPaiArr = new UISprite[16];
            for (int i = 0; i < 16; i++)
            {
                sp_cpgPaiArr[i] = TranSelf.FindChild("root/max/cpg/" + i).GetComponent<UISprite>();
            }
            sp_handsPaiArr = new UISprite[14];
            for (int i = 0; i < 14; i++)
            {
                sp_handsPaiArr[i] = TranSelf.FindChild("root/max/hands/" + i).GetComponent<UISprite>();
            }
        }
        void OnClick_btnShare(GameObject go)
        {
            ShareManage.OnClickShare(3, 0);

        }
        void OnClick_btnReturn(GameObject go)
        {
            HallMsg.Self.send_3_33(GlobalData.Self.currBF_id, 1);//返回回家
        }
        public void Set(string bfId, bool IsSort)
        {
            // If bfId is not in the record table, nothing is updated and the form shows its
            // previous content.
            if (GlobalData.Self.CurrRecordArr.arr.ContainsKey(bfId))
            {
                BF_Record tmpBfRecord = GlobalData.Self.CurrRecordArr.arr[bfId];
                lb_roomNumber.text = tmpBfRecord.bfpwd.ToString();
                lb_gameName.text = "约战血流成河";
                lb_difnen.text = tmpBfRecord.dijin.ToString();
                lb_ju.text = tmpBfRecord.currju.ToString();
                string[] wanfaArr = new string[]{ "不漂", "漂1", "漂2", "漂3", "漂4", "漂5" };
                // rule2 indexes this six-entry table, so it must be 0 to 5.
                lb_wanfa.text = wanfaArr[tmpBfRecord.rule2];
                //用于排序
                List<user_Record> list = new List<user_Record>();
                list.AddRange(tmpBfRecord.uarr.Values);
                // b minus a sorts by jifen descending; for example, scores 5, -2, 8, -11 become 8,
                // 5, -2, -11.
                list.Sort((a, b) =>
                {
                    return b.jifen - a.jifen;
                });
                // Reading list[3] assumes at least four records. The first entry is marked winner
                // only with a positive score and the last marked loser only with a negative one;
                // in the example, 8 gets uiflg 2 and -11 gets uiflg 3.
                if(list[0].jifen > 0)
                {
                    list[0].uiflg = 2;
                }
                if(list[3].jifen < 0)
                {
                    list[3].uiflg = 3;
                }

                // With IsSort false the list is put back into display-position order and keeps the
                // flags set above; ShowShare passes true, so the shared view stays in rank order.
                if (!IsSort)
                {
                    list.Sort((a, b) =>
                    {
                        return GameSDK.Self.GetIndexBySite(a.site) - GameSDK.Self.GetIndexBySite(b.site);
                    });
                }

                //endof用于排序

                for (sbyte i = 0; i < 4; i++)
                {
                    ui_zhanjiUserInfo[i].Set(list[i]);
                    // Order matters: the own-row or plain background is set first and then
                    // overridden by the winner or loser state, so a local player who won shows the
                    // winner background.
                    if (list[i].uid == GlobalData.Self.LoginUserInfo.uid)
                    {
                        ui_zhanjiUserInfo[i].SetFlag(1);
                    }
                    else
                    {
                        ui_zhanjiUserInfo[i].SetFlag(0);
                    }
                    if (list[i].uiflg == 2)//赢家
                    {
                        ui_zhanjiUserInfo[i].SetFlag(2);
                    }
                    if (list[i].uiflg == 3)//输家
                    {
                        ui_zhanjiUserInfo[i].SetFlag(3);
                    }
                }
                // Tiles come only from the local user's record, keyed by the uid as a string; if
                // it is absent, the tile sprites keep their earlier state.
                string userIdStr = GlobalData.Self.LoginUserInfo.uid.ToString();
                if (tmpBfRecord.uarr.ContainsKey(userIdStr))
                {
                    user_Record myRecord = tmpBfRecord.uarr[userIdStr];
                    // Called before tcp_handsPai and tcp_cpgPai are read.
                    myRecord.GetTcpPaiArr();
                    for (int i = 0; i < this.sp_handsPaiArr.Length; i++)
                    {
                        // All hand slots are hidden first so tiles from a previously shown record
                        // don't linger.
                        sp_handsPaiArr[i].gameObject.SetActive(false);
                    }
                    if (myRecord.tcp_handsPai != null)
                    {
                        for (int i = 0; i < this.sp_handsPaiArr.Length; i++)
                        {
                            // A value of 0 is an empty slot and stays hidden; any other value, as
                            // text, is the sprite name.
                            if (myRecord.tcp_handsPai[i] != 0)
                            {
                                sp_handsPaiArr[i].gameObject.SetActive(true);
                                sp_handsPaiArr[i].spriteName = myRecord.tcp_handsPai[i].ToString();
                            }
                        }
                    }

                    for (int i = 0; i < this.sp_cpgPaiArr.Length; i++)
                    {
                        // Same clear-then-fill pass for the meld slots.
                        sp_cpgPaiArr[i].gameObject.SetActive(false);
                    }
                    if (myRecord.tcp_cpgPai != null)
                    {
                        for (int i = 0; i < this.sp_cpgPaiArr.Length; i++)
                        {
                            if (myRecord.tcp_cpgPai[i] != 0)
                            {
                                sp_cpgPaiArr[i].gameObject.SetActive(true);
                                sp_cpgPaiArr[i].spriteName = myRecord.tcp_cpgPai[i].ToString();
                            }
                        }
                    }
                }
            }
            // Runs whether or not the record was found.
            base.Show();
        }
        public void Show(string bfId, bool IsSort)
        {
            // Half alpha is set before Set, which also shows the form.
            this.backTexture.alpha = 0.5f;
            this.Set(bfId, IsSort);
        }

        public override void Hide()
        {
            base.Hide();
        }

        class Ui_zhanjiUserInfo
        {
            GameObject objSelf;
            public UISprite bg;
            UILabel lb_fengWei;
            UITexture texture_head;
            UILabel lb_nick;
            UILabel lb_uid;
            UISprite sp_flg;
            UILabel lb_defen;
            int defen;

            /// <summary>
            /// bgStr entries 0, 1 and 2 serve the plain row, the local player's row and a winner or
            /// loser row; sp_flgStr entry 0 marks the winner and 1 the loser, as SetFlag uses them.
            /// </summary>
            public string[] bgStr = new string[] { "105", "106", "107"};
            public string[] sp_flgStr = new string[] { "dyj", "18" };
            public Ui_zhanjiUserInfo(Transform trs)
            {
                this.objSelf = trs.gameObject;
                this.bg = objSelf.GetComponent<UISprite>();
                lb_fengWei = trs.FindChild("site").GetComponent<UILabel>();
                texture_head = trs.FindChild("head").GetComponent<UITexture>();
                lb_nick = trs.FindChild("nick").GetComponent<UILabel>();
                lb_uid = trs.FindChild("id").GetComponent<UILabel>();
                sp_flg = trs.FindChild("flg").GetComponent<UISprite>();
                lb_defen = trs.FindChild("lbdefen").GetComponent<UILabel>();
            }
            public void Set(user_Record userRecord)
            {
                // Seats 0 to 3 map to east, south, west and north; any other value keeps the
                // previous label text.
                switch (userRecord.site)
                {
                    case 0:
                        lb_fengWei.text = "东";
                        break;
                    case 1:
                        lb_fengWei.text = "南";
                        break;
                    case 2:
                        lb_fengWei.text = "西";
                        break;
                    case 3:
                        lb_fengWei.text = "北";
                        break;
                    default:
                        break;
                }
                StreamHelper.Self.SetHeadImg(this.texture_head, userRecord);
                lb_nick.text = userRecord.nick;
                lb_uid.text = userRecord.uid.ToString();
                this.defen = userRecord.jifen;
                UnityEngine.Color top, bottom, shadow;
                // Negative scores get a black gradient, zero and positive a red one, with a black
                // shadow either way.
                if (userRecord.jifen < 0)
                {
                    top = new UnityEngine.Color32(0, 0, 0, 255);
                    bottom = new UnityEngine.Color32(0, 0, 0, 255);
                    shadow = new UnityEngine.Color32(0, 0, 0, 255);
                }
                else
                {
                    top = new UnityEngine.Color32(255, 0, 0, 255);
                    bottom = new UnityEngine.Color32(255, 0, 0, 255);
                    shadow = new UnityEngine.Color32(0, 0, 0, 255);
                }
                lb_defen.applyGradient = true;
                lb_defen.gradientTop = top;
                lb_defen.gradientBottom = bottom;
                lb_defen.effectStyle = UILabel.Effect.Shadow;
                lb_defen.effectColor = shadow;
                lb_defen.text = string.Format("{0}", userRecord.jifen);
            }
            public void SetFlag(int flag)
            {
                // 1 is the local player's row without a marker, 2 the winner, 3 the loser; any
                // other value gives the plain row.
                switch (flag)
                {
                    case 1:
                        bg.spriteName = bgStr[1];
                        sp_flg.enabled = false;
                        break;
                    case 2:
                        bg.spriteName = bgStr[2];
                        sp_flg.enabled = true;
                        sp_flg.spriteName = sp_flgStr[0];
                        break;
                    case 3:
                        bg.spriteName = bgStr[2];
                        sp_flg.enabled = true;
                        sp_flg.spriteName = sp_flgStr[1];
                        break;
                    default:
                        bg.spriteName = bgStr[0];
                        sp_flg.enabled = false;
                        break;
                }
            }
            public void Show()
            {
                objSelf.SetActive(true);
            }
            public void Hide()
            {
                objSelf.SetActive(false);
            }
        }

        /// <summary>
        /// A nonzero id shows that record in rank order; in every case the backing then becomes
        /// fully opaque, overriding the 0.5 that Show set.
        /// </summary>
        public void ShowShare(int currBF_id)
        {
            if (currBF_id != 0)
            {
                Show(currBF_id.ToString(), true);
            }
            this.backTexture.alpha = 1;
        }

        public void HideShare(int currBF_id)
        {
            // A nonzero id hides the whole form; zero only restores half alpha.
            if (currBF_id != 0)
            {
                Hide();
            }
            else 
            {
                this.backTexture.alpha = 0.5f;
            }
        }
    }
}
