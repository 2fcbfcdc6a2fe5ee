/*
 * Encodes and decodes the game messages whose main command is 4. Incoming messages enter through
 * DealMsg_4_x, which picks a private handler by sub-command. Each handler reads fields in the
 * exact order the sender wrote them and passes the results to DeskHelper, DeskData, GameSDK or the
 * UI singletons. Most SendMsg methods build a fresh MessageDate with head (4, sub-command), write
 * the local seat from DeskHelper.Self.MySite, then the payload, and hand it to
 * MessageManage.SendGameMessage. Reconnect data is split over two messages: 4_60 stores its bytes
 * in CurrMsg_4_60, and 4_61 appends the rest and parses the whole, so 4_60 must arrive first.
 */
using System.Collections.Generic;

namespace xuelch
{
    public class GameMsg: IGameMsg
    {
        public GameMsg()
        {
        }
        /// <summary>
        /// Created on the first read of Self; later reads return the same object.
        /// </summary>
        static GameMsg self = null;
        public static GameMsg Self
        {
            get
            {
                if (self == null)
                {
                    self = new GameMsg();
                }
                return self;
            }
        }
        /// <summary>
        /// Sub-commands not listed here, such as 15, which this class only sends, are dropped with
        /// no handler run.
        /// </summary>
        public void DealMsg_4_x(MessageDate msg)
        {
            switch (msg.MessageSCmd)
            {
                case 1: DealMsg_4_1(msg); break;
                case 3: DealMsg_4_3(msg); break;
                case 10: DealMsg_4_10(msg); break;
                case 13: DealMsg_4_13(msg); break;
                case 14: DealMsg_4_14(msg); break;
                case 16: DealMsg_4_16(msg); break;
                case 17: DealMsg_4_17(msg); break;
                case 18: DealMsg_4_18(msg); break;
                case 20: DealMsg_4_20(msg); break;
                case 21: DealMsg_4_21(msg); break;
                case 22: DealMsg_4_22(msg); break;
                case 40: DealMsg_4_40(msg); break;
                case 49: DealMsg_4_49(msg); break;
                case 50: DealMsg_4_50(msg); break;
                case 60: DealMsg_4_60(msg); break;
                case 61: DealMsg_4_61(msg); break;
                case 110: DealMsg_4_110(msg); break;
            }
        }

        //发消息4_1 同意、取消准备
        public void SendMsg_4_1(bool isReady)
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 1);
            // Ready flag on the wire: 10 cancels and 20 confirms, the same two values DealMsg_4_1
            // decodes.
            sbyte flag = 10;
            if (isReady)
            {
                flag = 20;
            }
            // The seat is written before the flag because the handler reads them in that order.
            tmpMsg.WriteDate(DeskHelper.Self.MySite);
            tmpMsg.WriteDate(flag);

            MessageManage.SendGameMessage(tmpMsg);
        }
        private void DealMsg_4_1(MessageDate msg)
        {
            sbyte site = msg.ReadSByte();
            sbyte flag = msg.ReadSByte();
            // A flag other than 10 or 20 leaves the seat's ready state unchanged.
            if (flag == 10)     //取消准备
            {
                DeskHelper.Self.SetReadyState(site, ReadyState.normal);
            }
            if (flag == 20)     //准备
            {
                DeskHelper.Self.SetReadyState(site, ReadyState.ready);
            }
        }
        //发消息4_3 切换网络状态
        public void SendMsg_4_3()
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 3);
            // The payload is a single signed byte with value 4, and no seat is written.
            sbyte val = 4;
            tmpMsg.WriteDate(val);

            MessageManage.SendGameMessage(tmpMsg);
        }
        private void DealMsg_4_3(MessageDate msg)
        {
            //断线：0未断线 1断线
            sbyte site = msg.ReadSByte();
            sbyte flag = msg.ReadSByte();
            // Only flag 1 marks the seat as quit; 0 and any other value map to normal, so flag 2
            // gives normal.
            PlayerNetState state = flag != 1 ? PlayerNetState.normal : PlayerNetState.quit;
            DeskHelper.Self.SetNetState(site, state);
        }

        //发消息4_10 开始
        public void SendMsg_4_10()
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 10);
            sbyte site = DeskHelper.Self.MySite;
            tmpMsg.WriteDate(site);
            MessageManage.SendGameMessage(tmpMsg);
        }
        private void DealMsg_4_10(MessageDate msg)
        {
            // This is set before any field is read, so it becomes true even when the begin data
            // targets another seat.
            DeskData.Self.isbegingame = true;
            sbyte srcSeat = msg.ReadSByte();
            sbyte currZhuang = msg.ReadSByte();
            DeskData.Self.CurrZhuangSite = currZhuang;
            // Four dice values follow the dealer seat, one signed byte each.
            sbyte[] saizi = new sbyte[4];
            saizi[0] = msg.ReadSByte();
            saizi[1] = msg.ReadSByte();
            saizi[2] = msg.ReadSByte();
            saizi[3] = msg.ReadSByte();
            // Round number (16-bit) and desk state (one byte) sit between the dice and the hand
            // count and must be read to reach it.
            short currju = msg.ReadInt16();
            sbyte deskstate = msg.ReadSByte();
            sbyte paiNum = msg.ReadSByte();//手牌数
            List<IndexPai> paiList = new List<IndexPai>();
            // Each entry is two signed bytes and a 16-bit value. C# evaluates arguments left to
            // right, so the constructor gets them in wire order. A count of zero or less leaves
            // the list empty.
            for (int i = 0; i < paiNum; i++)
            {
                IndexPai tp = new IndexPai(msg.ReadSByte(), msg.ReadSByte(), msg.ReadInt16());
                paiList.Add(tp);
            }

            // Only the seat named in the message starts the game locally; copies for other seats
            // are parsed but not acted on.
            if (srcSeat == DeskHelper.Self.MySite)
            {
                GameSDK.Self.G_Begin(currZhuang, saizi, paiList);
            }
        }
        //发消息4_13 底金
        public void SendMsg_4_13()
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 13);
            sbyte site = DeskHelper.Self.MySite;
            tmpMsg.WriteDate(site);
            MessageManage.SendGameMessage(tmpMsg);
        }
        private void DealMsg_4_13(MessageDate msg)
        {
            // Layout: 32-bit base stake, four 32-bit scores for seats 0 to 3, a 16-bit count, then
            // the dealer seat.
            int belowgold = msg.ReadInt32();//底金
            int[] jifen = new int[4];
            for (sbyte i = 0; i < 4; i++)
            {
                jifen[i] = msg.ReadInt32();
            }
            int runnum = msg.ReadInt16();
            sbyte zhuangsite = msg.ReadSByte();
            // All four seats move to the begin state, whatever their earlier ready flag.
            DeskHelper.Self.IsGameBegin = true;
            for (sbyte i = 0; i < 4; i++)
            {
                DeskHelper.Self.SetReadyState(i, ReadyState.begin);
            }
            GameSDK.Self.G_SetDiJin(belowgold, runnum, jifen);
        }

        private void DealMsg_4_14(MessageDate msg)
        {
            sbyte val = msg.ReadSByte();

            // G_BeginJiaPiao is called for any value of the byte above.
            GameSDK.Self.G_BeginJiaPiao();
        }
        //发消息4_15 加锅
        public void SendMsg_4_15(bool ispiao)
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 15);
            sbyte site = DeskHelper.Self.MySite;
            // After the seat, the choice is encoded as 1 for true and 0 for false.
            sbyte piao = (sbyte)( ispiao ? 1 : 0 );
            tmpMsg.WriteDate(site);
            tmpMsg.WriteDate(piao);
            MessageManage.SendGameMessage(tmpMsg);
        }
        private void DealMsg_4_18(MessageDate msg)
        {
            sbyte site = msg.ReadSByte();
            sbyte val = msg.ReadSByte();

            // The seat and its choice byte go to GameSDK unchanged.
            GameSDK.Self.G_EndJiaPiao(site, val);
        }

        private void DealMsg_4_16(MessageDate msg)
        {
            sbyte site = msg.ReadSByte();
            sbyte val = msg.ReadSByte();
            //0开始换牌 1发送消息换牌失败 2：返回换牌后的牌
            if (val == 0)
            {
                // Status 0 starts the swap phase whatever seat the message names.
                GameSDK.Self.G_BeginHuanpai();
            }
            else if(val == 1 && site == DeskHelper.Self.MySite)
            {
                // Failure status 1 is shown only for the local seat. For another seat, and for any
                // status outside 0 to 2, nothing happens.
                GameSDK.Self.G_FailHuanpai();
            }
            else if (val == 2)
            {
                // The result carries exactly three tile values after seat and status, with no
                // count field.
                List<sbyte> huanpai_list = new List<sbyte>();
                huanpai_list.Add(msg.ReadSByte());
                huanpai_list.Add(msg.ReadSByte());
                huanpai_list.Add(msg.ReadSByte());
                GameSDK.Self.G_DecideHuanpai(site, huanpai_list);
            }
        }
        //发消息4_16 做换牌
        public void SendMsg_4_16(List<sbyte> paivallist)
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 16);
            sbyte site = DeskHelper.Self.MySite;
            tmpMsg.WriteDate(site);
            // No length prefix is written, so the list size alone fixes the payload size. The
            // result case of DealMsg_4_16 reads three values back.
            foreach(var val in paivallist)
            {
                tmpMsg.WriteDate(val);
            }
            MessageManage.SendGameMessage(tmpMsg);
        }

        private void DealMsg_4_17(MessageDate msg)
        {
            // Layout: source seat, direction, target seat, three tile values, then one unsigned
            // flag byte.
            sbyte site = msg.ReadSByte();
            sbyte orient = msg.ReadSByte();
            sbyte toSite = msg.ReadSByte();
            List<sbyte> paiList = new List<sbyte>();
            for(sbyte i = 0; i < 3; i++)
            {
                paiList.Add(msg.ReadSByte());
            }
            byte isguanzhan = msg.ReadByte();
            // Only the target seat applies the swap result; copies for other seats are ignored.
            if (toSite == DeskHelper.Self.MySite)
            {
                GameSDK.Self.G_EndHuanpai(orient, paiList, isguanzhan);
            }
        }
        //发消息4_17 换牌结束
        public void SendMsg_4_17()
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 17);
            sbyte site = DeskHelper.Self.MySite;
            tmpMsg.WriteDate(site);
            MessageManage.SendGameMessage(tmpMsg);
        }

        private void DealMsg_4_20(MessageDate msg)
        {
            // Reads seat, operation, tile value, 16-bit index, 16-bit remaining count and
            // requested operation, and forwards all six in that order to G_Qipai.
            sbyte srcSite = msg.ReadSByte();
            // The operation arrives as a signed byte cast straight to the enum, so unknown values
            // pass through as raw numbers.
            _PaiOper paiOper = (_PaiOper)msg.ReadSByte();
            sbyte paiVal = msg.ReadSByte();
            short paiIndex = msg.ReadInt16();
            short leftNum = msg.ReadInt16();
            sbyte wantOper = msg.ReadSByte();
            GameSDK.Self.G_Qipai(srcSite, paiOper, paiVal, paiIndex, leftNum, wantOper);
        }
        //发消息4_21 玩家操作
        public void SendMsg_4_21(_PlayerOper playerOper,sbyte hold = 0)
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 21);
            sbyte site = DeskHelper.Self.MySite;
            // Layout: seat, operation as a signed byte, tile value, Psite as 16 bits, then hold,
            // which defaults to 0.
            tmpMsg.WriteDate(site);
            tmpMsg.WriteDate((sbyte)playerOper.PaiOper);
            tmpMsg.WriteDate(playerOper.PaiVal);
            // Psite fills the 16-bit slot that DealMsg_4_21 reads as the tile index.
            tmpMsg.WriteDate((short)playerOper.Psite);
            tmpMsg.WriteDate(hold);
            MessageManage.SendGameMessage(tmpMsg);
        }
        private void DealMsg_4_21(MessageDate msg)
        {
            sbyte srcSite = msg.ReadSByte();
            // The operation takes one byte here, so the following index and hold fields stay
            // aligned.
            _PaiOper paiOper = (_PaiOper)msg.ReadByte();
            sbyte paiVal = msg.ReadSByte();
            short paiIndex = msg.ReadInt16();
            sbyte hold = msg.ReadSByte();
            sbyte wantOper = msg.ReadSByte();

            GameSDK.Self.G_Oper(srcSite, paiOper, paiVal, paiIndex, hold, wantOper);
        }
        //发消息4_22 胡牌
        public void SendMsg_4_22(sbyte paiVal)
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 22);
            sbyte site = DeskHelper.Self.MySite;
            // The seat comes first, then the tile value.
            tmpMsg.WriteDate(site);
            tmpMsg.WriteDate(paiVal);
            MessageManage.SendGameMessage(tmpMsg);
        }

        private void DealMsg_4_22(MessageDate msg)
        {
            sbyte site = msg.ReadSByte();
            sbyte canHu = msg.ReadSByte();

            // Only the local seat's answer is passed on; the three zero longs fill the callback's
            // remaining arguments.
            if (site == DeskHelper.Self.MySite)
            {
                GameSDK.Self.AskHuCallBack(canHu, 0L, 0L, 0L);
            }
        }

        private void DealMsg_4_40(MessageDate msg)
        {
            // One settlement record is built from a shared header (seat, a byte, tile, two 32-bit
            // values, operation) and a body whose layout depends on the operation. Operations
            // other than HU and CHAHUAZHU read no body and display nothing.
            suanfenData sdata = new suanfenData();
            sdata.site = msg.ReadSByte();
            byte huType = msg.ReadByte();
            sdata.operPai = msg.ReadSByte();

            long piaofen = msg.ReadInt32();
            long maxscore = msg.ReadInt32();

            sdata.operType = (_PaiOper)msg.ReadSByte();
            switch(sdata.operType)
            {
                case _PaiOper.HU:
                    {
                        sbyte length = msg.ReadSByte();
                        // The name has a signed-byte length prefix and is stored under the
                        // message's seat index.
                        sdata.strName[sdata.site] = msg.ReadUTf8String(length);
                        // Only the low 8 bits of the 32-bit field are kept, so 0x1234 becomes
                        // 0x34.
                        int paoval = msg.ReadInt32()&0xFF;
                        sdata.paoSite = msg.ReadSByte();
                        long med = msg.ReadInt64();
                        // Each entry is a seat byte, then a 32-bit score and a 32-bit change,
                        // stored at that seat's index. Seats not listed keep their defaults.
                        sbyte num = msg.ReadSByte();
                        for(sbyte i = 0; i < num; i++)
                        {
                            sbyte seat = msg.ReadSByte();
                            sdata.defen[seat] = msg.ReadInt32();
                            sdata.change[seat] = msg.ReadInt32();
                        }
                        sbyte piao = msg.ReadSByte();
                        GameSDK.Self.G_Piaofen(sdata, piao);
                    }
                    break;
                case _PaiOper.CHAHUAZHU:
                    {
                        // One state byte per seat 0 to 3. States 3 and 4 later replace that seat's
                        // name with a fixed label.
                        sbyte[] state = new sbyte[4];
                        for (sbyte i = 0; i < 4; i++)
                        {
                            state[i] = msg.ReadSByte();
                        }
                        for (sbyte i = 0; i < 4; i++)
                        {
                            sbyte size = msg.ReadSByte();
                            // A zero length means no string follows for that seat, so nothing is
                            // read.
                            if (size != 0)
                            {
                                sdata.strName[i] = msg.ReadUTf8String(size);
                            }
                        }
                        // This runs after the names are read, so the labels override any name that
                        // was sent.
                        for(int i = 0; i < 4; i++)
                        {
                            if(state[i] == 3)
                            {
                                sdata.strName[i] = "【花猪】";
                            }
                            if (state[i] == 4)
                            {
                                sdata.strName[i] = "【未听】";
                            }
                        }
                        // count tallies entries whose change is zero.
                        int count = 0;
                        sbyte num = msg.ReadSByte();
                        for (sbyte i = 0; i < num; i++)
                        {
                            sbyte seat = msg.ReadSByte();
                            sdata.defen[seat] = msg.ReadInt32();
                            int changeAmount = msg.ReadInt32();
                            sdata.change[seat] = changeAmount;
                            if (changeAmount == 0)
                            {
                                count++;
                            }
                        }
                        // Display is skipped only when four entries report zero change. Four seats
                        // all at 0 give count 4 and no call; with one non-zero change, count is 3
                        // and the result is shown with stake 0.
                        if (count != 4)
                        {
                            GameSDK.Self.G_Piaofen(sdata, 0);
                        }
                    }
                    break;

            }
        }
        private void DealMsg_4_49(MessageDate msg)
        {

            leftPaiData ldata = new leftPaiData();

            // The operation panel is hidden before the end-of-round data is parsed.
            Ui_xuelch_uiGameOper.Self.Hide();

            // Hands arrive run-length encoded: per seat, pairs of (value, repeat count) are
            // expanded, so (5, 3) adds 5 three times.
            sbyte maxnum = msg.ReadSByte();
            for(sbyte i = 0; i < maxnum; i++)
            {
                sbyte site = msg.ReadSByte();
                sbyte num = msg.ReadSByte();
                sbyte paival = 0;
                sbyte paisum = 0;
                for(sbyte j = 0; j < num; j++)
                {
                    paival = msg.ReadSByte();
                    paisum = msg.ReadSByte();
                    for(int n = 0; n < paisum; n++)
                    {
                        ldata.handsPai[site].Add(paival);
                    }
                }
            }
            // Exactly four (seat, tile) pairs follow, and each is stored at the seat given in the
            // pair, not at the loop index.
            for(sbyte i = 0; i < 4; i++)
            {
                sbyte site = msg.ReadSByte();
                ldata.zimoPai[site] = msg.ReadSByte();
            }
            // Remaining tiles: a count, then a value and a 16-bit index per tile, each built with
            // -1 as the first IndexPai argument.
            sbyte lastnum = msg.ReadSByte();
            for(int i = 0; i < lastnum; i++)
            {
                ldata.deskPai.Add(new IndexPai(-1, msg.ReadSByte(), msg.ReadInt16()));
            }

            // Per-seat lists for anGangPai: a seat, a count, then that many tile values.
            int gangSiteNum = msg.ReadSByte();
            for(sbyte i = 0; i < gangSiteNum; i++)
            {
                sbyte site = msg.ReadSByte();
                sbyte gangPaiNum = msg.ReadSByte();
                for(sbyte j = 0; j < gangPaiNum; j++)
                {
                    ldata.anGangPai[site].Add(msg.ReadSByte());
                }
            }

            GameSDK.Self.G_SetLeft(ldata);
        }
        //发消息4_50 滑庄
        public void SendMsg_4_50()
        {
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 50);
            tmpMsg.WriteDate(DeskHelper.Self.MySite);
            //0玩家滑庄 1系统自动滑庄
            tmpMsg.WriteDate((sbyte)1);
            MessageManage.SendGameMessage(tmpMsg);
        }
        private void DealMsg_4_50(MessageDate msg)
        {
            sbyte srcSite = msg.ReadSByte();
            sbyte huanzhuangSite = msg.ReadSByte();
            sbyte num = msg.ReadSByte();
            // Each entry takes six bytes, a 32-bit value then a 16-bit value; only the two seats
            // reach G_Huangzhuang.
            int[] jifen = new int[num];
            for (sbyte i = 0; i < num; i++)
            {
                jifen[i] = msg.ReadInt32();
                short phuScore = msg.ReadInt16();
            }

            GameSDK.Self.G_Huangzhuang(srcSite, huanzhuangSite);
        }

        #region//重连消息

        /// <summary>
        /// Holds the first part of a reconnect snapshot between 4_60 and 4_61. DealMsg_4_60 must
        /// set it before DealMsg_4_61 reads from it.
        /// </summary>
        private MessageDate CurrMsg_4_60;
        private void DealMsg_4_60(MessageDate tmpMsg)
        {
            // Copies MessageSize bytes into a new message with its own head, so later reads start
            // at the snapshot's first field once 4_61 appends the tail.
            byte[] tmpBytes = new byte[tmpMsg.MessageSize];
            tmpMsg.ReadDate(ref tmpBytes);


            CurrMsg_4_60 = new MessageDate();
            CurrMsg_4_60.InitMessageHead(1, 1, 2048, 1, 1);
            CurrMsg_4_60.WriteDate(tmpBytes);
        }
        private void DealMsg_4_61(MessageDate tmpMsg)
        {

            // The tail length is the 16-bit field times 5, so 10 gives 50 bytes. Zero or a
            // negative value appends nothing, and parsing uses only the 4_60 bytes.
            int leftlen = tmpMsg.ReadInt16() * 5;
            if (leftlen > 0)
            {
                byte[] tmpBytes = new byte[leftlen];
                tmpMsg.ReadDate(ref tmpBytes);
                CurrMsg_4_60.WriteDate(tmpBytes);
            }

            sbyte chongren = CurrMsg_4_60.ReadSByte();
            // Any first byte other than 1 leaves the snapshot unparsed and restores nothing.
            if (chongren == 1)
            {
                reConnectData dData = new reConnectData();
                dData.siteid = CurrMsg_4_60.ReadSByte();
                // max sets how many seats have scores, hands and stake states below. Dice and swap
                // tiles use fixed counts of 4 and 3.
                sbyte max = CurrMsg_4_60.ReadSByte();

                for (sbyte i = 0; i < max; i++)
                {
                    dData.currjifen[i] = CurrMsg_4_60.ReadInt32();
                }
                // The 32-bit value is narrowed to short, keeping the low 16 bits, so 70000 becomes
                // 4464.
                dData.dijin = (short)CurrMsg_4_60.ReadInt32();
                dData.zhuangsite = CurrMsg_4_60.ReadSByte();
                dData.currju = CurrMsg_4_60.ReadSByte();
                dData.deskstate = CurrMsg_4_60.ReadSByte();
                // leftnum is a 16-bit count; each entry is a value byte and a 16-bit index.
                dData.leftnum = CurrMsg_4_60.ReadInt16();
                for (int i = 0; i < dData.leftnum; i++)
                {
                    dData.leftArr.Add(new IndexPai(-1,CurrMsg_4_60.ReadSByte(),CurrMsg_4_60.ReadInt16()));
                }
                dData.zlastpai = CurrMsg_4_60.ReadSByte();

                // Each seat's hand is a byte count followed by that many tile values.
                for (sbyte i = 0; i < max; i++)
                {
                    sbyte currmax = CurrMsg_4_60.ReadSByte();
                    for (int j = 0; j < currmax; j++)
                    {
                        dData.handsArr[i].Add(CurrMsg_4_60.ReadSByte());
                    }
                }
                for(sbyte i = 0; i < 4; i++)
                {
                    dData.saizi[i] = CurrMsg_4_60.ReadSByte();
                }
                for (int i = 0; i < max; i++)
                {
                    dData.piaoState[i] = CurrMsg_4_60.ReadSByte();
                }

                for(int i = 0; i < 3; i++)
                {
                    dData.huanpai_list.Add(CurrMsg_4_60.ReadSByte());
                }

                // This count is unsigned, so it ranges from 0 to 255.
                byte cpnum = CurrMsg_4_60.ReadByte();
                for(int i = 0; i < cpnum; i++)
                {
                    dData.cantPengArr.Add(CurrMsg_4_60.ReadSByte());
                }

                dData.curropt = CurrMsg_4_60.ReadSByte();
                dData.isneedopt = CurrMsg_4_60.ReadSByte();

                short optnum = CurrMsg_4_60.ReadInt16();
                // The 16-bit field after the count must be read to keep later fields aligned.
                short from = CurrMsg_4_60.ReadInt16();
                for(int i = 0; i < optnum; i++)
                {
                    // Each record is five reads in wire order: a signed byte, an unsigned byte
                    // widened to the short index, then three signed bytes.
                    dData.operList.Add(new Reconnect_oper(CurrMsg_4_60.ReadSByte(), CurrMsg_4_60.ReadByte(), CurrMsg_4_60.ReadSByte(), CurrMsg_4_60.ReadSByte(), CurrMsg_4_60.ReadSByte()));
                }



                GameSDK.Self.G_Reconnect(dData);
            }
        }
        #endregion

        public void SendMsg_4_110(chatData chat)
        {
            // The chat object is serialized to JSON with LitJson. DealMsg_4_110 reads it back as a
            // 16-bit length followed by that many UTF-8 bytes.
            string samp = LitJson.JsonMapper.ToJson(chat);
            MessageDate tmpMsg = new MessageDate();
            MessageManage.InitMessageHead(tmpMsg, 4, 110);
            tmpMsg.WriteStringLen(samp);
            MessageManage.SendGameMessage(tmpMsg);
        }
        private void DealMsg_4_110(MessageDate msg)
        {
            short len = msg.ReadInt16();
            string json = msg.ReadUTf8String(len);
            chatData chatdata = LitJson.JsonMapper.ToObject<chatData>(json);
            // systype 1 shows voice with text, 2 a face for the sender, and 3 an effect from
            // sender to target; any other value shows nothing.
            if (chatdata.systype == 1)
            {
                Ui_xuelch_user.Self.ShowVoice(chatdata.effID, chatdata.from, chatdata.textval);
            }
            else if (chatdata.systype == 2)
            {
                Ui_xuelch_user.Self.ShowFace(chatdata.from, chatdata.effID);
            }
            else if (chatdata.systype == 3)
            {
                Ui_xuelch_user.Self.ShowEff(chatdata.from, chatdata.to, chatdata.effID);
            }
        }
    }
}
