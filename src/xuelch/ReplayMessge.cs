/*
 * Replays one recorded round of a four-seat game. Replayer decodes the stored bytes for a record
 * id and round index into a ReplayData, then BeginReplay resets the table and UI and starts the
 * run coroutine on ReplaySDK. run is a frame-driven state machine over currRunState: each state
 * sets Locked, fires one step, and that step's coroutine sets the next state once its animations
 * and waits finish, so steps play one after another. The flow goes through jiapiao, the deal of
 * the first 53 operations, the remaining operations one per step, then daopai and end; after the
 * last settlement row, CHAHUAZHU goes straight to end. Settlement rows are queued in DeskData and
 * drained by laterPiaofen. Pausing stops run from starting new steps, but coroutines already
 * started keep playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace xuelch
{
    public class ReplayMessge : IGameReplay 
    {
        /// <summary>
        /// Current step of the run state machine; Locked means a step's coroutine is still playing
        /// and will set the next state itself.
        /// </summary>
        private runStata currRunState;
        /// <summary>
        /// Index of the next entry of replayData.operList to play; set to 53 after the deal, since
        /// entries 0 to 52 are the dealt tiles.
        /// </summary>
        private int currOperIdx;
        /// <summary>
        /// Players of the record indexed by seat, filled in BeginReplay; used for each seat's tsex
        /// when playing operation sounds and for score refreshes.
        /// </summary>
        private user_Record[] tmpUserArr = null;

        public ReplayData replayData = null;
        public BF_Record currbf_Record = null;
        public string currBfid = string.Empty;
        public int currju;

        #region 开始
        /// <summary>
        /// Loads round callcurrju of the record callBfid from GlobalData, decodes it and starts
        /// playback. The record must exist in CurrRecordArr and hold that round in replayData,
        /// otherwise the lookups throw.
        /// </summary>
        public void Replayer(string callBfid, int callcurrju)
        {
            ReplaySDK.Self.gameObject.SetActive(true);
            currBfid = callBfid;
            currju = callcurrju;
            currbf_Record = GlobalData.Self.CurrRecordArr.arr[callBfid];
            byte[] recordBytes = GlobalData.Self.CurrRecordArr.arr[callBfid].replayData[callcurrju];

            MessageDate data = new MessageDate();
            data.InitMessageHead(1, 1, 4096, 0, 0);

            // The fields below are read strictly in the order they were written; adding, removing
            // or reordering a read shifts every later field.
            data.WriteDate(recordBytes);
            replayData = new ReplayData();

            //时间

            data.ReadInt64();
            //opercode
            data.ReadInt16();
            // The leading Int64 and Int16 are read only to move past them. end_type decides the
            // effect shown in the end state: 2 and 3 show an effect, 1 shows none.
            replayData.end_type = data.ReadSByte();
            replayData.maxJu = data.ReadSByte();

            for (int i = 0; i < 4; i++)
            {
                replayData.saizi[i] = data.ReadSByte();

            }
            replayData.zhuangsite = data.ReadSByte();
            for (int i = 0; i < 4; i++)
            {
                replayData.beginjifen[i] = data.ReadInt32();
            }
            for (int i = 0; i < 4; i++)
            {
                replayData.endjifen[i] = data.ReadInt32();
            }

            for (int i = 0; i < 4; i++)
            {
                replayData.piaostate[i] = data.ReadSByte();
            }

            // Each seat gets exactly three tiles in both exchange lists, matching the three tile
            // slots in Ui_xuelch_HuanPai.
            for (int i = 0; i < 4; i++)
            {
                replayData.huanzouPailist[i] = new List<sbyte>();
                for (int j = 0; j < 3; j++)
                {
                    replayData.huanzouPailist[i].Add(data.ReadSByte());
                }
            }
            for (int i = 0; i < 4; i++)
            {
                replayData.huanhuiPailist[i] = new List<sbyte>();
                for (int j = 0; j < 3; j++)
                {
                    replayData.huanhuiPailist[i].Add(data.ReadSByte());
                }
            }

            replayData.huanpaiopt = data.ReadSByte();

            // Each operation is five consecutive values, read in the order of Reconnect_oper's
            // constructor arguments, because C# evaluates arguments left to right; the second
            // value is unsigned and the others are signed.
            short opercount = data.ReadInt16();
            for (int i = 0; i < opercount; i++)
            {
                replayData.operList.Add(new Reconnect_oper(data.ReadSByte(), data.ReadByte(), data.ReadSByte(), data.ReadSByte(), data.ReadSByte()));
            }
            short leftcount = data.ReadInt16();

            for (int i = 0; i < leftcount; i++)
            {
                // Leftover wall tiles keep a seat of -1; only their value and desk index are used
                // when they are turned over in playDaopaiAni.
                replayData.leftArr.Add(new IndexPai(-1, data.ReadSByte(), data.ReadInt16()));
            }

            // suanfenIdx is the number of settlement rows. For each of seats 0 to 3, a row holds a
            // seat byte that is read and dropped, the score change, and an index into huNames.
            replayData.suanfenIdx = data.ReadSByte();
            for (int i = 0; i < replayData.suanfenIdx; i++)
            {
                int[] changelist = new int[4];
                int[] strlist = new int[4];
                for (int j = 0; j < 4; j++)
                {
                    sbyte sit = data.ReadSByte();
                    changelist[j] = data.ReadInt32();
                    strlist[j] = data.ReadInt32();
                }
                replayData.changefenArr.Add(changelist);
                replayData.huStr.Add(strlist);
            }
            // currdefen now refers to the same array as beginjifen, so the running totals Piaofen
            // adds up are also written into replayData.beginjifen.
            currdefen = replayData.beginjifen;
            BeginReplay();
        }

        /// <summary>
        /// Switches the game into replay mode, prepares the table and UI from the recording's point
        /// of view, and starts run. Must follow Replayer, which fills currbf_Record and replayData.
        /// </summary>
        public void BeginReplay()
        {
            GlobalData.Self.IsReplay = true;

            Ui_hall_JoinRoom.StaticHide();
            Ui_hall_main.StaticHide();
            Ui_hall_Record.StaticHide();
            Ui_hall_RecordDetails.StaticHide();

            _EffectHelper.Init();
            DeskHelper.Self.Init();

            Ui_game_Replaypause.Self.Show();
            // The local user's uid must be a key of the record's users; that user's seat becomes
            // MySite, and the table is rotated to it.
            DeskHelper.Self.MySite = currbf_Record.uarr[GlobalData.Self.LoginUserInfo.uid.ToString()].site;
            GameSDK.Self.G_Init();
            GameSDK.Self.DeskRotate(DeskHelper.Self.MySite, false);//最后执行

            //背景声音
            SoundHelper.Self.CurrSoundValBack = 0.2f;
            SoundHelper.Self.SmoothBackSound(1, 1);

            //初始化UI

            //主界面
            Ui_game_Main.Self.ShowReplay(currbf_Record, currju, replayData.maxJu);

            //initplayer
            tmpUserArr = new user_Record[4];
            // Each user's site must be 0 to 3; a seat with no user stays null in tmpUserArr.
            foreach (user_Record user in (currbf_Record.uarr).Values)
            {
                tmpUserArr[user.site] = user;
            }

            Ui_xuelch_user.Self.ShowReplay(tmpUserArr, replayData.zhuangsite, replayData.beginjifen);

            if (replayData.operList.Count == 0) //直接到结算
            {
                currRunState = runStata.end;
            }
            else
            {
                currRunState = runStata.xuanpiao;
            }
            // The coroutine runs on ReplaySDK, which Replayer activated; run keeps looping until
            // IsReplay is turned off.
            ReplaySDK.Self.StartCoroutine(run());
        }
        #endregion

        #region run
        /// <summary>
        /// Polls once per frame: yield return 1 waits one frame, since Unity treats any yielded
        /// value that isn't a yield instruction that way.
        /// </summary>
        System.Collections.IEnumerator run()
        {
            while (GlobalData.Self.IsReplay)
            {
                // While paused, no new step starts; coroutines already started keep playing.
                while (Ui_game_Replaypause.Self.isPause)
                {
                    yield return 1;
                }
                switch (currRunState)
                {
                    case runStata.Locked:
                        break;
                    case runStata.xuanpiao:
                        // Setting Locked before starting a step keeps later frames from starting
                        // it again; the step's coroutine sets the following state.
                        currRunState = runStata.Locked;
                        //加飘
                        Replay_Jiapiao();
                        break;
                    case runStata.fapai:
                        currRunState = runStata.Locked;
                        //发牌
                        Replay_Fapai();
                        break;
                    case runStata.oper:
                        currRunState = runStata.Locked;
                        // Replay_oper may set currRunState back to oper synchronously (ZHAHU,
                        // CHAHUAZHU). That overrides the Locked set above, so the next operation
                        // plays one frame later.
                        if (currOperIdx < replayData.operList.Count)//播放操作
                        {
                            Replay_oper(replayData.operList[currOperIdx]);
                            currOperIdx++;
                        }
                        else
                        {
                            // Once every operation has played, the final hand reveal follows.
                            currRunState = runStata.daopai;
                        }

                        break;
                    case runStata.daopai:
                        currRunState = runStata.Locked;
                        ReplaySDK.Self.StartCoroutine(playDaopaiAni());
                        break;
                    case runStata.end:
                        // end sets Locked and nothing here leaves that state, so the loop idles
                        // each frame until IsReplay becomes false.
                        currRunState = runStata.Locked;
                        if (replayData.end_type == 1)
                        {
                        }
                        else if (replayData.end_type == 2)
                        {
                            _EffectHelper.Self.ReplayShowEffect(0, EffectNameIndex.Huang, 3f);
                        }
                        else if (replayData.end_type == 3)
                        {
                            _EffectHelper.Self.ReplayShowEffect(0, EffectNameIndex.liu, 3f);
                        }
                        break;

                }
                yield return 1;
            }
        }
        #endregion

        #region 加飘

        /// <summary>
        /// 回放的加飘
        /// </summary>
        public void Replay_Jiapiao()
        {
            ReplaySDK.Self.StartCoroutine(replay_Jiapiao());
        }

        /// <summary>
        /// For each seat, stores whether its piaostate is 1 at the table index GetIndexBySite gives
        /// for that seat, then moves on to the deal after two seconds.
        /// </summary>
        IEnumerator replay_Jiapiao()
        {
            for (sbyte i = 0; i < 4; i++)
            {
                DeskData.Self.jiapiao[GameSDK.Self.GetIndexBySite(i)] = replayData.piaostate[i] == 1;
            }
            Ui_xuelch_user.Self.SetPlayersPiao();
            yield return new WaitForSeconds(2f);
            currRunState = runStata.fapai;
        }

        #endregion

        #region 发牌

        /// <summary>
        /// 回放的发牌
        /// 
        /// </summary>
        public void Replay_Fapai()
        {
            // Entries 0 to 52 of operList are the dealt tiles (four seats times 13, plus one), so
            // operList must hold at least 53 entries.
            List<IndexPai> paiArr = new List<IndexPai>();
            for (int i = 0; i < 53; i++)
            {
                sbyte playerSite = replayData.operList[i].site;
                sbyte paiVal = replayData.operList[i].pai_val;
                short paiIndex = replayData.operList[i].pai_index;
                paiArr.Add(new IndexPai(playerSite, paiVal, paiIndex));
            }
            _DeskPai.Self.SetSaiziArr(replayData.zhuangsite, replayData.saizi);
            _HandsPai.Self.Replay_SetPlayerHandsPai(replayData.zhuangsite, paiArr);
            ReplaySDK.Self.StartCoroutine(playFapaiAni(paiArr));
        }

        /// <summary>
        /// Animates the deal in seat order starting at zhuangsite, taking tiles from paiArr in
        /// order, then chooses between playing operations and ending.
        /// </summary>
        IEnumerator playFapaiAni(List<IndexPai> paiArr )
        {
            float aniDeltaTime = 0.1f;

            yield return new WaitForSeconds(1f);

            Desk.Self.deskAni.Play();

            SoundHelper.Self.PlaySound("begin", 3, 1, 1.5f);
            yield return new WaitForSeconds(0.5f);
            _DeskPai.Self.Show();
            Desk.Self.HideGlass();
            yield return new WaitForSeconds(1.5f);
            //色子动作
            Desk.Self.ReplayPlaySaizi(replayData.saizi[0], replayData.saizi[1], 1.3f);
            yield return new WaitForSeconds(2f);
            short nowPaiIdx = 0;

            sbyte nowPlayerIndex = replayData.zhuangsite;
            // Three rounds of four tiles per seat deal paiArr[0] to paiArr[47]. Each round's tiles
            // go to hand slots round*4+1 onward; for example, round 2 fills slots 9 to 12. After
            // 12 turns nowPlayerIndex is back at zhuangsite.
            for (int round = 0; round < 3; round++)
            {
                for (sbyte i = 0; i < 4; i++)
                {
                    for (int fapaiNum = 0; fapaiNum < 4;fapaiNum++ )
                    {
                        _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
                        
                        nowPaiIdx++;
                    }
                    _HandsPai.Self.RePlay_Fapai(nowPlayerIndex, round * 4 + 1, 4);
                    nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % 4);
                    yield return new WaitForSeconds(aniDeltaTime);
                }
            }

            // paiArr[48] goes to slot 13 of its own seat and paiArr[52] to slot 0 of its seat.
            // Then paiArr[49] to paiArr[51] go, one each, to slot 13 of the three seats after
            // zhuangsite.
            _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
            _DeskPai.Self.Fapai(paiArr[nowPaiIdx + 4].paiIndex);
            _HandsPai.Self.RePlay_Fapai(paiArr[nowPaiIdx].playerSite, 13, 1);
            _HandsPai.Self.RePlay_Fapai(paiArr[nowPaiIdx + 4].playerSite, 0, 1);
           
            nowPaiIdx++;
            nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % 4);
            yield return new WaitForSeconds(aniDeltaTime);
            for (int i = 0; i < 3;i++ )
            {
                _DeskPai.Self.Fapai(paiArr[nowPaiIdx].paiIndex);
                nowPaiIdx++;
                
                //发牌
                _HandsPai.Self.RePlay_Fapai(nowPlayerIndex, 13, 1);
                nowPlayerIndex = (sbyte)((nowPlayerIndex + 1) % 4);
                yield return new WaitForSeconds(aniDeltaTime);
            }
            yield return new WaitForSeconds(1f);
            Desk.Self.ShowGlass();


            for (sbyte sitei = 0; sitei < 4; sitei++)
            {
                //手牌展示
                _HandsPai.Self.RePlay_SortHandsPai(sitei , false);
            }
            yield return new WaitForSeconds(1f);

            //开始游戏
            currOperIdx = 53;
            // Operations resume at index 53, after the deal; a list of fewer than 59 entries skips
            // straight to the end state.
            if (replayData.operList.Count >= 59)
            {
                currRunState = runStata.oper;
            }
            else
            {
                currRunState = runStata.end;
            }
        }

        #endregion

        #region 操作

        /// <summary>
        /// 回放的操作
        /// </summary>
        public void Replay_oper(Reconnect_oper tmpoper)
        {
            // FAPAI_2 entries are drawn tiles; they go through G_Qipai, which plays no operation
            // sound.
            if (tmpoper.oper == _PaiOper.FAPAI_2)
            {
                G_Qipai(tmpoper);
                return;
            }
            DeskData.Self.CurrPaiVal = tmpoper.pai_val;
            Desk.Self.ShowOperLight(tmpoper.site);
            Ui_xuelch_user.Self.ShowOperLight(tmpoper.site);

            // The sound uses the acting seat's tsex, so tmpUserArr must hold a user for that seat.
            _SoundHelper.Self.Replay_PlayOper(tmpUserArr[tmpoper.site].tsex,tmpoper.oper, tmpoper.pai_val);
            // Each case either starts a coroutine that sets currRunState to oper when done, or
            // sets it here. Any new case must do one of these, or run stays Locked.
            switch (tmpoper.oper)
            {
                case _PaiOper.HUANPAI:
                    G_HuanPaiSetpai(tmpoper.site, tmpoper.hold);
                    break;
                case _PaiOper.CHUPAI:
                    ReplaySDK.Self.StartCoroutine(playDapaiAni(tmpoper.site, tmpoper.pai_val));
                    break;
                case _PaiOper.PENG:
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                    ReplaySDK.Self.StartCoroutine(playOperAni(tmpoper.site,tmpoper.oper, tmpoper.pai_val));
                    break;
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                    ReplaySDK.Self.StartCoroutine(playLzgangAni(tmpoper.site, tmpoper.oper, tmpoper.pai_val));
                    break;
                case _PaiOper.HU:
                    ReplaySDK.Self.StartCoroutine(Replay_playHupaiAni(tmpoper.site,tmpoper.pai_val,tmpoper.hold));
                    break;
                case _PaiOper.ZHAHU:
                    _PaiArr.ReColor();
                    currRunState = runStata.oper;
                    break;
                case _PaiOper.SUANFEN:
                    // For SUANFEN, hold carries the settlement row index and pai_index carries how
                    // many rows are combined into one display.
                    Piaofen(tmpoper.hold, tmpoper.pai_index);
                    break;
                case _PaiOper.CHAHUAZHU:
                    currRunState = runStata.oper;
                    break;
                default:
                    break;

            }
        }


        #region 换牌start

        /// <summary>
        /// 结算换牌
        /// </summary>
        /// <param name="playersite"></param>
        /// <param name="hold"></param>
        public void G_HuanPaiSetpai(sbyte playersite, sbyte hold)
        {
            // hold 0 shows the acting seat's three chosen tiles, and a positive hold plays the
            // exchange for all seats; a negative hold starts nothing.
            if (hold == 0)
            {
                //自己选牌换牌
                ReplaySDK.Self.StartCoroutine(setHuanpaiAni(playersite,hold));
            }

            if (hold > 0)
            {
                ReplaySDK.Self.StartCoroutine(playerHuanPaiAni());
            }
        }

        IEnumerator setHuanpaiAni(sbyte playersite , sbyte hold)
        {
            _HandsPai.Self.Replay_DecideHuanpai(playersite, replayData.huanzouPailist[playersite]);
            _HuanPai.Self.Replay_ShowDecideHuanpai(playersite, replayData.huanzouPailist[playersite]);
            yield return new WaitForSeconds(1f);
            currRunState = runStata.oper;
        }

        /// <summary>
        /// 换牌
        /// </summary>
        private IEnumerator playerHuanPaiAni()
        {
            Desk.Self.HideTime();
            Desk.Self.HideGlass();
            // Rolls with saizi[1] alone, then plays the exchange in direction huanpaiopt and gives
            // each seat its huanhuiPailist tiles.
            Desk.Self.ReplayPlaySaizi(replayData.saizi[1], 0, 1.3f);
            yield return new WaitForSeconds(2f);

            ReplaySDK.Self.StartCoroutine(_HuanPai.Self.Replay_PlayEndHuanpaiAni(replayData.huanpaiopt));
            //换牌
            _HandsPai.Self.Replay_EndHuanpai(replayData.huanhuiPailist);

            yield return new WaitForSeconds(2f);
            Ui_xuelch_HuanPai.Self.SetHuanpaiFlag(replayData.huanpaiopt);
            Ui_xuelch_HuanPai.Self.ShowHuanpaiInfoRoot();
            // The info panel shows the tiles received by MySite.
            Ui_xuelch_HuanPai.Self.Replay_SetHuanpaiValArr(replayData.huanhuiPailist[DeskHelper.Self.MySite]);

            //排序
            for (sbyte pidx = 0; pidx < 4; pidx++)
            {
                _HandsPai.Self.SortHandsPai(pidx, true);
            }

            yield return new WaitForSeconds(2f);
            currRunState = runStata.oper;
        }


        #endregion

     
        #region 打牌


        /// <summary>
        /// 打牌动作
        /// </summary>
        public IEnumerator playDapaiAni(sbyte playerSite, sbyte val)
        {
            DeskData.Self.CurrPaiVal = val;
            _HandsPai.Self.Replay_Chupai(playerSite, val);
            _DachuPai.Self.Replay_Chupai(playerSite, val);
            yield return new WaitForSeconds(0.1f);
            // A seat that has already won (HuStateArray set in Replay_playHupaiAni) sorts its hand
            // with false; all other seats sort with true.
            if (!DeskData.Self.HuStateArray[playerSite])
            {
                _HandsPai.Self.RePlay_SortHandsPai(playerSite, true);
            }
            else
            {
                _HandsPai.Self.RePlay_SortHandsPai(playerSite, false);
            }
            yield return new WaitForSeconds(2f);
            //下一个操作
            currRunState = runStata.oper;

        }
        #endregion

        #region 操作动作

        /// <summary>
        /// 碰
        /// </summary>
        /// <returns></returns>
        private IEnumerator playOperAni(sbyte playerSite, _PaiOper oper, sbyte pai)
        {
            _EffectHelper.Self.ReplayShowOperEffect(playerSite, oper);
            _HandsPai.Self.RePlay_HideOperPai(playerSite, oper, pai);
            _CpgPai.Self.ShowOper(playerSite,oper, pai, true);
            _HandsPai.Self.RePlay_SortHandsPai(playerSite, false);
            // BGANG leaves the discard display as it is; every other operation hides it, passing
            // false only for HU.
            if(oper != _PaiOper.BGANG )
            {
                if( oper == _PaiOper.HU )
                {
                    _DachuPai.Self.Hide( false );
                }
                else
                {
                    _DachuPai.Self.Hide( true );
                }
            }
            yield return new WaitForSeconds(1f);
            currRunState = runStata.oper;
        }


        /// <summary>
        /// 回放的胡牌动画
        /// </summary>
        private IEnumerator Replay_playHupaiAni(sbyte playersite, sbyte paival, sbyte from)
        {
            _HandsPai.Self.Replay_HupaiAni(playersite);
            _BuhuaPai.Self.Replay_ShowOper(playersite, paival, from);
            _DachuPai.Self.Hide(false);
            _PaiArr.ReColor();
            _PaiArr.UnLockColor();
            _EffectHelper.Self.HideCurrDachu();
            // Recording the win changes how this seat's later discards sort in playDapaiAni.
            DeskData.Self.HuStateArray[playersite] = true;
            if (playersite == DeskHelper.Self.MySite)
            {
                _HandsPai.Self.OpenEvents(false);
            }
            yield return 1;
            _HandsPai.Self.SortHandsPai(playersite, false);
            yield return new WaitForSeconds(1f);
            currRunState = runStata.oper;
        }


        /// <summary>
        ///赖子杠
        /// </summary>
        /// <returns></returns>
        private IEnumerator playLzgangAni(sbyte playerSite, _PaiOper oper, sbyte pai)
        {
            // Only hides the affected tiles and re-sorts the hand; no effect or meld is shown,
            // unlike playOperAni.
            _HandsPai.Self.RePlay_HideOperPai(playerSite, oper, pai);
            _HandsPai.Self.RePlay_SortHandsPai(playerSite, false);
            yield return new WaitForSeconds(1f);
            currRunState = runStata.oper;
        }
        #endregion


        #region 起牌

        /// <summary>
        /// Handles a drawn tile: clears the current discard, highlights the seat and animates the
        /// draw.
        /// </summary>
        public void G_Qipai(Reconnect_oper tmpoper)
        {
            DeskData.Self.CurrPaiVal = tmpoper.pai_val;
            Desk.Self.ShowOperLight(tmpoper.site);
            Ui_xuelch_user.Self.ShowOperLight(tmpoper.site);
            _PaiArr.CurrDachuPai = null;
            ReplaySDK.Self.StartCoroutine(playQipaiAni(tmpoper.site, tmpoper.oper, tmpoper.pai_val, tmpoper.pai_index));

        }

        IEnumerator playQipaiAni(sbyte playerSite, _PaiOper oper, sbyte pai, short paiidx)
        {
            // Both branches take tile paiidx from the desk and add pai to the seat's hand; any
            // other operation only waits before moving on.
            if (oper == _PaiOper.FAPAI_2)
            {
                _DeskPai.Self.Fapai(paiidx);
                _HandsPai.Self.RePlay_Qipai(playerSite, oper, pai);
            }
            else if (oper == _PaiOper.MGANG || oper == _PaiOper.BGANG || oper == _PaiOper.AGANG)
            {
                _DeskPai.Self.Fapai(paiidx);
                _HandsPai.Self.RePlay_Qipai(playerSite, oper, pai);
            }
            yield return new WaitForSeconds(1f);
            currRunState = runStata.oper;
        }
        #endregion

        #region 倒牌

        /// <summary>
        /// 倒牌动画
        /// </summary>
        /// <returns></returns>
        private IEnumerator playDaopaiAni()
        {
            yield return new WaitForSeconds(0.5f);
            // The winning seat is revealed first with true, and the others follow half a second
            // later with false. With no winner (-1), every seat gets false.
            if (DeskData.Self.CurrHuSite > -1)
            {
                _HandsPai.Self.Repaly_PlayEnd(DeskData.Self.CurrHuSite, true);
            }
            yield return new WaitForSeconds(0.5f);
            for (sbyte sitei = 0; sitei < 4; sitei++)
            {
                if (sitei != DeskData.Self.CurrHuSite)
                {
                    _HandsPai.Self.Repaly_PlayEnd(sitei, false);
                }
            }

            yield return new WaitForSeconds(0.5f);
            // Leftover tiles are turned over one per frame, going round the table from the seat
            // after CurrHuSite. For example, CurrHuSite 2 gives seats 3, 0, 1, 2 and so on, and
            // with -1 the first seat is (-1+1)%4 = 0.
            sbyte currsite = (sbyte)((DeskData.Self.CurrHuSite + 1) % 4);

            foreach (IndexPai pai in replayData.leftArr)
            {
                _DeskPai.Self.Fapai(pai.paiIndex);

                _DachuPai.Self.PlayEnd(currsite, pai.paiVal);
                currsite = (sbyte)((currsite + 1) % 4);
                yield return 1;
            }

            yield return new WaitForSeconds(1f);
            //算分
            currRunState = runStata.end;
        }

        #region piaofen
        /// <summary>
        /// Index 0 is empty; each huStr row picks names from this array, so its values must be 0 to
        /// 4.
        /// </summary>
        string[] huNames = new string[] { string.Empty, "屁胡", "碰碰胡", "清一色", "清碰" };
        /// <summary>
        /// Running score per seat; Replayer points it at beginjifen before any settlement.
        /// </summary>
        int[] currdefen = new int[4];

        /// <summary>
        /// Adds settlement row piaofenIdx to the running totals and builds a display entry of new
        /// totals, changes and names. For example, totals [100,100,100,100] with changes [-8,8,0,0]
        /// give defen [92,108,100,100].
        /// </summary>
        private void Piaofen(sbyte piaofenIdx, short maybeHuNum)
        {
            suanfenData tmpdata = new suanfenData();
            int[] changes = replayData.changefenArr[piaofenIdx];
            int[] strarr = replayData.huStr[piaofenIdx];
            for (int j = 0; j < 4; j++)
            {
                currdefen[j] += changes[j];
                tmpdata.defen[j] = currdefen[j];
                tmpdata.change[j] = changes[j];
                tmpdata.strName[j] = huNames[strarr[j]];
            }

            G_Piaofen(tmpdata, (sbyte)maybeHuNum, piaofenIdx);
        }


        /// <summary>
        /// When maybeHuNum is above 1, that many consecutive calls are merged into
        /// replay_currpiaoData before queuing: changes are summed, names appended, and defen is
        /// taken from the last call. With maybeHuNum 2, the first call only accumulates (piaonum
        /// 1), and the second sets defen, queues the sum and resets. Otherwise the entry is queued
        /// as it is.
        /// </summary>
        public void G_Piaofen(suanfenData data, sbyte maybeHuNum, sbyte piaofenIdx)
        {
            if (maybeHuNum > 1)
            {
                DeskData.Self.replay_piaonum++;
                for (int i = 0; i < 4; i++)
                {
                    if (DeskData.Self.replay_piaonum == maybeHuNum)
                    {
                        DeskData.Self.replay_currpiaoData.defen[i] = data.defen[i];
                    }
                    DeskData.Self.replay_currpiaoData.change[i] += data.change[i];
                    DeskData.Self.replay_currpiaoData.strName[i] += data.strName[i];
                }
                if (DeskData.Self.replay_piaonum == maybeHuNum)
                {
                    DeskData.Self.replay_piaolist.Add(DeskData.Self.replay_currpiaoData);
                    DeskData.Self.replay_piaonum = 0;
                    DeskData.Self.replay_currpiaoData = new suanfenData();
                }
            }
            else
            {
                DeskData.Self.replay_piaolist.Add(data);
            }
            playPiao(piaofenIdx);
        }

        /// <summary>
        /// Starts a drain only if none is running; a drain already running picks up newly queued
        /// entries itself.
        /// </summary>
        private void playPiao(sbyte piaofenIdx)
        {
            if (!DeskData.Self.replay_ispiaoIng)
            {
                VelnetraSDK.Self.StartCoroutine(laterPiaofen(piaofenIdx));
            }
        }

        /// <summary>
        /// Shows queued entries oldest first, three seconds each, refreshing every seat's score and
        /// popping a note for each seat whose change isn't zero. The flag keeps a second drain from
        /// starting meanwhile.
        /// </summary>
        IEnumerator laterPiaofen(sbyte piaofenIdx)
        {
            DeskData.Self.replay_ispiaoIng = true;
            while (DeskData.Self.replay_piaolist.Count > 0)
            {
                SoundHelper.Self.PlaySound("getcoin2", 3, 1, 1.5f);
                Ui_xuelch_user.Self.ShowReplay(tmpUserArr,replayData.zhuangsite, DeskData.Self.replay_piaolist[0].defen);
                for (sbyte sit = 0; sit < 4; sit++)
                {
                    if (DeskData.Self.replay_piaolist[0].change[sit] != 0)
                    {
                        Ui_xuelch_user.Self.ShowPiaofen(sit, DeskData.Self.replay_piaolist[0].change[sit], DeskData.Self.replay_piaolist[0].strName[sit]);
                    }
                }

                DeskData.Self.replay_piaolist.RemoveAt(0);
                yield return new WaitForSeconds(3f);
            }
            DeskData.Self.replay_ispiaoIng = false;
            // Replay continues while settlement rows or operations remain; the check uses the
            // index passed to the call that started this drain. Otherwise every hand is revealed
            // and the replay ends.
            if (piaofenIdx < replayData.suanfenIdx - 1 || currOperIdx < replayData.operList.Count)
            {
                currRunState = runStata.oper;
            }
            else
            {
                CHAHUAZHU();
            }
        }

        /// <summary>
        /// Reveals all four hands with true and moves to the end state without going through
        /// daopai.
        /// </summary>
        private void CHAHUAZHU()
        {
            for (sbyte sitei = 0; sitei < 4; sitei++)
            {
                _HandsPai.Self.Repaly_PlayEnd(sitei, true);
            }

            currRunState = runStata.end;
        }

        #endregion
        #endregion
        #endregion

    }

    /// <summary>
    /// One decoded round; each array member has four slots, one per seat.
    /// </summary>
    public class ReplayData
    {
        public sbyte end_type;
        public sbyte[] saizi = new sbyte[4];
        public int[] beginjifen = new int[4];
        public int[] endjifen = new int[4];
        /// <summary>
        /// Stays -1 until Replayer reads the dealer seat.
        /// </summary>
        public sbyte zhuangsite = -1;
        public List<sbyte>[] handsArr = new List<sbyte>[4];
        /// <summary>
        /// One score-change row per settlement, paired by index with huStr.
        /// </summary>
        public List<int[]> changefenArr = new List<int[]>();
        public List<Reconnect_oper> operList = new List<Reconnect_oper>();
        public List<IndexPai> leftArr = new List<IndexPai>();
        public sbyte[] piaostate = new sbyte[4];
        public List<sbyte>[] huanzouPailist = new List<sbyte>[4];
        public List<sbyte>[] huanhuiPailist = new List<sbyte>[4];
        public sbyte huanpaiopt = 0;
        public sbyte maxJu=0;
        public List<int[]> huStr = new List<int[]>();
        /// <summary>
        /// Number of settlement rows; stays -1 until read.
        /// </summary>
        public sbyte suanfenIdx = -1;
    }
}
