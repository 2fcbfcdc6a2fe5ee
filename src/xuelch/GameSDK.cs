/*
 * Runs the client side of one four-seat table game from a single shared instance. LoadGame wires
 * lobby, room and timer events to private handlers. The server-driven G_ methods copy each message
 * into the DeskData and DeskHelper singletons and the hand, desk, discard and meld views, then
 * start coroutines that animate the step and, where needed, reply through GameMsg. Seat numbers go
 * through GetIndexBySite and GetSiteByIndex to become positions relative to the viewer. IsIeAni,
 * the selected pai and the queued score records are shared across these calls, and G_Init must run
 * before a hand so that all of it starts empty.
 */
namespace xuelch
{
    using DG.Tweening;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class GameSDK : IGameSDK
    {
        /// <summary>
        /// Model of the viewer's own hand and the options open to it, rebuilt for the viewer's site
        /// by G_Init; the selection setter, ShowBtnTing and the option checks read it, so it must
        /// exist before a hand begins.
        /// </summary>
        public _AiPlayer CurrAiPlayer;
        /// <summary>
        /// True while the deal or exchange coroutine is running; G_SetLeft reads it to skip the
        /// end-of-hand reveal while one of them is still moving pai.
        /// </summary>
        public bool IsIeAni;
        private bool ischeck;
        /// <summary>
        /// One-second ticks counted while DeskData.isbegingame is set; OnTimeTickCount fires its
        /// notice when this reaches 15.
        /// </summary>
        private int noticeTime;
        /// <summary>
        /// Backing field of CurrSelectPai; the single-click discard path writes it directly,
        /// bypassing the setter's highlighting.
        /// </summary>
        private Majiang lastSelectPai;
        /// <summary>
        /// Number of score records merged so far for the current multi-record event in G_Piaofen.
        /// </summary>
        private int piaonum;
        /// <summary>
        /// Guard that keeps more than one laterPiaofen coroutine from draining piaolist at the same
        /// time.
        /// </summary>
        private bool ispiaoIng;
        private int TimeForUI = 10;
        private int checktime = 1;
        /// <summary>
        /// Accumulator that G_Piaofen fills across several calls; it is replaced by a fresh object
        /// once queued, so the queued record is not changed afterwards.
        /// </summary>
        private suanfenData currpiaoData = new suanfenData();
        /// <summary>
        /// FIFO of score records waiting to be shown; laterPiaofen removes index 0 after showing
        /// it.
        /// </summary>
        private List<suanfenData> piaolist = new List<suanfenData>();

        private GameSDK()
        {
        }

        private static GameSDK self = null;
        /// <summary>
        /// Lazily created on first read; with the private constructor this is the only way to get
        /// an instance.
        /// </summary>
        public static GameSDK Self
        {
            get
            {
                if (self == null)
                    self = new GameSDK();
                return self;
            }
        }

        /// <summary>
        /// Loads each game module, then attaches the handlers for hand clicks, the timer tick and
        /// the room and login events, and assigns the share and replay objects. The login request
        /// is sent last, after every handler is attached.
        /// </summary>
        public void LoadGame()
        {
            DeskHelper.LoadGame();
            Desk.LoadGame();
            _BuhuaPai.LoadGame();
            _CpgPai.LoadGame();
            _DachuPai.LoadGame();
            _HandsPai.LoadGame();
            _DeskPai.LoadGame();
            _EffectHelper.LoadGame();
            ShareManage.Self.CurrGameShare = Ui_xuelch_Zhanji.Self;
            _HandsPai.Self.eventsHandsPai += new MjClick(playerHandsPai_eventsHandsPai);
            VelnetraSDK.Self.OnTimeTickCount += new CommonEventsVoid(OnTimeTickCount);
            GlobalData.Self.Event_EnterRoom += new CommonEventsInt(event_EnterRoom);
            GlobalData.Self.Event_OutRoom += new CommonEventsInt(event_OutRoom);
            DeskHelper.Self.PlayerChanged += new CommonDeskEvents(event_PlayerChanged);
            GlobalData.Self.Event_OverRoomRequest += new CommonEvents3_40(event_OverRoomRequest);
            GlobalData.Self.Event_OverRoom += new CommonEvents3_39(event_OverRoom);
            GlobalData.Self.Event_NextBegin += new CommonEventsInt(event_NextBegin);
            GlobalData.Self.Event_IndeskErr += new CommonEventsStr(event_IndeskErr);
            GlobalData.Self.Event_Login += new CommonEventsInt(Event_Login);
            VelnetraSDK.Self.CurrGameReplay = new ReplayMessge();

            HallMsg.Self.AskLoginGame(GameMsg.Self);
        }

        /// <summary>
        /// A value of 1 with a replay or a started game leaves the room fully through
        /// event_OutRoom, which also resets flags and reopens the hall; in every other case only
        /// the game panels are hidden.
        /// </summary>
        private void Event_Login(int val)
        {
            if (val == 1)
            {
                if (GlobalData.Self.IsReplay || DeskHelper.Self.IsGameBegin)
                {
                    event_OutRoom(0);
                }
                else
                {
                    HideAllGameUI();
                }
            }
            else
            {
                HideAllGameUI();
            }
        }

        /// <summary>
        /// Hides every panel this game uses; both leaving a room and a login result call it so that
        /// no panel stays on screen.
        /// </summary>
        public void HideAllGameUI()
        {
            Ui_game_Main.StaticHide();
            Ui_game_menu.StaticHide();
            Ui_game_speak.StaticHide();
            Ui_game_UserInfo.StaticHide();
            Ui_game_Replaypause.StaticHide();
            Ui_game_Visitor.StaticHide();
            Ui_game_Voice.StaticHide();
            Ui_xuelch_Indesk.StaticHide();
            Ui_xuelch_jiesan.StaticHide();
            Ui_xuelch_uiGameOper.StaticHide();
            Ui_xuelch_user.StaticHide();
            Ui_xuelch_Zhanji.StaticHide();
            Ui_xuelch_JiaPiao.StaticHide();
            Ui_xuelch_HuanPai.StaticHide();
            ui_xuelch_notice.StaticHide();
            ui_xuelch_tip.StaticHide();
        }

        /// <summary>
        /// Shows the error text as a tip and reopens the in-room panel so the user stays at the
        /// table.
        /// </summary>
        private void event_IndeskErr(string errVal)
        {
            Ui_hall_Tip.Self.Show(errVal, 1, null);
            Ui_xuelch_Indesk.Self.Show();
        }

        private void event_NextBegin(int val)
        {
            Ui_game_Main.Self.ShowNextBeginBtn();
        }

        /// <summary>
        /// Opens the record panel for the current room id, as text; IsSort is passed through to
        /// that panel.
        /// </summary>
        public void ShowZhanji(bool IsSort)
        {
            Ui_xuelch_Zhanji.Self.Show(GlobalData.Self.currBF_id.ToString (), IsSort);
        }

        /// <summary>
        /// Branches on the room-end flag. Flag 0 only offers the record button. Flags 1 and 3 show
        /// the message with a button whose callback hides the tip and sends 3_33 with the room id
        /// and 1. Flags 2 and 4 close the disband panel, offer the record button and show the
        /// message as a plain tip. Other flags do nothing.
        /// </summary>
        private void event_OverRoom(Msg_3_39 val)
        {
            switch (val.flag)
            {
                case 0:
                    Ui_game_Main.Self.ShowZhanjiBtn();
                    break;
                case 1:
                    Ui_hall_Tip.Self.Show(val.desc, string.Empty, 1, delegate(int btn_val)
                    {
                        Ui_hall_Tip.Self.Hide();
                        HallMsg.Self.send_3_33(GlobalData.Self.currBF_id, 1);
                    }, "返回大厅", "取消");
                    break;
                case 2:
                case 4:
                    Ui_xuelch_jiesan.Self.Hide();
                    Ui_game_Main.Self.ShowZhanjiBtn();
                    Ui_hall_Tip.Self.Show(val.desc, 1, null);
                    break;
                case 3:
                    Ui_hall_Tip.Self.Show(val.desc, string.Empty, 1, delegate(int btn_val)
                    {
                        Ui_hall_Tip.Self.Hide();
                        HallMsg.Self.send_3_33(GlobalData.Self.currBF_id, 1);
                    }, "返回大厅", "取消");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// An opt of 0 opens the disband panel for a new request; any other value updates the panel
        /// that is already open with the new vote state.
        /// </summary>
        private void event_OverRoomRequest(Msg_3_40 val)
        {
            if (val.opt == 0)
            {
                Ui_xuelch_jiesan.Self.Show(val);
            }
            else
            {
                Ui_xuelch_jiesan.Self.Set(val);
            }
        }

        /// <summary>
        /// When a player sits down, the table turns with animation only if that seat is the
        /// viewer's own, and 2_11 is sent for every seat that sits. Leaving and ready events take
        /// no action here.
        /// </summary>
        private void event_PlayerChanged(sbyte site, Desk_Event type)
        {
            GameUserInfo gameUserInfo = DeskHelper.Self.PlayerArr[site];
            switch (type)
            {
                case Desk_Event.Indesk:
                    if (site == DeskHelper.Self.MySite)
                    {
                        DeskRotate(site, true);
                    }
                    HallMsg.Self.send_2_11(site);
                    break;
                case Desk_Event.OutDesk:
                    break;
                case Desk_Event.ReadyState:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Undoes room state on exit: leaves the voice channel, clears the replay and game-started
        /// flags, turns the background sound back up to 1, hides every panel and shows the hall.
        /// </summary>
        private void event_OutRoom(int val)
        {
            Ui_game_speak.Self.LogoutChannel();
            GlobalData.Self.IsReplay = false;
            ReplaySDK.Self.gameObject.SetActive(false);
            DeskHelper.Self.IsGameBegin = false;
            DeskData.Self.isbegingame = false;
            SoundHelper.Self.CurrSoundValBack = 1f;
            SoundHelper.Self.SmoothBackSound(1f, 1f);
            HideAllGameUI();
            Ui_hall_main.Self.Show();
        }

        /// <summary>
        /// G_Init runs first so the new room starts with empty views and state. A visitor (MySite
        /// below 0) is turned at once to the site being watched; a seated player is turned with
        /// animation to their own site. Background sound drops to 0.2 while in the room.
        /// </summary>
        private void event_EnterRoom(int val)
        {
            G_Init();
            if (DeskHelper.Self.MySite < 0)
            {
                DeskRotate(DeskHelper.Self.CurrViewSite, false);
            }
            else
            {
                DeskRotate(DeskHelper.Self.MySite, true);
            }
            SoundHelper.Self.CurrSoundValBack = 0.2f;
            SoundHelper.Self.SmoothBackSound(1f, 1f);
            Ui_game_Main.Self.Show();
            Ui_xuelch_user.Self.Show();
            Ui_xuelch_Indesk.Self.Show();
            Ui_game_speak.Self.LoginChannel(val);
        }

        public void ShowSpeaker(int uid)
        {
            Ui_xuelch_user.Self.ShowSpeaker(uid);
        }

        public void HideSpeaker()
        {
            Ui_xuelch_user.Self.HideSpeaker();
        }

        private void CheckAutoOper()
        {
            checktime = 1;
            ischeck = true;
        }

        /// <summary>
        /// Called each tick. While a game is starting, noticeTime climbs to 15; at 15, and only in
        /// round 1, the notice is shown once and isbegingame is cleared so it does not repeat. In a
        /// later round the counter stays at 15 and nothing is shown. ontimedo runs on every tick
        /// either way.
        /// </summary>
        private void OnTimeTickCount()
        {
            if (DeskData.Self.isbegingame)
            {
                if (this.noticeTime < 15)
                {
                    this.noticeTime++;
                }
                if (this.noticeTime == 15 && GlobalData.Self.CurrBf_Room.currju == 1)
                {
                    VelnetraSDK.Self.CurrGameSDK.shownotice(GpsManager.Self.endword());
                    DeskData.Self.isbegingame = false;
                    this.noticeTime = 0;
                }
            }
            ontimedo();
        }

        public void shownotice(string str)
        {
            ui_xuelch_notice.Self.ShowNotice(str);
        }

        /// <summary>
        /// Auto-play for a seated player who has already won (HuStateArray set). TingPaiOper is
        /// reset to NONE before each action, so every request runs once.
        /// </summary>
        private void ontimedo()
        {
            if (DeskHelper.Self.MySite < 0)
            {
                return;
            }
            if (DeskData.Self.HuStateArray[DeskHelper.Self.MySite])
            {
                // An exact TING value, with the turn to discard and IsNeedOpt 0, discards for the
                // player.
                if (_HandsPai.Self.CanChupai && DeskData.Self.TingPaiOper == (int)_TPaiOper.TING && DeskData.Self.IsNeedOpt == 0)
                {
                    DeskData.Self.TingPaiOper = (int)_TPaiOper.NONE;
                    _HandsPai.Self.AutoChupai();
                }
                else if (((DeskData.Self.TingPaiOper & (int)_TPaiOper.HU) == (int)_TPaiOper.HU) && ((DeskData.Self.TingPaiOper & (int)_TPaiOper.GANG) != (int)_TPaiOper.GANG))
                {
                    DeskData.Self.TingPaiOper = (int)_TPaiOper.NONE;
                    Ui_xuelch_uiGameOper.Self.AutoHuClick();
                }
            }
        }

        /// <summary>
        /// Setting a pai clears the highlight of the previous one only if it is still visible,
        /// marks the new one, colours matching pai in the discards and melds, and shows the pai
        /// that would remain waiting if it were discarded, but only when the viewer may discard.
        /// Setting null only clears.
        /// </summary>
        public Majiang CurrSelectPai
        {
            get
            {
                return lastSelectPai;
            }
            set
            {
                if ((lastSelectPai != null) && lastSelectPai.Visible)
                {
                    lastSelectPai.ISelected = false;
                }
                lastSelectPai = value;
                if (value != null)
                {
                    value.ISelected = true;
                    _DachuPai.Self.FindPaiChangecol(value.PaiVal);
                    _CpgPai.Self.FindPaiChangecol(value.PaiVal);
                    if (CurrAiPlayer.CanChuPai)
                    {
                        _HandsPai.Self.ShowSelectTingPai(value);
                    }
                }
            }
        }

        /// <summary>
        /// Hand input: way 0 is a click, 1 is mouse enter, 2 is mouse leave. A click outside the
        /// exchange phase either selects or discards; inside the exchange phase it toggles the pai
        /// chosen for exchange.
        /// </summary>
        public void playerHandsPai_eventsHandsPai(Majiang val, int way)
        {
            switch (way)
            {
                case 0:
                    if (!DeskData.Self.InHuanpai)
                    {
                        SoundHelper.Self.PlaySound("mouseClick", 3, 1f, 1.5f);
                        // Two-click mode, used while checking waits or when the chupai setting is
                        // 0: the first click on a different pai only selects it and returns; a
                        // second click on the same pai falls through to discard.
                        if (DeskData.Self.InChaTing)
                        {
                            // When discarding is not allowed the selection is cleared; the
                            // CanChupai check below then stops the discard.
                            if (!_HandsPai.Self.CanChupai)
                            {
                                this.CurrSelectPai=null;
                            }
                            else if ((!DeskData.Self.HuStateArray[DeskHelper.Self.MySite]) && (val != CurrSelectPai))
                            {
                                this.CurrSelectPai = val;
                                return;
                            }
                        }
                        else if (GlobalData.Self.settingConfig.chupai == 0)
                        {
                            if (!_HandsPai.Self.CanChupai)
                            {
                                CurrSelectPai = null;
                            }
                            else if ((!DeskData.Self.HuStateArray[DeskHelper.Self.MySite]) && (val != CurrSelectPai))
                            {
                                this.CurrSelectPai = val;
                                return;
                            }
                        }
                        else
                        {
                            // Any other setting discards on one click; the field is written
                            // directly, so no highlight is drawn.
                            this.lastSelectPai = val;
                        }
                        if (_HandsPai.Self.CanChupai)
                        {
                            // A player who has already won and has IsNeedOpt 1 may not discard by
                            // hand.
                            if (DeskData.Self.HuStateArray[DeskHelper.Self.MySite] && DeskData.Self.IsNeedOpt == 1)
                            {
                                return;
                            }
                            _PaiOper paioper = _PaiOper.CHUPAI;
                            // Discarding ends wait-checking mode and unlocks the locked pai first.
                            if (DeskData.Self.InChaTing)
                            {
                                DeskData.Self.InChaTing = false;
                                _HandsPai.Self.UnLockTingPai();
                            }
                            DeskData.Self.CurrMyDachu = val.PaiVal;
                            GameMsg.Self.SendMsg_4_21(new _PlayerOper(0, paioper, val.PaiVal, 0), 0);
                            _HandsPai.Self.HideTingFlagPai();
                            // Before a win the discard animation plays at once, with wantOper 15;
                            // G_Oper skips the server echo of the viewer's own discard for this
                            // reason, and plays it only after a win.
                            if (!DeskData.Self.HuStateArray[DeskHelper.Self.MySite])
                            {
                                VelnetraSDK.Self.StartCoroutine(playDapaiAni(DeskHelper.Self.MySite, val.PaiVal, 15));
                            }
                        }
                    }
                    else
                    {
                        // Selecting is allowed only when CanHuanByPaival accepts the value, and
                        // the other pai are then locked. Deselecting the last chosen pai
                        // re-enables events on the whole hand.
                        if (!val.ISelected)
                        {
                            if (_HandsPai.Self.CanHuanByPaival(val.PaiVal))
                            {
                                val.ISelected = true;
                                _HandsPai.Self.LockOtherHuasePai(val.PaiVal);
                            }
                        }
                        else
                        {
                            val.ISelected = false;
                            if (_HandsPai.Self.GetAllSelectPaiInMyHands().Count == 0)
                            {
                                _HandsPai.Self.OpenEvents(true);
                            }
                        }
                    }
                    return;
                case 1: // mouseIn
                    // Hover effects are off while checking waits or exchanging, so they don't
                    // override those selections.
                    if (!DeskData.Self.InChaTing && !DeskData.Self.InHuanpai)
                    {
                        SoundHelper.Self.PlaySound("mouseIn", 3, 1f, 1.5f);
                        val.ISelected = true;
                        _DachuPai.Self.FindPaiChangecol(val.PaiVal);
                        _CpgPai.Self.FindPaiChangecol(val.PaiVal);
                        if (this.CurrAiPlayer.CanChuPai)
                        {
                            _HandsPai.Self.ShowSelectTingPai(val);
                        }
                    }
                    return;
                case 2: // mouseOut
                    if (!DeskData.Self.InChaTing && !DeskData.Self.InHuanpai)
                    {
                        val.ISelected = false;
                        // Leaving a pai clears every colour change and hides the wait list shown
                        // on enter.
                        _PaiArr.ReColor();
                        Ui_xuelch_uiGameOper.Self.HideTingArr();
                    }
                    return;
            }
        }

        /// <summary>
        /// Resets all per-hand state: stops GameIEn coroutines, clears each view and the DeskData
        /// model, rebuilds CurrAiPlayer for the viewer's seat, clears the selection and the score
        /// queue, and sets the remaining count to 0. Entering a room, a new round and reconnecting
        /// all call it first.
        /// </summary>
        public void G_Init()
        {
            noticeTime = 0;
            GameIEn.Self.StopAllCoroutines();
            _EffectHelper.Init();
            Ui_xuelch_HuanPai.Self.Init();
            Ui_xuelch_JiaPiao.Self.Init();
            Ui_xuelch_user.Self.HidePiaofen();
            _DeskPai.Self.Init();
            _HandsPai.Self.Init();
            _DachuPai.Self.Init();
            _CpgPai.Self.Init();
            _BuhuaPai.Self.Init();
            DeskData.Self.Init();
            Desk.Self.Init();
            _HuanPai.Self.Init();
            Ui_xuelch_user.Self.Init();
            Ui_game_Main.Self.ObjHallTingFrm.Show(null);
            Ui_game_Main.Self.HideSp_Ting();
            CurrAiPlayer = new _AiPlayer(DeskHelper.Self.MySite);
            CurrSelectPai = null;
            IsIeAni = false;
            ispiaoIng = false;
            piaolist.Clear();
            piaonum = 0;
            Ui_game_Main.Self.SetLeftNum(0);
        }

        /// <summary>
        /// Turns the table root so the given site faces the viewer, over 1 second when animated,
        /// otherwise at once. When animated, a visitor's panel is hidden during the turn and, once
        /// it ends, if still watching a room (currBF_id above 0), the user and visitor panels are
        /// shown again with dealer and piao marks.
        /// </summary>
        public void DeskRotate(int toSite, bool isAni = true)
        {
            Vector3 rotate = GetRotate(toSite);
            if (isAni)
            {
                if (DeskHelper.Self.MySite < 0)
                {
                    Ui_game_Visitor.Self.Hide();
                }
                GameRunObj.Self.root.DORotate(rotate, 1f, RotateMode.Fast).OnComplete(delegate ()
                {
                    if ((DeskHelper.Self.MySite < 0) && (GlobalData.Self.currBF_id > 0))
                    {
                        Ui_xuelch_user.Self.Show();
                        Ui_game_Visitor.Self.Show();
                        Ui_xuelch_user.Self.SetZhuang();
                        Ui_xuelch_user.Self.SetPlayersPiao();
                        Ui_xuelch_user.Self.HidePiaofen();
                    }
                });
            }
            else
            {
                GameRunObj.Self.root.localRotation = Quaternion.Euler(rotate);
            }
        }
        
        /// <summary>
        /// Yaw for each site: 0 gives 0, 1 gives -90, 2 gives 180, 3 gives 90 degrees. Any other
        /// value falls back to 0.
        /// </summary>
        public Vector3 GetRotate(int site)
        {
            switch (site)
            {
                case 0:
                    return Vector3.zero;

                case 1:
                    return new Vector3(0f, -90f, 0f);

                case 2:
                    return new Vector3(0f, 180f, 0f);

                case 3:
                    return new Vector3(0f, 90f, 0f);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Starts a new round: clears state, stores the round number and each seat's score, indexed
        /// by the seat number i. Only a seated player sends 4_13; a visitor just waits.
        /// </summary>
        public void G_SetDiJin(int zhuozidijin, int currJu, int[] currJifen)
        {
            G_Init();
            GlobalData.Self.CurrBf_Room.currju = currJu;
            Ui_game_Main.Self.SetJushu();
            for (sbyte i = 0; i < currJifen.Length; i++)
            {
                DeskHelper.Self.SetJifen(i, currJifen[i]);
            }
            if (DeskHelper.Self.MySite > -1)
            {
                GameMsg.Self.SendMsg_4_13();
            }
        }

        /// <summary>
        /// Visitors can't claim. IsAskingServerHu stays set until AskHuCallBack clears it.
        /// </summary>
        public void AskHu(sbyte pai)
        {
            if (DeskHelper.Self.MySite < 0)
            {
                return;
            }
            GameMsg.Self.SendMsg_4_22(pai);
            DeskData.Self.IsAskingServerHu = true;
        }

        /// <summary>
        /// Stores dealer and dice, gives the dealt pai to the hand model, and sets game state 2
        /// before the deal animation starts on GameIEn, so the model is ready before any pai is
        /// drawn.
        /// </summary>
        public void G_Begin(sbyte zhuangSite, sbyte[] saizi, List<IndexPai> paiArr)
        {
            Ui_game_Visitor.Self.Show();
            DeskData.Self.CurrZhuangSite = zhuangSite;
            DeskData.Self.SaiziArr = saizi;
            this.CurrAiPlayer.Fapai(paiArr);
            DeskHelper.Self.ZhuangSite = zhuangSite;
            Ui_xuelch_user.Self.SetZhuang();
            DeskData.Self.CurrGameState = 2;
            _DeskPai.Self.SetSaiziArr(zhuangSite, saizi);
            _HandsPai.Self.SetPlayerHandsPai(zhuangSite, paiArr);
            GameIEn.Self.StartCoroutine(playFapaiAni(zhuangSite, saizi, paiArr));
        }

        /// <summary>
        /// Sends "no piao" at once when the piao phase begins.
        /// </summary>
        public void G_BeginJiaPiao()
        {
            G_SendJiaPiao(false);
        }

        /// <summary>
        /// Visitors send nothing. The buttons are hidden and the timer set to 0 before the choice
        /// is sent.
        /// </summary>
        public void G_SendJiaPiao(bool isjiapiao)
        {
            if (DeskHelper.Self.MySite < 0)
            {
                return;
            }
            Ui_xuelch_JiaPiao.Self.HideBtn();
            Desk.Self.time = 0;
            GameMsg.Self.SendMsg_4_15(isjiapiao);
        }

        /// <summary>
        /// jiapiao is indexed by the seat's position relative to the viewer, not by seat number; a
        /// value of 1 means piao.
        /// </summary>
        public void G_EndJiaPiao(sbyte playsite, sbyte isPiao)
        {
            DeskData.Self.jiapiao[this.GetIndexBySite(playsite)] = isPiao == 1;
            Ui_xuelch_user.Self.SetPlayersPiao();
        }

        public void G_ReEndJiaPiao(sbyte[] piao_state)
        {
            bool anyUnchosen = false;
            for (sbyte i = 0; i < 4; i++)
            {
                if (piao_state[i] == -1)
                {
                    anyUnchosen = true;
                }
            }
            if (anyUnchosen)
            {
                for (sbyte j = 0; j < 4; j++)
                {
                    if (piao_state[j] != -1)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Only a seated player enters the exchange phase; clicks on the hand are enabled and the
        /// earlier exchange pai are hidden.
        /// </summary>
        public void G_BeginHuanpai()
        {
            if (DeskHelper.Self.MySite < 0)
            {
                return;
            }
            DeskData.Self.InHuanpai = true;
            _HandsPai.Self.OpenEvents(true);
            Ui_xuelch_HuanPai.Self.HideHuanpaiArr();
            Ui_xuelch_HuanPai.Self.ShowHuanpaiBtn();
        }

        /// <summary>
        /// For the viewer's own seat the exchange phase ends and the chosen values are stored; for
        /// every seat the hand and exchange views mark that seat as decided.
        /// </summary>
        public void G_DecideHuanpai(sbyte pidx, List<sbyte> huanpailist)
        {
            if (pidx == DeskHelper.Self.MySite)
            {
                DeskData.Self.InHuanpai = false;
                DeskData.Self.MyHuanpaiValList = huanpailist;
                Ui_xuelch_HuanPai.Self.SetHuanpaiValArr();
                CurrAiPlayer.DecideHuanpai(pidx);
            }
            _HandsPai.Self.DecideHuanpai(pidx);
            _HuanPai.Self.ShowDecideHuanpai(pidx);
        }

        /// <summary>
        /// A hold of 0 marks the seat as decided and, for the viewer, closes the phase. Any other
        /// hold means the exchange is over: the shown pai are hidden and hold is used as the
        /// exchange direction, as huanpaiorient is in G_EndHuanpai.
        /// </summary>
        public void G_ReHuanpai(Reconnect_oper reoper)
        {
            if (reoper.hold == 0)
            {
                if (reoper.site == DeskHelper.Self.MySite)
                {
                    DeskData.Self.InHuanpai = false;
                    Ui_xuelch_HuanPai.Self.SetHuanpaiValArr();
                    Ui_xuelch_HuanPai.Self.HideHuanpaiBtn();
                }
                _HuanPai.Self.ShowDecideHuanpai(reoper.site);
            }
            else
            {
                _HuanPai.Self.Hide();
                Ui_xuelch_HuanPai.Self.ReSetHuanpaiFlag(reoper.hold);
                Ui_xuelch_HuanPai.Self.ShowHuanpaiInfoRoot();
            }
        }

        /// <summary>
        /// The choice was refused, so clicks and the exchange button come back for another choice.
        /// </summary>
        public void G_FailHuanpai()
        {
            _HandsPai.Self.OpenEvents(true);
            Ui_xuelch_HuanPai.Self.ShowHuanpaiBtn();
        }

        /// <summary>
        /// An isguanzhan of 1 leaves the hand model alone and, in the coroutine, sends no 4_17.
        /// </summary>
        public void G_EndHuanpai(sbyte huanpaiorient, List<sbyte> paivallist, byte isguanzhan)
        {
            if (isguanzhan != 1)
            {
                this.CurrAiPlayer.EndHuanpai(paivallist);
            }
           GameIEn.Self.StartCoroutine (playEndHuanpaiAni(huanpaiorient, paivallist, isguanzhan));
        }

        /// <summary>
        /// Holds IsIeAni while playing: one die roll from SaiziArr[1], a 2 s pause, the exchange
        /// animation (awaited in full), the hand update, 0.4 s, then the direction flag and a sort
        /// of all four hands. 4_17 is sent only after all of it.
        /// </summary>
        private IEnumerator playEndHuanpaiAni(sbyte huanpaiorient, List<sbyte> paivallist, byte isguanz)
        {
            IsIeAni = true;
            Desk.Self.HideTime();
            Desk.Self.HideGlass();
            Desk.Self.PlaySaizi(DeskData.Self.SaiziArr[1], 0, 1.3f);
            yield return new WaitForSeconds(2f);

            yield return GameIEn.Self.StartCoroutine(_HuanPai.Self.PlayEndHuanpaiAni(huanpaiorient, paivallist));
            _HandsPai.Self.EndHuanpai(paivallist, isguanz);
            yield return new WaitForSeconds(0.4f);
            Ui_xuelch_HuanPai.Self.SetHuanpaiFlag(huanpaiorient);
            Ui_xuelch_HuanPai.Self.ShowHuanpaiInfoRoot();
            for (sbyte pidx = 0; pidx < 4; pidx++)
            {
                _HandsPai.Self.SortHandsPai(pidx, true);
            }
            IsIeAni = false;

            if (isguanz != 1)
            {
                GameMsg.Self.SendMsg_4_17();
            }
        }

        /// <summary>
        /// A draw or turn start. The timer resets to 10, and the current site, operation, pai and
        /// remaining count go into DeskData. IsNeedOpt takes wantOper, and the selection and
        /// current discard are cleared so nothing from the last turn stays highlighted.
        /// </summary>
        public void G_Qipai(sbyte playerSite, _PaiOper oper, sbyte pai, short paiIdx, int leftnum, sbyte wantOper)
        {
            Desk.Self.time = 10;
            DeskData.Self.DeskLeftPai = leftnum;
            DeskData.Self.CurrPaiVal = pai;
            DeskData.Self.CurrPlayerSite = playerSite;
            DeskData.Self.CurrOper = oper;
            _PaiArr.CurrDachuPai = null;
            DeskData.Self.IsNeedOpt = wantOper;
            this.CurrSelectPai = null;
            this.CurrAiPlayer.QiPai(playerSite, pai);
            Desk.Self.ShowOperLight(playerSite);
            Ui_xuelch_user.Self.ShowOperLight(playerSite);
            Ui_game_Main.Self.SetLeftNum(leftnum);
            // A real draw (pai not 0) by the viewer clears the list of pai that may not be taken
            // by peng.
            if ((playerSite == DeskHelper.Self.MySite) && (pai != 0))
            {
                DeskData.Self.CantPengArr.Clear();
            }
            VelnetraSDK.Self.StartCoroutine(this.playQipaiAni(playerSite, oper, pai, paiIdx, wantOper));
            // The wait marker is refreshed only for the viewer before a win.
            if ((playerSite == DeskHelper.Self.MySite) && !DeskData.Self.HuStateArray[DeskHelper.Self.MySite])
            {
                this.ShowBtnTing();
            }
        }

        /// <summary>
        /// Shows the wait marker when the hand model has at least one pai it waits on, and hides it
        /// otherwise.
        /// </summary>
        private void ShowBtnTing()
        {
            List<sbyte> targetListval = _MJHelper.Self.getTingPaiList(this.CurrAiPlayer.HandsPai);
            if (targetListval.Count > 0)
                Ui_game_Main.Self.ShowSp_Ting();
            else
                Ui_game_Main.Self.HideSp_Ting();
        }

        /// <summary>
        /// Applies an operation from any seat: updates DeskData, resets the timer to 10, moves the
        /// light to the seat, closes the option panel, plays the sound and updates the hand model
        /// before branching on the kind.
        /// </summary>
        public void G_Oper(sbyte playerSite, _PaiOper oper, sbyte pai, short paiIdx, sbyte hold, sbyte wantOper)
        {
            DeskData.Self.CurrPlayerSite = playerSite;
            DeskData.Self.CurrOper = oper;
            DeskData.Self.CurrPaiVal = pai;
            Desk.Self.time = 10;
            Desk.Self.ShowOperLight(playerSite);
            Ui_xuelch_user.Self.ShowOperLight(playerSite);
            if (Ui_xuelch_uiGameOper.Self.Visible)
            {
                Ui_xuelch_uiGameOper.Self.Hide();
            }
            _SoundHelper.Self.PlayOper(playerSite, oper, pai);
            this.CurrAiPlayer.Oper();
            switch (oper)
            {
                case _PaiOper.CHUPAI:
                    // Another seat's discard is animated here; the viewer's own is animated at
                    // click time, except after a win, when discards come from the server.
                    if (playerSite != DeskHelper.Self.MySite)
                    {
                        VelnetraSDK.Self.StartCoroutine(this.playDapaiAni(playerSite, pai, wantOper));
                    }
                    else if (DeskData.Self.HuStateArray[DeskHelper.Self.MySite])
                    {
                        VelnetraSDK.Self.StartCoroutine(this.playDapaiAni(playerSite, pai, wantOper));
                    }
                    break;

                case _PaiOper.PENG:
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                    VelnetraSDK.Self.StartCoroutine(this.playOperAni(playerSite, oper, pai, wantOper));
                    break;

                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                    VelnetraSDK.Self.StartCoroutine(this.playLzgangAni(playerSite, oper, pai));
                    break;

                case _PaiOper.HU:
                    _EffectHelper.Self.ShowOperEffect(playerSite, _PaiOper.HU);
                    DeskData.Self.CurrHuSite = playerSite;
                    // hold is passed on as the source for the winning display.
                    VelnetraSDK.Self.StartCoroutine(this.playHupaiAni(hold));
                    break;

                case _PaiOper.ZHAHU:
                    _PaiArr.ReColor();
                    break;
            }
            if (playerSite == DeskHelper.Self.MySite)
            {
                this.ShowBtnTing();
            }
        }

        /// <summary>
        /// Marks the winner in HuStateArray and shows the win, hiding discards and clearing all
        /// colours. If the viewer won, clicks are turned off. Yielding 1 waits one frame before the
        /// winner's hand is sorted.
        /// </summary>
        private IEnumerator playHupaiAni(sbyte from)
        {
            _HandsPai.Self.HupaiAni(DeskData.Self);
            _BuhuaPai.Self.ShowOper(DeskData.Self, from);
            _DachuPai.Self.Hide(false);
            _PaiArr.ReColor();
            _PaiArr.UnLockColor();
            _EffectHelper.Self.HideCurrDachu();
            sbyte playerSite = DeskData.Self.CurrPlayerSite;
            DeskData.Self.HuStateArray[DeskData.Self.CurrHuSite] = true;
            if (playerSite == DeskHelper.Self.MySite)
            {
                _HandsPai.Self.OpenEvents(false);
            }
            yield return 1;
            _HandsPai.Self.SortHandsPai(playerSite, false);
        }

        /// <summary>
        /// Deal animation. Timing: 1 s, table animation and sound, 0.5 s, wall shown, 1.5 s, dice,
        /// 2 s, then each step 0.1 s. It reads paiArr[0] through paiArr[52], so the list must hold
        /// at least 53 entries.
        /// </summary>
        private IEnumerator playFapaiAni(sbyte zhuangSite, sbyte[] saizi, List<IndexPai> paiArr)
        {
            IsIeAni = true;
            float aniDeltaTime = 0.1f;
            yield return new WaitForSeconds(1f);
            Desk.Self.deskAni.Play();
            SoundHelper.Self.PlaySound("begin", 3, 1f, 1.5f);
            yield return new WaitForSeconds(0.5f);
            _DeskPai.Self.Show();
            Desk.Self.HideTime();
            Desk.Self.HideGlass();
            yield return new WaitForSeconds(1.5f);
            Desk.Self.PlaySaizi(saizi[0], saizi[1], 1.3f);
            yield return new WaitForSeconds(2f);
            short nowPaiIdx = 0;
            sbyte nowPlayerIndex = zhuangSite;
            // 发牌
            #region 发牌
            for (int round = 0; round < 3; round++)
            {
                for (sbyte i = 0; i < 4; i++)
                {
                    for (int fapaiNum = 0; fapaiNum < 4; fapaiNum++)
                    {
                        _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
                        nowPaiIdx++;
                    }
                    _HandsPai.Self.Fapai(nowPlayerIndex, round * 4 + 1, 4);
                    nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % 4);
                    yield return new WaitForSeconds(aniDeltaTime);
                }//end for player
            }//end for round
            // Entries 48 and 52 leave the wall together and go to slot 13 and slot 0 of the seats
            // they name. Indices then move to 49 and to the seat after the dealer.
            _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
            _DeskPai.Self.Fapai(paiArr[nowPaiIdx + 4].paiIndex);
            _HandsPai.Self.Fapai(paiArr[nowPaiIdx].playerSite, 13, 1);
            _HandsPai.Self.Fapai(paiArr[nowPaiIdx + 4].playerSite, 0, 1);
            nowPaiIdx += 1;
            nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % 4);
            zhuangSite = (sbyte)((zhuangSite + 1) % 4);
            yield return new WaitForSeconds(aniDeltaTime);
            // Entries 49 to 51 go to slot 13 of the next three seats, ending the 53 wall entries
            // in use, the same count G_Reconnect removes.
            for (int i = 0; i < 3; i++)
            {
                _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
                nowPaiIdx += 1;
                _HandsPai.Self.Fapai(nowPlayerIndex, 13, 1);
                nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % 4);
                yield return new WaitForSeconds(aniDeltaTime);
            }
            #endregion
            yield return new WaitForSeconds(1f);
            Desk.Self.ShowGlass();
            IsIeAni = false;
            // Only a seated player sorts their hand and sends 4_10 to say the deal is done.
            if (DeskHelper.Self.MySite > -1)
            {
                _HandsPai.Self.SortHandsPai(DeskHelper.Self.MySite, true);
                GameMsg.Self.SendMsg_4_10();
            }
        }

        /// <summary>
        /// Animates a draw. On the first turn (DAPAI_FIR) nothing leaves the wall; the viewer's
        /// options are checked with pai 0 and clicks are enabled. For a normal draw or HU, the pai
        /// at paiidx leaves the wall, goes to the hand and, for the viewer, is checked. Options are
        /// checked only when wantOper is 0.
        /// </summary>
        private IEnumerator playQipaiAni(sbyte playerSite, _PaiOper oper, sbyte pai, short paiidx, sbyte wantOper)
        {
            if (oper == _PaiOper.DAPAI_FIR)
            {
                if ((playerSite == DeskHelper.Self.MySite) && (wantOper == 0))
                {
                    this.CurrAiPlayer.CheckOperSelf(0);
                    Ui_xuelch_uiGameOper.Self.ShowOper(15);
                }
                _HandsPai.Self.OpenEvents(true);
            }
            else if (oper == _PaiOper.FAPAI_2 || oper == _PaiOper.HU)
            {
                _DeskPai.Self.Fapai(paiidx);
                _HandsPai.Self.Qipai(playerSite, oper, pai);
                if ((playerSite == DeskHelper.Self.MySite) && (wantOper == 0))
                {
                    this.CurrAiPlayer.CheckOperSelf(pai);
                    Ui_xuelch_uiGameOper.Self.ShowOper(15);
                    _HandsPai.Self.OpenEvents(true);
                }
            }
            else if (oper == _PaiOper.MGANG || oper== _PaiOper.BGANG || oper == _PaiOper.AGANG)
            {
                _DeskPai.Self.Fapai(paiidx);
                _HandsPai.Self.Qipai(playerSite, oper, pai);
                // After a gang draw the viewer's clicks are off for 0.2 s while the option panel
                // opens, then come back.
                if ((playerSite == DeskHelper.Self.MySite) && (wantOper == 0))
                {
                    _HandsPai.Self.OpenEvents(false);
                    this.CurrAiPlayer.CheckOperSelf(pai);
                    Ui_xuelch_uiGameOper.Self.ShowOper(15);
                    yield return new WaitForSeconds(0.2f);
                    _HandsPai.Self.OpenEvents(true);
                }
            }
        }

        /// <summary>
        /// Moves the pai from hand to discards, then after 0.1 s sorts the hand. After a win it is
        /// sorted with false; before a win, the second argument is true for any seat but the
        /// viewer's. Another player's discard is offered to a seated viewer only if their seat's
        /// bit is clear in wantOper: with MySite 2, myBit is 4, so wantOper 5 shows nothing and
        /// wantOper 3 shows options.
        /// </summary>
        public IEnumerator playDapaiAni(sbyte playerSite, sbyte val, sbyte wantOper)
        {
            DeskData.Self.CurrPaiVal = val;
            _HandsPai.Self.Chupai(playerSite, val);
            _DachuPai.Self.Chupai(playerSite, val);
            yield return new WaitForSeconds(0.1f);

            int painum = _HandsPai.Self.GetHandsPaiNum(playerSite);
            if (!DeskData.Self.HuStateArray[playerSite])
            {
                _HandsPai.Self.SortHandsPai(playerSite, playerSite != DeskHelper.Self.MySite);
            }
            else
            {
                _HandsPai.Self.SortHandsPai(playerSite, false);
            }
            if (playerSite != DeskHelper.Self.MySite)
            {
                if (DeskHelper.Self.MySite > -1)
                {
                    var myBit = 0;
                    if (DeskHelper.Self.MySite > -1)
                    {
                        myBit = 1 << DeskHelper.Self.MySite;
                    }
                    if ((wantOper & myBit) == 0)
                    {
                        CurrAiPlayer.CheckOperOther(val);
                        Ui_xuelch_uiGameOper.Self.ShowOper(wantOper);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the effect, moves the pai from hand to a meld and sorts. Every kind but BGANG also
        /// hides the current discard.
        /// </summary>
        private IEnumerator playOperAni(sbyte playerSite, _PaiOper oper, sbyte pai, sbyte wantOper)
        {
            _EffectHelper.Self.ShowOperEffect(playerSite, oper);
            _HandsPai.Self.HideOperPai(playerSite, oper, pai);
            _CpgPai.Self.ShowOper(playerSite, oper, pai, true);
            _HandsPai.Self.SortHandsPai(playerSite, false);
            if (oper != _PaiOper.BGANG)
            {
                if (oper == _PaiOper.HU)
                {
                    _DachuPai.Self.Hide(false);
                }
                else
                {
                    _DachuPai.Self.Hide(true);
                }
            }
            // After one frame a peng or chi by the viewer opens their option panel with pai 0 and
            // enables a discard. An added gang by another seat offers that pai to the viewer under
            // the same wantOper bit rule as playDapaiAni.
            yield return 1;
            switch (oper)
            {
                case _PaiOper.CHI_L:
                case _PaiOper.CHI_M:
                case _PaiOper.CHI_R:
                case _PaiOper.PENG:
                    if (playerSite == DeskHelper.Self.MySite)
                    {
                        CurrAiPlayer.CheckOperSelf(0);
                        Ui_xuelch_uiGameOper.Self.ShowOper(wantOper);
                        _HandsPai.Self.OpenEvents(true);
                    }
                    break;

                case _PaiOper.BGANG:
                    if (playerSite != DeskHelper.Self.MySite)
                    {
                        if (DeskHelper.Self.MySite > -1)
                        {
                            var myBit = 0;
                            if (DeskHelper.Self.MySite > -1)
                            {
                                myBit = 1 << DeskHelper.Self.MySite;
                            }
                            if ((wantOper & myBit) == 0)
                            {
                                CurrAiPlayer.CheckOperOther(pai);
                                Ui_xuelch_uiGameOper.Self.ShowOper(wantOper);
                            }
                        }
                    }
                    break;
            }
        }

        private IEnumerator playLzgangAni(sbyte playerSite, _PaiOper oper, sbyte pai)
        {
            yield return 1;
        }

        /// <summary>
        /// Any ret but 1 removes every HU entry from the viewer's options; the loop runs backward
        /// so RemoveAt does not skip the next entry. The asking flag is cleared whatever the
        /// result.
        /// </summary>
        public void AskHuCallBack(sbyte ret, long hutype0 = 0L, long hutype1 = 0L, long hutype2 = 0L)
        {
            var refused = false;
            if (ret != 1)
            {
                refused = true;
            }

            if (refused)
            {
                for (var i = CurrAiPlayer.AllCanOper.Count - 1; i > -1; i--)
                {
                    if (CurrAiPlayer.AllCanOper[i].PaiOper == _PaiOper.HU)
                    {
                        CurrAiPlayer.AllCanOper.RemoveAt(i);
                    }
                }
            }
            DeskData.Self.IsAskingServerHu = false;
        }

        /// <summary>
        /// Sends the viewer's chosen option; visitors send nothing. A discard also stores
        /// CurrMyDachu. A pass is sent only when the current turn is another seat's, so passing on
        /// one's own turn sends nothing.
        /// </summary>
        public void G_OperRet(_PlayerOper oper)
        {
            if (DeskHelper.Self.MySite < 0)
            {
                return;
            }
           _HandsPai.Self.HideTingFlagPai();
            switch (oper.PaiOper)
            {
                case _PaiOper.CHUPAI:
                    _HandsPai.Self.HideTingFlagPai();
                    DeskData.Self.CurrMyDachu = oper.PaiVal;
                    GameMsg.Self.SendMsg_4_21(oper, 0);
                    break;

                case _PaiOper.GUO:
                    if (DeskData.Self.CurrPlayerSite != DeskHelper.Self.MySite)
                    {
                        _HandsPai.Self.HideTingFlagPai();
                        GameMsg.Self.SendMsg_4_21(oper, 0);
                    }
                    break;

                case _PaiOper.PENG:
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                    GameMsg.Self.SendMsg_4_21(oper, 0);
                    break;

                case _PaiOper.HU:
                    GameMsg.Self.SendMsg_4_21(oper, 0);
                    break;
            }
        }

        /// <summary>
        /// Turns a relative position into a seat number: seat = (index + viewer site) % 4, where a
        /// visitor uses CurrViewSite. With viewer site 2, index 1 gives 3. A viewer site of 0, or
        /// one outside 1 to 3, returns index unchanged; an index outside 0 to 3 gives 0.
        /// </summary>
        public sbyte GetSiteByIndex(sbyte index)
        {
            sbyte num = 0;
            int mySite = DeskHelper.Self.MySite;
            if (mySite < 0)
            {
                mySite = DeskHelper.Self.CurrViewSite;
            }
            switch (mySite)
            {
                case 1:
                    switch (index)
                    {
                        case 0:
                            return 1;

                        case 1:
                            return 2;

                        case 2:
                            return 3;

                        case 3:
                            return 0;
                    }
                    return num;

                case 2:
                    switch (index)
                    {
                        case 0:
                            return 2;

                        case 1:
                            return 3;

                        case 2:
                            return 0;

                        case 3:
                            return 1;
                    }
                    return num;

                case 3:
                    switch (index)
                    {
                        case 0:
                            return 3;

                        case 1:
                            return 0;

                        case 2:
                            return 1;

                        case 3:
                            return 2;
                    }
                    return num;
            }
            return index;
        }

        /// <summary>
        /// Inverse of GetSiteByIndex: index = (seat - viewer site + 4) % 4. With viewer site 1,
        /// seat 0 gives 3. Site 0 or any site outside 1 to 3 returns the seat unchanged.
        /// </summary>
        public sbyte GetIndexBySite(sbyte playerSite)
        {
            int num = 0;
            int mySite = DeskHelper.Self.MySite;
            if (mySite < 0)
            {
                mySite = DeskHelper.Self.CurrViewSite;
            }
            switch (mySite)
            {
                case 1:
                    switch (playerSite)
                    {
                        case 0:
                            return 3;

                        case 1:
                            return 0;

                        case 2:
                            return 1;

                        case 3:
                            return 2;
                    }
                    return (sbyte)num;

                case 2:
                    switch (playerSite)
                    {
                        case 0:
                            return 2;

                        case 1:
                            return 3;

                        case 2:
                            return 0;

                        case 3:
                            return 1;
                    }
                    return (sbyte)num;

                case 3:
                    switch (playerSite)
                    {
                        case 0:
                            return 1;

                        case 1:
                            return 2;

                        case 2:
                            return 3;

                        case 3:
                            return 0;
                    }
                    return (sbyte)num;
            }
            return playerSite;
        }

        public List<_PlayerOper> GetPlayerCanOper()
        {
            return CurrAiPlayer.AllCanOper;
        }

        public void ShowTingArr()
        {
            Ui_game_Main.Self.ObjHallTingFrm.Show(_MJHelper.Self.getTingPaiList(this.CurrAiPlayer.HandsPai));
        }

        /// <summary>
        /// Count of a value not yet seen: 4 minus the copies in the viewer's hand and those shown
        /// on the table, never below 0. With 2 in hand and 1 on the table it returns 1. paiVal
        /// indexes both arrays directly.
        /// </summary>
        public sbyte GetLeftNumByPaiVal(sbyte paiVal)
        {
            sbyte inHands = this.CurrAiPlayer.HandsPai[paiVal];
            sbyte onDesk = DeskData.Self.CurrDeskShow[paiVal];
            int left = 4 - (inHands + onDesk);
            if (left > 0)
            {
                return (sbyte)left;
            }
            return 0;
        }

        /// <summary>
        /// When maybeHuNum is above 1, that many records make up one event: change is summed and
        /// strName joined over the calls, and defen comes from the last call. With maybeHuNum 2,
        /// changes of +3 then +5 queue one record with +8. The merged record is queued only on the
        /// last call; a single record is queued as is.
        /// </summary>
        public void G_Piaofen(suanfenData data, sbyte maybeHuNum)
        {
            if (maybeHuNum > 1)
            {
                this.piaonum++;
                for (int i = 0; i < 4; i++)
                {
                    if (this.piaonum == maybeHuNum)
                    {
                        this.currpiaoData.defen[i] = data.defen[i];
                    }
                    this.currpiaoData.change[i] += data.change[i];
                    this.currpiaoData.strName[i] += data.strName[i];
                }
                if (this.piaonum == maybeHuNum)
                {
                    this.piaolist.Add(this.currpiaoData);
                    this.piaonum = 0;
                    this.currpiaoData = new suanfenData();
                }
            }
            else
            {
                this.piaolist.Add(data);
            }
            this.playPiao();
        }

        /// <summary>
        /// A coroutine already running picks up new records through its while loop, so a second one
        /// is not started.
        /// </summary>
        private void playPiao()
        {
            if (!this.ispiaoIng)
            {
                GameIEn.Self.StartCoroutine(this.laterPiaofen());
            }
        }

        /// <summary>
        /// Shows one record every 1.1 s: it sets each seat's total, floats a change only where it
        /// is non-zero, and removes the record. The flag is cleared only when the queue is empty.
        /// </summary>
        private IEnumerator laterPiaofen()
        {
            this.ispiaoIng = true;
            while (this.piaolist.Count > 0)
            {
                SoundHelper.Self.PlaySound("getcoin2", 3, 1f, 1.5f);
                for (sbyte i = 0; i < 4; i++)
                {
                    DeskHelper.Self.SetJifen(i, this.piaolist[0].defen[i]);
                    if (this.piaolist[0].change[i] != 0)
                    {
                        Ui_xuelch_user.Self.ShowPiaofen(i, this.piaolist[0].change[i], this.piaolist[0].strName[i]);
                    }
                }
                this.piaolist.RemoveAt(0);
                yield return new WaitForSeconds(1.1f);
            }
            this.ispiaoIng = false;
        }

        /// <summary>
        /// Reveals each hand and its hidden gangs at the end of a hand; the table animation is
        /// skipped while a deal or exchange animation still has IsIeAni set.
        /// </summary>
        public void G_SetLeft(leftPaiData data)
        {
            _HandsPai.Self.SetLeftPai(data.handsPai, data.zimoPai);
            _CpgPai.Self.SetLeftPai(data.anGangPai);
            _HuanPai.Self.Init();
            if (this.IsIeAni)
            {
                return;
            }
            VelnetraSDK.Self.StartCoroutine(this.playDaopaiAni(data.deskPai));
        }

        /// <summary>
        /// After 1 s all hands are laid down. After 0.5 s more, each remaining wall pai goes to a
        /// discard area, one per frame, starting with the seat after the winner: with CurrHuSite 3
        /// the first goes to seat 0. The next-round or record button comes last.
        /// </summary>
        private IEnumerator playDaopaiAni(List<IndexPai> left)
        {
            yield return new WaitForSeconds(1f);
            for (sbyte i = 0; i < 4; i++)
            {
                _HandsPai.Self.PlayEnd(i, false);
            }
            yield return new WaitForSeconds(0.5f);
            sbyte currsite = (sbyte)((DeskData.Self.CurrHuSite + 1) % 4);
            foreach (IndexPai pai in left)
            {
                _DeskPai.Self.Fapai(pai.paiIndex);
                _DachuPai.Self.PlayEnd(currsite, pai.paiVal);
                currsite = (sbyte)((currsite + 1) % 4);
                yield return 1;
            }
            Ui_game_Main.Self.ShowNextOrZhanji();
        }

        /// <summary>
        /// Only a ret of 2 shows the draw effect, for 3 s; the wait marker is hidden in every case.
        /// </summary>
        public void G_Huangzhuang(sbyte ret, sbyte ani)
        {
            Ui_game_Main.Self.HideSp_Ting();
            if (ret == 2)
            {
                _EffectHelper.Self.ShowEffect(0, EffectNameIndex.Huang, 3f);
            }
        }

        /// <summary>
        /// Rebuilds the whole table from a snapshot: it clears state, restores room, scores,
        /// dealer, dice and hands, replays operList in order through the same re-show methods, and
        /// then resumes the step in curropt. deskstate and curropt are server codes compared as
        /// numbers.
        /// </summary>
        public void G_Reconnect(reConnectData data)
        {
            G_Init();
            DeskData.Self.IsNeedOpt = data.isneedopt;
            Desk.Self.time = 0;
            bool needPlayIe = false;
            // A deskstate of 37 with curropt 0 is passed to each hand's rebuild.
            if ((data.deskstate == 37) && (data.curropt == 0))
            {
                needPlayIe = true;
            }
            // A first entry of 0 is taken as no exchange, and nothing is added.
            if (data.huanpai_list[0] != 0)
            {
                DeskData.Self.MyHuanpaiValList.AddRange(data.huanpai_list);
            }
            GlobalData.Self.CurrBf_Room.dijin = data.dijin;
            GlobalData.Self.CurrBf_Room.currju = data.currju;
            DeskHelper.Self.IsGameBegin = true;
            Ui_xuelch_uiGameOper.Self.Hide();
            Ui_game_Main.Self.SetJushu();
            Ui_game_Visitor.Self.Show();
            for (sbyte i = 0; i < 4; i++)
            {
                // jiapiao uses the viewer-relative index while scores use seat numbers, the same
                // split as in G_EndJiaPiao and laterPiaofen.
                DeskData.Self.jiapiao[GetIndexBySite(i)] = data.piaoState[i] == 1;
                DeskHelper.Self.SetJifen(i, data.currjifen[i]);
                Ui_xuelch_user.Self.SetPlayersPiao();
            }
            bool handOver = false;
            // A deskstate of 10 or less, or 55 or more, is handled as a finished hand and revealed
            // below; any value between marks all four seats as begun.
            if ((data.deskstate <= 10) || (data.deskstate >= 55))
            {
                handOver = true;
            }
            else
            {
                for (sbyte j = 0; j < 4; j++)
                {
                    DeskHelper.Self.SetReadyState(j, ReadyState.begin);
                }
            }
            DeskHelper.Self.ZhuangSite = data.zhuangsite;
            DeskData.Self.CurrZhuangSite = data.zhuangsite;
            Ui_xuelch_user.Self.SetZhuang();
            DeskData.Self.SaiziArr = data.saizi;
            // The dice value is shown only when a first die is present and above 0.
            if ((DeskData.Self.SaiziArr != null) && (DeskData.Self.SaiziArr[0] > 0))
            {
                Desk.Self.SetSaiZhi(data.saizi[1]);
            }
            _DeskPai.Self.SetSaiziArr(data.zhuangsite, data.saizi);
            DeskData.Self.CantPengArr = data.cantPengArr;
            if ((data.deskstate != 35) && (data.deskstate != 36) && (data.deskstate != 33))
            {
                _DeskPai.Self.Show();
            }
            DeskData.Self.DeskLeftPai = data.leftnum;
            Ui_game_Main.Self.SetLeftNum(data.leftnum);
            // Except for curropt 15 and 13, wall entries 0 to 52 are removed, matching the 53 the
            // deal animation takes.
            if ((data.curropt != 15) && (data.curropt != 13))
            {
                for (sbyte k = 0; k < 53; k++)
                {
                    _DeskPai.Self.Fapai(k);
                }
            }
            Reconnect_oper reoper = null;
            // The last operation in the list sets the light and is given to each hand's rebuild;
            // it stays null for an empty list.
            if (data.operList.Count > 0)
            {
                reoper = data.operList[data.operList.Count - 1];
                Desk.Self.ShowOperLight(reoper.site);
            }
            if (DeskHelper.Self.MySite > -1)
            {
                CurrAiPlayer.ReFapai(data.handsArr[DeskHelper.Self.MySite]);
            }
            for (sbyte l = 0; l < 4; l++)
            {
                _HandsPai.Self.ReFapai(l, data.handsArr[l], reoper, needPlayIe);
            }
            foreach (Reconnect_oper oper in data.operList)
            {
                switch (oper.oper)
                {
                    case _PaiOper.HUANPAI:
                        G_ReHuanpai(oper);
                        break;

                    case _PaiOper.FAPAI_2:
                        G_ReQipai(oper);
                        break;

                    case _PaiOper.CHUPAI:
                    case _PaiOper.PENG:
                    case _PaiOper.MGANG:
                    case _PaiOper.BGANG:
                    case _PaiOper.AGANG:
                    case _PaiOper.PIZIG:
                    case _PaiOper.LAIZIG:
                    case _PaiOper.BUHUA:
                    case _PaiOper.HU:
                    case _PaiOper.CHAHUAZHU:
                        G_ReOper(oper);
                        break;
                }
            }
            sbyte lastQiPai = 0;
            if (DeskHelper.Self.MySite > -1)
            {
                if (_MJHelper.Self.getTingPaiList(CurrAiPlayer.HandsPai).Count > 0)
                {
                    Ui_game_Main.Self.ShowSp_Ting();
                }
                // If the viewer's own draw was the last operation, its value is kept so the option
                // check below sees the drawn pai.
                if ((reoper != null) && (reoper.oper == _PaiOper.FAPAI_2) && (reoper.site == DeskHelper.Self.MySite))
                {
                    lastQiPai = reoper.pai_val;
                }
            }
            if (handOver)
            {
                // The second-to-last operation, if it was a HU whose site equals its hold, gives
                // that seat's self-drawn pai for the reveal; every other seat keeps 0.
                Reconnect_oper prevOper = data.operList.Count > 1 ? data.operList[data.operList.Count - 2] : null;
                sbyte[] zimoPai = new sbyte[4];
                if ((prevOper != null) && (prevOper.oper == _PaiOper.HU) && (prevOper.site == prevOper.hold))
                {
                    zimoPai[prevOper.site] = prevOper.pai_val;
                }
                _HandsPai.Self.SetLeftPai(data.handsArr, zimoPai);
                _DeskPai.Self.SetLeftPai(data.leftArr);
                VelnetraSDK.Self.StartCoroutine(this.Rec_playDaopaiAni(data.leftArr));
            }
            if (data.deskstate == 35)
            {
                G_ReEndJiaPiao(data.piaoState);
            }
            if (DeskHelper.Self.MySite > -1)
            {
                // Resumes the step named by curropt for a seated viewer only. Code 2 reads
                // _PaiArr.CurrDachuPai, which must be non-null when the replay ends on another
                // seat's discard.
                switch (data.curropt)
                {
                    case 0:
                        return;

                    case 1:
                        if (DeskData.Self.IsNeedOpt == 0)
                        {
                            CurrAiPlayer.CheckOperSelf(lastQiPai);
                            Ui_xuelch_uiGameOper.Self.ShowOper(15);
                            _HandsPai.Self.OpenEvents(true);
                        }
                        return;

                    case 2:
                        CurrAiPlayer.CheckOperOther(_PaiArr.CurrDachuPai.PaiVal);
                        Ui_xuelch_uiGameOper.Self.ShowOper(0);
                        _HandsPai.Self.OpenEvents(true);
                        return;

                    case 10:
                       GameMsg.Self.SendMsg_4_10();
                        return;

                    case 13:
                         GameMsg.Self.SendMsg_4_13();
                        return;

                    case 15:
                        G_BeginJiaPiao();
                        return;

                    case 16:
                        G_BeginHuanpai();
                        return;

                    case 17:
                        GameMsg.Self.SendMsg_4_17();
                        return;

                    // Code 60 offers the next-round button only when the viewer is not already
                    // ready.
                    case 60:
                        if (DeskHelper.Self.PlayerArr[DeskHelper.Self.MySite].readyState != ReadyState.ready)
                        {
                            Ui_game_Main.Self.ShowNextBeginBtn();
                        }
                        return;
                }
            }
        }

        /// <summary>
        /// The reconnect form of playDaopaiAni: hands are laid down and the wall pai spread in one
        /// frame, starting after the winner, then after 0.5 s the next-round or record button
        /// appears.
        /// </summary>
        private IEnumerator Rec_playDaopaiAni(List<IndexPai> left)
        {
            for (sbyte i = 0; i < 4; i++)
            {
                _HandsPai.Self.PlayEnd(i, false);
            }
            sbyte currsite = (sbyte)((DeskData.Self.CurrHuSite + 1) % 4);
            foreach (IndexPai pai in left)
            {
                _DeskPai.Self.Fapai(pai.paiIndex);
                _DachuPai.Self.PlayEnd(currsite, pai.paiVal);
                currsite = (sbyte)((currsite + 1) % 4);
            }
            yield return new WaitForSeconds(0.5f);
            Ui_game_Main.Self.ShowNextOrZhanji();
        }

        /// <summary>
        /// Replays a draw: CurrOper is set to CTING, not to the draw, and the pai leaves the wall
        /// unless the operation is DAPAI_FIR.
        /// </summary>
        public void G_ReQipai(Reconnect_oper reoper)
        {
            DeskData.Self.CurrPlayerSite = reoper.site;
            DeskData.Self.CurrOper = _PaiOper.CTING;
            if (_PaiArr.CurrDachuPai != null)
            {
                _PaiArr.CurrDachuPai = null;
            }
            if (reoper.oper != _PaiOper.DAPAI_FIR)
            {
                _DeskPai.Self.Fapai(reoper.pai_index);
            }
            DeskData.Self.CurrPaiVal = reoper.pai_val;
        }

        /// <summary>
        /// Replays one operation into the views and the hand model. Peng and exposed gang also hide
        /// the current discard; BGANG and AGANG don't.
        /// </summary>
        public void G_ReOper(Reconnect_oper reoper)
        {
            DeskData.Self.CurrPlayerSite = reoper.site;
            DeskData.Self.CurrOper = reoper.oper;
            DeskData.Self.CurrPaiVal = reoper.pai_val;
            switch (reoper.oper)
            {
                case _PaiOper.CHUPAI:
                 _DachuPai.Self.ReShowOper(reoper.site, reoper.pai_val, reoper.oper);
                    CurrAiPlayer.ReUpdateHandsPai(reoper);
                    break;

                case _PaiOper.PENG:
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                  _CpgPai.Self.ReShowOper(reoper.site, reoper.pai_val, reoper.oper, reoper.hold);
                    if (reoper.oper != _PaiOper.BGANG && reoper.oper != _PaiOper.AGANG)
                    {
                        _DachuPai.Self.Hide(true);
                    }
                    CurrAiPlayer.ReUpdateHandsPai(reoper);
                    break;

                // A win restores the win display and clears colours, then sets HuStateArray for
                // the winner, so auto-play in ontimedo resumes after reconnecting.
                case _PaiOper.HU:
                   
                    DeskData.Self.CurrHuSite = reoper.site;
                    _PaiArr.ReColor();
                    _PaiArr.UnLockColor();
                    _EffectHelper.Self.HideCurrDachu();
                    _BuhuaPai.Self.ReHupaiAni(DeskData.Self, reoper.hold);
                    _DachuPai.Self.Hide(false);
                    CurrAiPlayer.ReUpdateHandsPai(reoper);
                    _HandsPai.Self.ReHupaiAni(DeskData.Self);
                    DeskData.Self.HuStateArray[DeskData.Self.CurrHuSite] = true;
                    break;

                case _PaiOper.CHAHUAZHU:
                    _HandsPai.Self.ReOperChaHZ();
                    break;
            }
        }

        /// <summary>
        /// Resets the timer to 0 before sending the chosen exchange pai.
        /// </summary>
        public void G_SendMyHuanpai(List<sbyte> haveselect)
        {
            Desk.Self.time = 0;
            GameMsg.Self.SendMsg_4_16(haveselect);
        }

        public int getleftnum()
        {
            return DeskData.Self.DeskLeftPai;
        }
    }
}
