/*
 * Drives the four player seats around a mahjong-style table: avatar, name, score, dealer and piao
 * markers, ready and dropped-connection icons, turn highlight, chat bubbles, faces, thrown
 * effects, GPS distance lines and a floating score popup. One lazily created instance subscribes
 * to desk events in LoadGame and redraws a seat whenever a player's state changes. Server seats
 * ("site") are turned into screen positions ("idx") through GameSDK.Self.GetIndexBySite, and every
 * per-seat array here is indexed by screen position. The nested Ui_userItem owns the widgets of
 * one seat, and its timed effects run as coroutines started on VelnetraSDK.Self.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace xuelch
{
    public class Ui_xuelch_user : UIBase
    {
        #region --------------------静态方法--------------------        
        /// <summary>
        /// The single shared instance. It stays null until Self is first read, and the nested
        /// Ui_userItem code reaches sibling seats through it.
        /// </summary>
        private static Ui_xuelch_user self = null;
        /// <summary>
        /// Does nothing if the view was never created, so calling it never triggers a load.
        /// </summary>
        public static void StaticHide()
        {
            if (self != null)
            {
                self.Hide();
            }
        }

        /// <summary>
        /// Lazily builds the view and runs LoadGame on first access, so the event subscriptions and
        /// child lookups happen only once.
        /// </summary>
        public static Ui_xuelch_user Self
        {
            get
            {
                if (self == null)
                {
                    self = new Ui_xuelch_user();
                    self.LoadGame();
                }
                return self;
            }
        }
        #endregion

        //-----------界面------
        Ui_userItem[] ui_userItemArr;
        GameObject[] obj_netStata;
        UISprite[] sp_userBegin;
        GameObject[] obj_speak;
        UISprite[] sp_icon;
        /// <summary>
        /// Screen position that currently has the turn highlight, or -1 when none does;
        /// ShowOperLight uses it to switch the light off on the previous seat.
        /// </summary>
        sbyte CurrOperIdx = -1;
        protected override void LoadGame()
        {
            // formName is assigned before base.LoadGame, so the base call already sees this value.
            formName = "xuelch_user";

            base.LoadGame();
 
            // The handlers stay subscribed for the life of the singleton; no code here
            // unsubscribes them.
            DeskHelper.Self.PlayerChanged += even_PlayerChanged;
            GlobalData.Self.GameMainBtnClick += Self_GameMainBtnClick;
            // Every per-seat array has exactly four slots, one for each screen position 0 to 3,
            // matching the child names "0".."3", "sp_begin0".."3" and "sp_state0".."3".
            ui_userItemArr = new Ui_userItem[4];
            sp_userBegin = new UISprite[4];
            obj_netStata = new GameObject[4];

            for (int i = 0; i < 4; i++)
            {
                ui_userItemArr[i] = new Ui_userItem(TranSelf.FindChild("root/userInfo/" + i));
                sp_userBegin[i] = TranSelf.FindChild("root/sp_Begin/sp_begin" + i).GetComponent<UISprite>();
                obj_netStata[i] = TranSelf.FindChild("root/sp_netstate/sp_state" + i).gameObject;
            }
        }

        /// <summary>
        /// Any main game button click clears the floating score popups on all seats.
        /// </summary>
        void Self_GameMainBtnClick(int val)
        {
            HidePiaofen();
        }

        /// <summary>
        /// 初始化显示
        /// </summary>
        public void Init()
        {
            // Clears the dealer, highlight, speaker and piao markers on all four positions, then
            // forgets the highlighted seat so that the next ShowOperLight always lights its
            // target.
            for (int i = 0; i < 4; i++)
            {
                ui_userItemArr[i].SetZhuang(false);
                ui_userItemArr[i].SetLight(false);
                ui_userItemArr[i].SetSpeak(false);
                ui_userItemArr[i].SetPiao(false);
            }
            CurrOperIdx = -1;
        }

        /// <summary>
        /// site is the server seat and selects the player from DeskHelper.Self.PlayerArr; idx is
        /// the matching screen position used for the widgets. info may be null, and the setters
        /// called below hide that seat in that case.
        /// </summary>
        void even_PlayerChanged(sbyte site, Desk_Event type)
        {
            GameUserInfo info = DeskHelper.Self.PlayerArr[site];
            sbyte idx = GameSDK.Self.GetIndexBySite(site);
            switch (type)
            {
                case Desk_Event.Indesk:
                    {
                        // When the local player sits down, all four seats are redrawn rather than
                        // just one, since the other players already at the table have not been
                        // drawn yet.
                        if (site == DeskHelper.Self.MySite)
                        {
                            SetAllUser();
                        }
                        else
                        {
                            SetOneUser(idx, info);
                        }
                        break;
                    }
                case Desk_Event.Thead:
                    {
                        SetOneUser(idx, info);
                        break;
                    }
                // Leaving uses the same redraw as a join; the empty seat's null info hides the
                // seat's widgets.
                case Desk_Event.OutDesk:
                    {
                        SetOneUser(idx, info);
                        break;
                    }
                case Desk_Event.ReadyState:
                    {
                        SetUseReadyState(idx, info);
                        break;
                    }
                case Desk_Event.NetState:
                    {
                        SetUserNetState(idx, info);
                        break;
                    }
                case Desk_Event.Score:
                    {
                        SetUseScore(idx, info);
                        break;
                    }
                default: break;
            }
        }
        #region//找人
        /// <summary>
        /// GPS open state 0 shows the gray "no GPS" icon, and any other value shows the active GPS
        /// icon.
        /// </summary>
        public void showGpsPic(sbyte site)
        {
            sbyte idx = GameSDK.Self.GetIndexBySite(site);

            if (GpsManager.Self.PlayerGPS[site].openstate == 0)
            {
                ui_userItemArr[idx].Show_Gps(false);
            }
            else
            {
                ui_userItemArr[idx].Show_Gps(true);
            }
        }
        /// <summary>
        /// Takes a screen position, not a seat. The label stays hidden when the player at that
        /// position has GPS state 0.
        /// </summary>
        public void showGpsDis(string dis,sbyte idx, bool five)
        {

            sbyte site = GameSDK.Self.GetSiteByIndex(idx);
            if (GpsManager.Self.PlayerGPS[site].openstate == 0)
            {
                return;
            }
            ui_userItemArr[idx].Show_GpsDis(true, dis, five);
        }
        /// <summary>
        /// Turns on the GPS icon and starts the radar animation for the given seat.
        /// </summary>
        public void playAni(sbyte site)
        {
 
            sbyte idx = GameSDK.Self.GetIndexBySite(site);

            ui_userItemArr[idx].Show_Gps(true);
            ui_userItemArr[idx].play_radar();
        }
        /// <summary>
        /// Unlike its neighbours, this indexes the seat array directly with the argument and does
        /// no site conversion; showGpsOtherDis calls it with a screen position.
        /// </summary>
        public void playGuang(sbyte site)
        {
            ui_userItemArr[site].play_guang();
        }
        public void stopAni(sbyte site)
        {
            sbyte idx = GameSDK.Self.GetIndexBySite(site);
            ui_userItemArr[idx].stop_radar();
        }
        public void stopGuang(sbyte site)
        {
            sbyte idx = GameSDK.Self.GetIndexBySite(site);
            ui_userItemArr[idx].stop_guang();
        }
        /// <summary>
        /// Hides every GPS widget, then resets the lines of each position; clearLines(i) is called
        /// with the item's own index, so each item clears its own lines.
        /// </summary>
        public void stopAllGps()
        {
            for (sbyte i = 0; i < 4; i++)
            {
                ui_userItemArr[i].clearAll();
                ui_userItemArr[i].clearLines(i);
            }           
        }
        public void clearLines()
        {
            for (sbyte i = 0; i < 4; i++)
            {
                ui_userItemArr[i].clearLines(i);
            }
        }
        /// <summary>
        /// Points the gray line from the seat's GPS icon toward the other seat's icon; both seats
        /// are first converted to screen positions.
        /// </summary>
        public void lookPos(sbyte site, sbyte i)
        {
            sbyte idx = GameSDK.Self.GetIndexBySite(site);
            sbyte otheridx = GameSDK.Self.GetIndexBySite(i);
      
            ui_userItemArr[idx].rot(idx, otheridx);
        }
        /// <summary>
        /// Shows the rounded distance between two screen positions on the other player's GPS label
        /// and plays that player's glow. It skips the display when the other player's GPS state is
        /// 2, or when the stored distance is 0 and the first player's state is 2.
        /// </summary>
        void showGpsOtherDis(sbyte idx, sbyte otherIdx)
        {
            sbyte site = GameSDK.Self.GetSiteByIndex(idx);
            sbyte otherSite = GameSDK.Self.GetSiteByIndex(otherIdx);
            if ((GpsManager.Self.DisDate[site, otherSite] == 0 && GpsManager.Self.PlayerGPS[site].openstate == 2) || (GpsManager.Self.PlayerGPS[otherSite].openstate == 2))
            {
                return;
            }
            // Distances of 50 or more mark the label green, and shorter ones red. For example, 30
            // gives "30m" in red and 320 gives "320m" in green.
            float updis = Mathf.Round(GpsManager.Self.DisDate[site, otherSite]);
            bool fiveToShow;
            if (updis >= 50)
            {
                fiveToShow = true;
            }
            else
            {
                fiveToShow = false;
            }
            // From 1000 up the value is shown in whole kilometres: 2400 becomes 2.4, which the
            // "#0" format rounds to "2km".
            if (updis >= 1000)
            {
                string dis = (updis * 0.001).ToString("#0") + "km";
                Self.showGpsDis(dis, otherIdx, fiveToShow);
                Self.playGuang(otherIdx);
            }
            else
            {
                string dis = updis.ToString() + "m";
                Self.showGpsDis(dis, otherIdx, fiveToShow);
                Self.playGuang(otherIdx);
            }
        }

        /// <summary>
        /// Colours the moving white line by distance, with the same 50 threshold and colours as the
        /// label, and starts its travel animation. The gray line's width, which rot sets
        /// beforehand, is the length the white line may travel.
        /// </summary>
        public void shootLine(sbyte site, sbyte i, float disNum)
        {
            sbyte idx = GameSDK.Self.GetIndexBySite(site);
            sbyte otherIdx = GameSDK.Self.GetIndexBySite(i);
            Transform trans = self.ui_userItemArr[idx].gps_whiteLine[otherIdx].transform;
            float srcWidth = self.ui_userItemArr[idx].gps_grayLine[otherIdx].width;
            Debug.LogError( srcWidth);
            Color32 clGreen = new Color32(80,179,26,255);//"#50B31A"
            Color32 clRed = new Color32(255, 33, 33, 255);//"#FF2121"
  
            if (disNum >= 50)
            {
                self.ui_userItemArr[idx].gps_whiteLine[otherIdx].color = clGreen;
            }
            else
            {
                trans.GetComponent<UISprite>().color = clRed;
            }
            int lineWidth = (int)srcWidth ;
            trans.gameObject.SetActive(true);
            VelnetraSDK.Self.StartCoroutine(moveLines(lineWidth, trans, idx, otherIdx));
        }
        IEnumerator moveLines(int lineWidth, Transform trans, sbyte idx, sbyte otherIdx)
        {
            for (sbyte j = 0; j < lineWidth / 60; j++)
            {

                yield return new WaitForSeconds(0.05f);
                trans.localPosition = new Vector3(60 + trans.localPosition.x, 0f, 0f);
                if (trans.localPosition.x + 208 >= lineWidth)
                {
                    break;
                }
            }
            // When the travel ends the line is hidden and moved back to the origin, so the next
            // shot starts from the icon. Only then does the distance text appear.
            trans.gameObject.SetActive(false);
            trans.localPosition = new Vector3(0,0,0);
            showGpsOtherDis(idx, otherIdx);
           
            yield return null;
        }

        #endregion
        /// <summary>
        /// 播放聊天语音
        /// </summary>
        /// <param name="uid"></param>
        public void ShowSpeaker(int uid)
        {
            for (sbyte i = 0; i < 4; i++)
            {
                if (ui_userItemArr[i].uid == uid)
                {
                    ui_userItemArr[i].SetSpeak(true);
                }
            }
        }

        public void HideSpeaker()
        {
            for (sbyte i = 0; i < 4; i++)
            {
                ui_userItemArr[i].SetSpeak(false);
            }
        }

        /// <summary>
        /// The bubble is placed at the screen position, while the sound is played with the server
        /// seat.
        /// </summary>
        public void ShowVoice(sbyte effid, sbyte site, string text)
        {
            sbyte idx = 0;

            idx = GameSDK.Self.GetIndexBySite(site);

            ui_userItemArr[idx].SetVoice(text);

            _SoundHelper.Self.PlayVocie(site, effid);
        }

        /// <summary>
        /// 显示表情
        /// </summary>
        /// <param name="site"></param>
        /// <param name="effid"></param>
        public void ShowFace(sbyte site, sbyte effid)
        {
            sbyte idx = 0;

            idx = GameSDK.Self.GetIndexBySite(site);

            ui_userItemArr[idx].ShowFace(effid);
        }
        /// <summary>
        /// The effect is drawn on the target's seat; the sender's position is passed along only so
        /// the animation can start from the sender's avatar.
        /// </summary>
        public void ShowEff(sbyte formsite, sbyte tosite, sbyte effid)
        {
            sbyte formidx = 0;
            sbyte toidx = 0;

            formidx = GameSDK.Self.GetIndexBySite(formsite);
            toidx = GameSDK.Self.GetIndexBySite(tosite);

            ui_userItemArr[toidx].ShowEff(formidx, toidx, effid);
        }

        /// <summary>
        /// The dropped-connection icon appears only when netState is drop; a null player hides it.
        /// </summary>
        void SetUserNetState(sbyte idx, GameUserInfo gameUserInfo)
        {
            if (gameUserInfo == null)
            {
                obj_netStata[idx].gameObject.SetActive(false);
            }
            else
            {
                obj_netStata[idx].gameObject.SetActive(gameUserInfo.netState == PlayerNetState.drop);
            }
        }

        /// <summary>
        /// The ready badge appears only in the ready state; a null player hides it.
        /// </summary>
        void SetUseReadyState(sbyte idx, GameUserInfo gameUserInfo)
        {
            if (gameUserInfo == null)
            {
                sp_userBegin[idx].gameObject.SetActive(false);
            }
            else
            {
                sp_userBegin[idx].gameObject.SetActive(gameUserInfo.readyState == ReadyState.ready);
            }
        }

        /// <summary>
        /// Refreshes only the score label; the item ignores null info.
        /// </summary>
        void SetUseScore(sbyte idx, GameUserInfo gameUserInfo)
        {
            ui_userItemArr[idx].SetJifen(gameUserInfo);
        }

        void SetOneUser(sbyte idx, GameUserInfo gameUserInfo)
        {
            SetUseReadyState(idx, gameUserInfo);
            SetUserNetState(idx, gameUserInfo);
            ui_userItemArr[idx].SetInfo(gameUserInfo);
        }

        /// <summary>
        /// Iterates over server seats 0 to 3 and places each player at its screen position, so the
        /// seats are redrawn from DeskHelper's current data.
        /// </summary>
        void SetAllUser()
        {
            for (sbyte i = 0; i < 4; i++)
            {
                sbyte idx = GameSDK.Self.GetIndexBySite(i);
                SetUseReadyState(idx, DeskHelper.Self.PlayerArr[i]);
                SetUserNetState(idx, DeskHelper.Self.PlayerArr[i]);
                ui_userItemArr[idx].SetInfo(DeskHelper.Self.PlayerArr[i]);
            }
        }

        /// <summary>
        /// Clears every dealer marker first, so only one is ever shown. A negative ZhuangSite
        /// leaves all four cleared.
        /// </summary>
        public void SetZhuang()
        {
            for (int i = 0; i < 4; i++)
            {
                ui_userItemArr[i].SetZhuang(false);
            }
            if (DeskHelper.Self.ZhuangSite >= 0)
            {
                sbyte idx = GameSDK.Self.GetIndexBySite(DeskHelper.Self.ZhuangSite);
                ui_userItemArr[idx].SetZhuang(true);
            }
        }

        /// <summary>
        /// Clears all four piao markers, then sets each position from DeskData.Self.jiapiao at that
        /// same screen index.
        /// </summary>
        public void SetPlayersPiao()
        {
            for (sbyte i = 0; i < 4; i++)
            {
                ui_userItemArr[i].SetPiao(false);
            }
            for (sbyte i = 0; i < 4; i++)
            {
                sbyte idx = GameSDK.Self.GetIndexBySite(i);
                ui_userItemArr[idx].SetPiao(DeskData.Self.jiapiao[idx]);
            }
        }

        /// <summary>
        /// 显示当前操作玩家高亮
        /// </summary>
        public void ShowOperLight(sbyte operSite)
        {
            // Changes nothing when the same position already has the turn, so the PingPong tween
            // is not restarted on repeated calls.
            sbyte tmpIdx = GameSDK.Self.GetIndexBySite(operSite);
            if (CurrOperIdx != tmpIdx)
            {
                // -1 means no seat was lit, so there is nothing to switch off.
                if (CurrOperIdx > -1)
                    ui_userItemArr[CurrOperIdx].SetLight(false);
                ui_userItemArr[tmpIdx].SetLight(true);
                CurrOperIdx = tmpIdx;
            }
        }

        /// <summary>
        /// fen is the score change to animate, and huname is shown beside it; both go to the seat
        /// of operSite.
        /// </summary>
        public void ShowPiaofen(sbyte operSite,int fen,string huname)
        {
            sbyte tmpIdx = GameSDK.Self.GetIndexBySite(operSite);
            ui_userItemArr[tmpIdx].ShowPiaofen(fen,huname);
        }

        public void HidePiaofen()
        {
            foreach (Ui_userItem item in ui_userItemArr)
            {
                item.HidePiaofen();
            }
        }

        #region --------------------界面显示--------------------
        /// <summary>
        /// Every normal show redraws all seats from the live desk data.
        /// </summary>
        public override void Show()
        {
            base.Show();
            SetAllUser();
        }

        /// <summary>
        /// Calls base.Show directly, so the live-desk redraw in Show is skipped. The record and
        /// score arrays are indexed by server seat, and the ready and connection icons are hidden
        /// by passing null.
        /// </summary>
        public void ShowReplay(user_Record[] tmpUserArr,sbyte zhuangSite,int[] jifenArr)
        {
            base.Show();
            for (sbyte i = 0; i < 4; i++)
            {
                sbyte idx = GameSDK.Self.GetIndexBySite(i);
                SetUseReadyState(idx, null);
                SetUserNetState(idx, null);
                ui_userItemArr[idx].SetReplayInfo(tmpUserArr[i],jifenArr[i]);
                ui_userItemArr[i].SetZhuang(false);
                ui_userItemArr[i].SetLight(false);
                ui_userItemArr[i].SetSpeak(false);
            }
            // The replay's dealer seat is converted to a screen position; the other dealer markers
            // were already cleared in the loop.
            sbyte gameZhuang = GameSDK.Self.GetIndexBySite(zhuangSite);
            ui_userItemArr[gameZhuang].SetZhuang(true);
        }
        public override void Hide()
        {
            base.Hide();
        }
        #endregion

        #region //个人信息 单元
        /// <summary>
        /// Widgets and timed effects of one seat. Every child is found by a fixed path under the
        /// transform given to the constructor.
        /// </summary>
        private class Ui_userItem
        {
            /// <summary>
            /// Set from SetInfo or SetReplayInfo. It is used for ShowSpeaker matching and for
            /// opening the user info panel on click.
            /// </summary>
            public int uid;
            public GameObject objSelf;
            UITexture texture_head;
            UILabel lb_name;
            UILabel lb_fen;
            TweenAlpha twColor;
            GameObject sp_zhuang;
            GameObject sp_piao;
            //*************  
            GameObject obj_speak;
            GameObject obj_voice;
            UILabel lb_voice;
            public UISprite sp_face;
            //*************               
            GameObject objPiaofen;
            UILabel txtPiaofen;
            UILabel txthuname;
            //************              
            GameObject sp_gps_gray;
            GameObject sp_gps_show;
            UILabel gps_dis;
            public GameObject gps_word;
            UISprite gps_radar;
            UISpriteAnimation ani_radar;
            UISprite gps_ani_round;
            UISpriteAnimation ani_round;
            /// <summary>
            /// Line sprites toward each of the four screen positions, indexed by target position;
            /// rot and shootLine reach them through the singleton.
            /// </summary>
            public UISprite[] gps_grayLine = new UISprite[4];
            public UISprite[] gps_whiteLine = new UISprite[4];

            /// <summary>
            /// Time the voice bubble was last refreshed; HideVoice measures its 2-second lifetime
            /// from here, so SetVoice can extend it.
            /// </summary>
            float speakbeginTime;
            float facebeginTime;
            public Ui_userItem(Transform trs)
            {
                objSelf = trs.gameObject;
                UIEventListener.Get(trs.FindChild("user/sp_bg").gameObject).onClick = OnClick_User;
                texture_head = trs.FindChild("user/texture_head").GetComponent<UITexture>();
                lb_name = trs.FindChild("user/lb_name").GetComponent<UILabel>();
                lb_fen = trs.FindChild("user/lb_fen").GetComponent<UILabel>();
                sp_zhuang = trs.FindChild("user/sp_zhuang").gameObject;
                sp_piao = trs.FindChild("user/sp_piao").gameObject;
                twColor = trs.FindChild("user/sp_light").GetComponent<TweenAlpha>();

                obj_speak = trs.FindChild("user/speaker").gameObject;
                obj_speak.SetActive(false);

                obj_voice = trs.FindChild("user/voice").gameObject;
                obj_voice.SetActive(false);

                lb_voice = trs.FindChild("user/voice/lb").GetComponent<UILabel>();

                sp_face = trs.FindChild("user/effani/img").GetComponent<UISprite>();

                objPiaofen = trs.FindChild("user/piaofen").gameObject;
                txtPiaofen = trs.FindChild("user/piaofen/text").GetComponent<UILabel>();
                txthuname = trs.FindChild("user/piaofen/huname").GetComponent<UILabel>();

                sp_gps_gray = trs.FindChild("user/sp_gps_gray").gameObject;
                sp_gps_show = trs.FindChild("user/sp_gps_show").gameObject;
                gps_word = trs.FindChild("user/sp_gps_show/gps_word").gameObject;
                gps_dis = trs.FindChild("user/sp_gps_show/gps_dis").GetComponent<UILabel>();

                // The gray lines (static guide) and white lines (moving pulse) all start hidden.
                for (int i = 0; i < 4; i++)
                {
                    gps_grayLine[i] = trs.FindChild("user/line_" + i + "/gps_grayLine_" + i).GetComponent<UISprite>();
                    gps_grayLine[i].gameObject.SetActive(false);
                }
                for (int i = 0; i < 4; i++)
                {
                    gps_whiteLine[i] = trs.FindChild("user/line_" + i + "/gps_whiteLine_" + i).GetComponent<UISprite>();
                    gps_whiteLine[i].gameObject.SetActive(false);
                }

                gps_radar = trs.FindChild("user/gps_radar").GetComponent<UISprite>();
                // The radar and glow animations are added here with 11 frames per second and
                // sprite name prefixes, and stay disabled until play_radar or play_guang turns
                // them on.
                ani_radar = gps_radar.gameObject.AddComponent<UISpriteAnimation>();
                ani_radar.framesPerSecond = 11;
                ani_radar.namePrefix = "heti_";
                ani_radar.enabled = false;

                gps_ani_round = trs.FindChild("user/gps_ani_round").GetComponent<UISprite>();
                ani_round = gps_ani_round.gameObject.AddComponent<UISpriteAnimation>();
                ani_round.framesPerSecond = 11;
                ani_round.namePrefix = "guang_";
                ani_round.enabled = false;

                sp_face.gameObject.SetActive(false);
                gps_radar.gameObject.SetActive(false);
                gps_ani_round.gameObject.SetActive(false);
                sp_gps_gray.SetActive(false);
                sp_gps_show.SetActive(false);
                gps_dis.gameObject.SetActive(false);
                gps_word.SetActive(false);
                objPiaofen.gameObject.SetActive(false);
                sp_gps_show.gameObject.SetActive(false);

            }
            /// <summary>
            /// Opens the info panel for whoever last filled this seat; before any fill the uid is
            /// 0.
            /// </summary>
            void OnClick_User(GameObject go)
            {
                Ui_game_UserInfo.Self.Show(uid);
            }
            #region -----------------身份信息----------------
            /// <summary>
            /// 设置玩家个人信息：头像，昵称，金币，积分，煲机      
            /// </summary>
            /// <param name="tmpUinfo">null则清除</param>
            public void SetInfo(GameUserInfo tmpUinfo)
            {

                // A null player hides the whole seat object rather than clearing the individual
                // labels.
                if (tmpUinfo != null)
                {
                    StreamHelper.Self.SetHeadImg(this.texture_head, tmpUinfo);
                    this.uid = tmpUinfo.uid;
                    this.lb_name.text = tmpUinfo.nick;
                    this.lb_fen.text = tmpUinfo.jifen.ToString();
                    this.Show();
                }
                else
                {
                    this.Hide();
                }
            }

            /// <summary>
            /// 设置玩家回放信息
            /// </summary>
            /// <param name="tmpUinfo">null则清除</param>
            public void SetReplayInfo(user_Record tmpUinfo, int jifen)
            {

                if (tmpUinfo != null)
                {
                    StreamHelper.Self.SetHeadImg(this.texture_head, tmpUinfo);
                    this.uid = tmpUinfo.uid;
                    this.lb_name.text = tmpUinfo.nick;
                    this.lb_fen.text = jifen.ToString();
                    this.Show();
                }
                else
                {
                    this.Hide();
                }
            }

            /// <summary>
            /// 设置金币积分
            /// </summary>
            /// <param name="tmpUinfo"></param>
            public void SetJifen(GameUserInfo tmpUinfo)
            {
                if (tmpUinfo != null)
                {
                    lb_fen.text = tmpUinfo.jifen.ToString();
                }
            }
            public void SetZhuang(bool zhuang)
            {
                sp_zhuang.SetActive(zhuang);
            }
            public void SetPiao(bool piao)
            {
                sp_piao.SetActive(piao);
            }

            /// <summary>
            /// The gray and active GPS icons are mutually exclusive. The "GPS" word shows only with
            /// the active icon.
            /// </summary>
            public void Show_Gps(bool gpsIsOpen)
            {
                sp_gps_gray.SetActive(!gpsIsOpen);
                sp_gps_show.SetActive(gpsIsOpen);
                gps_word.SetActive(gpsIsOpen);
            }
            /// <summary>
            /// The distance text replaces the "GPS" word when getDis is true. five selects green,
            /// and otherwise red, in the same colours as the moving line.
            /// </summary>
            public void Show_GpsDis(bool getDis, string dis, bool five)
            {

                gps_word.SetActive(!getDis);
                gps_dis.text = dis;

                if (five)
                {
                    gps_dis.color = new Color32(80, 179, 26, 255);
                }
                else
                {
                    gps_dis.color = new Color32(255, 33, 33, 255);
                }

                gps_dis.gameObject.SetActive(getDis);
            }

            public void play_radar()
            {
                gps_radar.gameObject.SetActive(true);
                ani_radar.enabled = true;
            }
            public void play_guang()
            {
                gps_ani_round.gameObject.SetActive(true);
                ani_round.enabled = true;
            }

            /// <summary>
            /// Disables the animation before hiding the sprite; stop_guang does the same for the
            /// glow.
            /// </summary>
            public void stop_radar()
            {
                ani_radar.enabled = false;
                gps_radar.gameObject.SetActive(false);
            }
            public void stop_guang()
            {
                ani_round.enabled = false;
                gps_ani_round.gameObject.SetActive(false);
            }
            /// <summary>
            /// Hides the GPS icons, text and animations but leaves the lines; clearLines handles
            /// those.
            /// </summary>
            public void clearAll()
            {
                gps_ani_round.gameObject.SetActive(false);
                gps_radar.gameObject.SetActive(false);
                sp_gps_gray.SetActive(false);
                sp_gps_show.SetActive(false);
                gps_dis.gameObject.SetActive(false);
                gps_word.SetActive(false);
            }
            /// <summary>
            /// site here is a screen position into the shared array. Each white line is reset to
            /// the origin and both line sets are hidden.
            /// </summary>
            public void clearLines(sbyte site)
            {
                for (int i = 0; i < 4; i++)
                {
                    self.ui_userItemArr[site].gps_whiteLine[i].transform.localPosition = new Vector3(0, 0, 0);
                    self.ui_userItemArr[site].gps_grayLine[i].gameObject.SetActive(false);
                    self.ui_userItemArr[site].gps_whiteLine[i].gameObject.SetActive(false);
                }
            }
            /// <summary>
            /// acos of the dot product with the right axis gives an unsigned angle from 0 to 180
            /// degrees. The sign is chosen by seat: positive from position 0, negated when the
            /// target is position 0 or the origin is position 2, positive otherwise.
            /// </summary>
            public void rot(sbyte site, sbyte i)
            {
                UISprite grayLine = self.ui_userItemArr[site].gps_grayLine[i];
                grayLine.gameObject.SetActive(true);
                Vector3 one = self.ui_userItemArr[site].gps_word.transform.position;
                Vector3 otherOne = self.ui_userItemArr[i].gps_word.transform.position;
                float angle = 0;
                if (site == 0)
                {
                    angle = Mathf.Acos(Vector3.Dot((otherOne - one).normalized, Vector3.right)) * Mathf.Rad2Deg;
                }
                else if (i == 0 || site == 2)
                {
                    angle = -(Mathf.Acos(Vector3.Dot((otherOne - one).normalized, Vector3.right)) * Mathf.Rad2Deg);
                }
                else
                {
                    angle = Mathf.Acos(Vector3.Dot((otherOne - one).normalized, Vector3.right)) * Mathf.Rad2Deg;
                }

                // The rotation goes on the line's parent, so the gray and white lines under the
                // same line_ node point the same way.
                grayLine.transform.parent.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
                // The world distance between the two GPS words, times 350, becomes the gray line's
                // width, which shootLine then uses as the travel length.
                float dis_ = Mathf.Abs(Vector3.Distance(self.ui_userItemArr[i].gps_word.transform.position, self.ui_userItemArr[site].gps_word.transform.position));
                grayLine.width = (int)(dis_ * 350);
            }

            /// <summary>
            /// true plays a 0.5 s alpha PingPong loop. false switches to a single forward play to
            /// stop the loop, then sets the duration to 0.1 s for later plays.
            /// </summary>
            public void SetLight(bool type)
            {
                if (type)
                {
                    twColor.style = UITweener.Style.PingPong;
                    twColor.duration = 0.5f;
                    twColor.PlayForward();
                }
                else
                {
                    twColor.style = UITweener.Style.Once;
                    twColor.PlayForward();
                    twColor.duration = 0.1f;
                }
            }
            #endregion

            #region //聊天

            public void SetSpeak(bool isAni)
            {
                if (isAni)
                {
                    obj_speak.SetActive(true);
                }
                else
                {
                    obj_speak.SetActive(false);
                }
            }

            /// <summary>
            /// If the bubble is already visible, only its text and start time are updated, so the
            /// running HideVoice keeps it open 2 s longer without starting a second coroutine.
            /// </summary>
            public void SetVoice(string text)
            {
                lb_voice.text = text;
                if (obj_voice.activeSelf)
                {
                    speakbeginTime = Time.time;
                }
                else
                {
                    obj_voice.SetActive(true);
                    VelnetraSDK.Self.StartCoroutine(HideVoice());
                }
            }

            /// <summary>
            /// Polls every frame and hides the bubble once 2 s have passed since the last refresh.
            /// It also ends early if something else hid the bubble.
            /// </summary>
            IEnumerator HideVoice()
            {
                speakbeginTime = Time.time;
                float dTime = 0;
                while (obj_voice.activeSelf && dTime < 2)
                {
                    dTime = Time.time - speakbeginTime;
                    yield return 1;
                }
                obj_voice.SetActive(false);
            }

            /// <summary>
            /// Ignored while any face or thrown effect is playing on this seat, since both share
            /// sp_face. The config is looked up by the id as a string.
            /// </summary>
            public void ShowFace(sbyte effid)
            {
                if (sp_face.gameObject.activeSelf)
                    return;
                faceAniItem item = FaceConfig.Self.arr[effid.ToString()];
                VelnetraSDK.Self.StartCoroutine(HideFace(effid, item));
            }

            /// <summary>
            /// currAni.time is in hundredths of a second per frame: for example 10 gives 0.1 s.
            /// Frames are named "bq_{id}_{frame}" with the frame number taken from the list, and
            /// the sprite hides after the last frame.
            /// </summary>
            IEnumerator HideFace(sbyte effid, faceAniItem currAni)
            {
                sp_face.gameObject.SetActive(true);
                float dtime = currAni.time / 100.0f;
                sp_face.width = currAni.w;
                sp_face.height = currAni.h;

                sp_face.transform.localPosition = new Vector3(currAni.x, currAni.y);

                for (int i = 0; i < currAni.list.Count; i++)
                {
                    sp_face.spriteName = string.Format("bq_{0}_{1}", effid, currAni.list[i]);
                    yield return new WaitForSeconds(dtime);
                }

                sp_face.gameObject.SetActive(false);
            }

            /// <summary>
            /// Runs on the receiving seat and is also ignored while sp_face is busy. fromIdx only
            /// decides where the flight begins.
            /// </summary>
            public void ShowEff(sbyte fromIdx, sbyte toIdx, sbyte effid)
            {
                if (sp_face.gameObject.activeSelf)
                    return;
                faceAniItem item = FaceConfig.Self.eff[effid.ToString()];
                VelnetraSDK.Self.StartCoroutine(HideEff(fromIdx, toIdx, effid, item));
            }

            IEnumerator HideEff(sbyte fromIdx, sbyte toIdx, sbyte effid, faceAniItem currAni)
            {
                sp_face.gameObject.SetActive(true);
                float dtime = currAni.time / 100.0f;
                sp_face.width = currAni.w;
                sp_face.height = currAni.h;

                sp_face.transform.localPosition = new Vector3(currAni.x, currAni.y);
                // A zero-length TweenTransform snaps the sprite onto the sender's face sprite. The
                // TweenPosition then flies it to the configured spot over 0.5 s, showing frame 0
                // on the way.
                TweenTransform.Begin(sp_face.gameObject, 0, Ui_xuelch_user.self.ui_userItemArr[fromIdx].sp_face.transform);
                sp_face.spriteName = string.Format("tx_{0}_0", effid);
                TweenPosition.Begin(sp_face.gameObject, 0.5f, new Vector3(currAni.x, currAni.y));
                yield return new WaitForSeconds(0.5f);
                // The sound plays on arrival, and the frame loop starts at list entry 1 because
                // entry 0 was shown during the flight.
                SoundHelper.Self.PlaySound("tx_" + effid, 3, 1, 1.5f);
                for (int i = 1; i < currAni.list.Count; i++)
                {
                    sp_face.spriteName = string.Format("tx_{0}_{1}", effid, currAni.list[i]);
                    yield return new WaitForSeconds(dtime);
                }
                sp_face.gameObject.SetActive(false);
            }
            #endregion
            void Show()
            {
                objSelf.SetActive(true);
            }

            void Hide()
            {
                objSelf.SetActive(false);
            }

            /// <summary>
            /// Only hides the container; the sequence in ShowPiaofen never hides it, so the labels
            /// stay active at zero alpha until this runs.
            /// </summary>
            public void HidePiaofen()
            {
                objPiaofen.SetActive(false);
            }

            /// <summary>
            /// Negative scores get blue gradient colours; zero and positive scores get yellow ones.
            /// </summary>
            public void ShowPiaofen(int fen,string huname)
            {
                Color GradientTop1;
                Color GradientBottom2;
                Color EffectColor3;
                if (fen < 0)
                {
                    GradientTop1 = new Color32(220, 255, 253, 255);
                    GradientBottom2 = new Color32(82, 211, 253, 255);
                    EffectColor3 = new Color32(0, 0, 0, 128);
                }
                else
                {
                    GradientTop1 = new Color32(255, 255, 248, 255);
                    GradientBottom2 = new Color32(255, 228, 0, 255);
                    EffectColor3 = new Color32(0, 0, 0, 128);
                }
               

                // The text starts at "0" and is then counted to fen over 0.1 s starting at 0.1 s.
                // Non-negative values get a "+" prefix, so 0 shows "+0" and -5 shows "-5".
                txtPiaofen.text = "0";

                txtPiaofen.applyGradient = true;
                txtPiaofen.gradientTop = GradientTop1;
                txtPiaofen.gradientBottom = GradientBottom2;
                txtPiaofen.effectColor = EffectColor3;
                txtPiaofen.effectStyle = UILabel.Effect.Shadow;

                txthuname.text = huname;
                txthuname.applyGradient = true;
                txthuname.gradientTop = GradientTop1;
                txthuname.gradientBottom = GradientBottom2;
                txthuname.effectColor = EffectColor3;
                txthuname.effectStyle = UILabel.Effect.Shadow;

                objPiaofen.SetActive(true);

                Sequence s = DOTween.Sequence();
                s.AppendInterval(0.1f);

                // Alpha and position are reset because the previous popup faded both labels to 0.
                txtPiaofen.alpha = 1;
                txtPiaofen.transform.localPosition = Vector3.zero;
                txthuname.alpha = 1;

                s.Insert(0.1f, DOTween.To(delegate(float a) { txtPiaofen.text = a < 0 ? ((int)a).ToString() : "+" + ((int)a).ToString(); }, 0, fen, 0.1f));
                // Positive scores pulse up to 1.3x and back, and others shrink to 0.8x and back,
                // between 0.2 s and 0.4 s.
                if (fen > 0)
                {
                    s.Insert(0.2f, txtPiaofen.transform.DOScale(1.3f, 0.1f));
                    s.Insert(0.3f, txtPiaofen.transform.DOScale(1f, 0.1f));
                }
                else
                {
                    s.Insert(0.2f, txtPiaofen.transform.DOScale(0.8f, 0.1f));
                    s.Insert(0.3f, txtPiaofen.transform.DOScale(1f, 0.1f));
                }
                // Both labels fade from 1 to 0 between 0.5 s and 1.0 s.
                s.Insert(0.5f, DOTween.To(delegate(float a) { txtPiaofen.alpha = a; }, 1, 0, 0.5f));
                s.Insert(0.5f, DOTween.To(delegate(float a) { txthuname.alpha = a; }, 1, 0, 0.5f));
            }
        }

        #endregion
    }

}
