/*
 * Keeps one seat's view of its own mahjong hand as per-value tile counts, plus its recorded melds
 * and hu tiles, and works out which actions the seat may take. Deal, redeal, draw and swap calls
 * add to or subtract from HandsPai. CheckOperSelf and CheckOperOther rebuild AllCanOper from
 * _MJHelper checks after a draw or after another seat's tile. Oper then applies the operation held
 * in DeskData to the hand, the meld list and DeskData.CurrDeskShow. Seat matching is split: Oper
 * and the checks use the Site given to the constructor, while dealing, drawing, reconnect updates
 * and swaps compare against DeskHelper.Self.MySite.
 */
using System;
using System.Collections.Generic;

namespace xuelch
{
    public class _AiPlayer
    {

        /// <summary>
        /// Seat index; it stays -1 until the constructor stores the real seat.
        /// </summary>
        private sbyte Site = -1;
        /// <summary>
        /// Count of tiles held for each tile value, indexed by the value itself; GetHandPaiInList
        /// reads indexes 1–45, so slot 0 is never listed there.
        /// </summary>
        public sbyte[] HandsPai;
        /// <summary>
        /// Melds and hu records for this seat, each holding operation and tile value; BGANG
        /// upgrades an existing PENG entry in place instead of adding a new one.
        /// </summary>
        public List<_PlayerOper> AllOpers;
        public List<_PlayerOper> AllCanOper;//玩家当前可以操作的列表

        /// <summary>
        /// Arrays and lists are allocated once here; Init clears them for the next round without
        /// reallocating.
        /// </summary>
        public _AiPlayer(sbyte psite)
        {
            Site = psite;
            HandsPai = new sbyte[46];
            AllOpers = new List<_PlayerOper>();
            AllCanOper = new List<_PlayerOper>();
        }
        public void Init()
        {
            Array.Clear(HandsPai, 0, 46);
            AllOpers.Clear();
            AllCanOper.Clear();
        }
        private sbyte lastPai = 0;
        /// <summary>
        /// Only entries whose playerSite equals DeskHelper.Self.MySite are counted, and tiles dealt
        /// to other seats are ignored; lastPai ends up holding the value of the last matching entry
        /// in list order.
        /// </summary>
        public void Fapai(List<IndexPai> paiArr)
        {
            sbyte mysite = DeskHelper.Self.MySite;
            foreach (IndexPai indexPai in paiArr)
            {
                if (mysite == indexPai.playerSite)
                {
                    HandsPai[indexPai.paiVal] += 1;
                    lastPai = indexPai.paiVal;
                }
            }
        }

        /// <summary>
        /// Adds to the existing counts rather than replacing them; zero or negative values are
        /// skipped, so padding entries of 0 add nothing.
        /// </summary>
        public void ReFapai(List<sbyte> parr)
        {
            foreach (sbyte p in parr)
            {
                if (p > 0)
                {
                    HandsPai[p]++;
                }
            }
        }

        /// <summary>
        /// Expands the count array into one entry per tile in ascending value order: counts
        /// HandsPai[3]=2 and HandsPai[11]=1 give [3, 3, 11].
        /// </summary>
        public List<sbyte> GetHandPaiInList()
        {
            sbyte count = 0;
            List<sbyte> plist = new List<sbyte>();
            for (sbyte i = 1; i < 46; i++)
            {
                count = HandsPai[i];
                for (sbyte n = 0; n < count; n++)
                {
                    plist.Add(i);
                }
            }
            return plist;
        }

        /// <summary>
        /// A draw: pending actions are cleared first, because options worked out for an earlier
        /// tile no longer apply; the drawn tile is counted only when the drawing seat is MySite.
        /// </summary>
        public void QiPai(sbyte site, sbyte pai)
        {
            AllCanOper.Clear();
            //刷新自身也玩家对应的牌
            if (site == DeskHelper.Self.MySite && pai > 0)
            {
                HandsPai[pai]++;
            }
        }
        /// <summary>
        /// 检测自身可以哪些操作(例如暗杠,补杠)
        /// </summary>
        /// <param name="pai"></param>
        public void CheckOperSelf(sbyte pai)
        {
            //清理可以操作的向量
            AllCanOper.Clear();
            //是否轮到自己出牌
            if (!this.CanChuPai) return;
            // Reaching here means CanChuPai held. Each check's result is appended, so angang,
            // bugang and ting options can all sit in AllCanOper together.
            List<_PlayerOper> roper = null;
            _MJHelper check = _MJHelper.Self;
            //检测暗杠(自己摸牌,自动判断暗杠)
            roper = check.CanAngang(Site, HandsPai);
            if (roper.Count > 0) AllCanOper.AddRange(roper);
            //检测补杠(自己摸牌,自动判断补杠)
            roper = check.CanBugang(Site, HandsPai, AllOpers);
            if (roper.Count > 0) AllCanOper.AddRange(roper);
            //检测听牌
            roper = check.CanTing(Site, HandsPai);
            if (roper.Count > 0) AllCanOper.AddRange(roper);
            // A drawn tile is already in HandsPai when it came through QiPai, and here CanHu gets
            // 0 as its second argument, unlike CheckOperOther which passes the tile. A HU option
            // is added only for a positive pai, and AskHu is called after the option is queued.
            if (pai > 0 && check.CanHu(HandsPai, 0))
            {//自己摸到的牌,可以胡牌
                AllCanOper.Add(new _PlayerOper(Site, _PaiOper.HU, pai, 0));
                GameSDK.Self.AskHu(pai);
            }
        }
        /// <summary>
        /// 检测其它操作
        /// 碰/杠/吃胡
        /// </summary>
        /// <param name="pai"></param>
        public void CheckOperOther(sbyte pai)
        {
            // Options for another seat's tile; a zero or negative pai leaves AllCanOper empty.
            AllCanOper.Clear();
            if (pai > 0)
            {
                List<_PlayerOper> roper = null;
                _MJHelper check = _MJHelper.Self;
                //检测碰碰牌(可否操作由check函数判断)
                if (DeskData.Self.CurrOper == _PaiOper.CHUPAI)
                {
                    // Peng and ming gang are offered only when the current operation is a plain
                    // discard; for any other operation only the hu check below runs. The peng
                    // result is tested by Count, the ming gang result by null.
                    roper = check.CanPeng(Site, HandsPai, pai);
                    if (roper.Count > 0) AllCanOper.AddRange(roper);
                    roper = check.CanMingang(Site, HandsPai, pai);
                    if (roper != null) AllCanOper.AddRange(roper);
                }
                //检测吃胡
                if (check.CanHu(HandsPai, pai))
                {
                    // The claimed tile is not in HandsPai, so it is passed to CanHu separately;
                    // AskHu fires before the HU option is added.
                    GameSDK.Self.AskHu(pai);
                    AllCanOper.Add(new _PlayerOper(Site, _PaiOper.HU, pai, 0));
                }
            }
        }

        /// <summary>
        /// True when the total count is 2 mod 3, the state after drawing: 14 tiles gives 14 % 3 = 2
        /// (must discard), 13 gives 1. After a peng removes 2 from 13 the hand holds 11, and 11 % 3
        /// = 2, so a discard is due. Slot 0 is included in the sum.
        /// </summary>
        public bool CanChuPai
        {
            get
            {
                int n = 0;
                foreach (sbyte pn in HandsPai)
                {
                    n += pn;
                }
                return (n % 3 == 2);
            }
        }
        /// <summary>
        /// 执行当前玩家的操作
        /// </summary>
        public void Oper()
        {
            // HandsPai and AllOpers change only when CurrPlayerSite equals Site, while
            // CurrDeskShow is updated whichever seat acted.
            _PaiOper oper = DeskData.Self.CurrOper;
            sbyte psite = DeskData.Self.CurrPlayerSite;
            sbyte paival = DeskData.Self.CurrPaiVal;
            switch (oper)
            {
                case _PaiOper.CHUPAI:
                    if (psite == Site)
                    {//轮到自己出牌
                        HandsPai[paival]--;
                    }
                    //桌面现存的牌
                    DeskData.Self.CurrDeskShow[paival]++;
                    break;
                case _PaiOper.PENG:
                    if (psite == Site)
                    {//自己碰牌
                        // A peng takes two from the hand, and the desk count gets +2 because the
                        // claimed discard was already counted by the CHUPAI case, making 3 for the
                        // meld.
                        HandsPai[paival] -= 2;
                        AllOpers.Add(new _PlayerOper(psite, oper, paival, 0));
                    }
                    //桌面现存的牌
                    DeskData.Self.CurrDeskShow[paival] += 2;
                    break;
                case _PaiOper.MGANG:
                    if (psite == Site)
                    {//自己明杠
                        // Three leave the hand and the desk gets +3; the fourth tile is the
                        // discard already counted at CHUPAI.
                        HandsPai[paival] -= 3;
                        AllOpers.Add(new _PlayerOper(psite, oper, paival, 0));
                    }
                    //桌面现存的牌
                    DeskData.Self.CurrDeskShow[paival] += 3;
                    break;
                case _PaiOper.BGANG:
                    if (psite == Site)
                    {//自己补杠
                        // Only one tile leaves the hand; the first PENG record of this value is
                        // switched to BGANG instead of a new entry being added.
                        HandsPai[paival]--;
                        //再替换掉碰牌中的牌
                        foreach (_PlayerOper po in AllOpers)
                        {
                            if (po.PaiVal == paival && po.PaiOper == _PaiOper.PENG)
                            {
                                po.PaiOper = _PaiOper.BGANG;
                                break;
                            }
                        }
                    }
                    //桌面现存的牌
                    DeskData.Self.CurrDeskShow[paival]++;
                    break;
                case _PaiOper.AGANG:
                    if (psite == Site)
                    {//自己暗杠
                        // All four tiles come from the hand, so the desk count rises by the full
                        // 4.
                        HandsPai[paival] -= 4;
                        AllOpers.Add(new _PlayerOper(psite, oper, paival, 0));
                    }
                    //桌面现存的牌
                    DeskData.Self.CurrDeskShow[paival] += 4;
                    break;
                case _PaiOper.HU:
                    if (psite == Site)
                    {
                        // A null CurrDachuPai is the self-draw case: the winning tile is in the
                        // hand and is removed. When a discard is claimed, that tile was never
                        // added to HandsPai and was already counted on the desk at CHUPAI, so both
                        // counts are left alone.
                        if (_PaiArr.CurrDachuPai == null)
                        {//扣掉自己胡牌的牌
                            HandsPai[paival] -= 1;
                        }
                        AllOpers.Add(new _PlayerOper(psite, oper, paival, 0));
                    }
                    if (_PaiArr.CurrDachuPai == null)
                    {
                        DeskData.Self.CurrDeskShow[paival] += 1;
                    }
                    break;
            }
        }
        /// <summary>
        /// 重连时刷新手牌数据
        /// </summary>
        public void ReUpdateHandsPai(Reconnect_oper reoper)
        {
            // Replays one logged operation after a reconnect, touching only AllOpers and
            // CurrDeskShow; HandsPai is not changed here. Desk increments match Oper: CHUPAI +1,
            // PENG +2, MGANG +3, BGANG +1, AGANG +4, HU +1 only when CurrDachuPai is null.
            DeskData desk = DeskData.Self;
            switch (reoper.oper)
            {
                case _PaiOper.CHUPAI:
                    desk.CurrDeskShow[reoper.pai_val] += 1;
                    break;
                case _PaiOper.PENG:
                    if (reoper.site == DeskHelper.Self.MySite)
                    {//自己碰牌
                        AllOpers.Add(new _PlayerOper(reoper.site, reoper.oper, reoper.pai_val, 0));
                    }
                    //桌面现存的牌
                    desk.CurrDeskShow[reoper.pai_val] += 2;
                    break;
                case _PaiOper.MGANG:
                    if (reoper.site == DeskHelper.Self.MySite)
                    {//自己明杠
                        AllOpers.Add(new _PlayerOper(reoper.site, reoper.oper, reoper.pai_val, 0));
                    }
                    //桌面现存的牌
                    desk.CurrDeskShow[reoper.pai_val] += 3;
                    break;
                case _PaiOper.BGANG:
                    if (reoper.site == DeskHelper.Self.MySite)
                    {//自己补杠
                     //再替换掉碰牌中的牌
                        foreach (_PlayerOper po in AllOpers)
                        {
                            if (po.PaiVal == reoper.pai_val && po.PaiOper == _PaiOper.PENG)
                            {
                                po.PaiOper = _PaiOper.BGANG;
                                break;
                            }
                        }
                    }
                    //桌面现存的牌
                    desk.CurrDeskShow[reoper.pai_val] += 1;
                    break;
                case _PaiOper.AGANG:
                    if (reoper.site == DeskHelper.Self.MySite)
                    {//自己暗杠
                        AllOpers.Add(new _PlayerOper(reoper.site, reoper.oper, reoper.pai_val, 0));
                    }
                    //桌面现存的牌
                    desk.CurrDeskShow[reoper.pai_val] += 4;
                    break;
                case _PaiOper.HU:
                    if (reoper.site == DeskHelper.Self.MySite)
                    {//记录自己胡牌
                        AllOpers.Add(new _PlayerOper(reoper.site, reoper.oper, reoper.pai_val, 0));
                    }
                    if (_PaiArr.CurrDachuPai == null)
                    {
                        desk.CurrDeskShow[reoper.pai_val] += 1;
                    }
                    break;
            }
        }

        public void DecideHuanpai(sbyte pidx)
        {//从玩家手牌中扣除玩家换的牌
            // Only the local seat's hand is reduced, by each value in
            // DeskData.Self.MyHuanpaiValList; a value listed twice is subtracted twice.
            if (pidx == DeskHelper.Self.MySite)
            {
                List<sbyte> plist = DeskData.Self.MyHuanpaiValList;
                for (int i = 0; i < plist.Count; i++)
                {
                    sbyte p = plist[i];
                    HandsPai[p]--;
                }
            }
        }

        public void EndHuanpai(List<sbyte> paivallist)
        {//把换到的牌加入玩家手牌
            // There is no seat check here, so each received value is added to the counts of
            // whichever player object this is called on.
            foreach (sbyte p in paivallist)
            {
                HandsPai[p]++;
            }
        }

        /// <summary>
        /// 自己胡过的牌
        /// </summary>
        public List<sbyte> GetMyHaveHuList()
        {
            List<sbyte> list = new List<sbyte>();
            foreach (_PlayerOper poper in AllOpers)
            {
                // Entries are kept only for MySite and only while MySite is a real seat (> -1);
                // each HU record adds its tile value, so several wins give several values in
                // recording order.
                if (poper.Psite == DeskHelper.Self.MySite && DeskHelper.Self.MySite > -1 && poper.PaiOper == _PaiOper.HU)
                {
                    list.Add(poper.PaiVal);
                }
            }
            return list;
        }
    }
}
