using System.Collections.Generic;
using System.Linq;

namespace xuelch
{
    /// <summary>
    /// 血流成河的牌型判断,手牌为 sbyte[46] 的张数(下标为牌值)
    /// 条 9-17, 万 20-28, 筒 31-39, 花色之间留空位
    /// </summary>
    public class _MJHelper
    {
        private static readonly sbyte[] suitBase = { 8, 19, 30 };  //条 万 筒,牌值 = 起点 + 点数

        private static _MJHelper self = null;
        public static _MJHelper Self
        {
            get
            {
                if (self == null)
                {
                    self = new _MJHelper();
                }
                return self;
            }
        }

        public _HuaSe GetHuaseByPaiVal(sbyte val)
        {
            if (val < 8) return _HuaSe.Feng;
            if (val < 19) return _HuaSe.Tiao;
            if (val < 30) return _HuaSe.Wan;
            if (val < 41) return _HuaSe.Tong;
            return _HuaSe.Hua;
        }

        /// <summary>
        /// 能否胡牌. pai 为0:手牌已含最后一张; 否则加上 pai 判断(手牌不变)
        /// </summary>
        public bool CanHu(sbyte[] hands, sbyte pai)
        {
            return CanHu(hands, pai, DeskData.Self.MyCpgHuase);
        }

        /// <summary>
        /// 同上, 吃碰杠的花色 huase 由调用者给出(不会被改动)
        /// </summary>
        public bool CanHu(sbyte[] hands, sbyte pai, List<_HuaSe> huase)
        {
            if (pai > 0) hands[pai]++;
            bool ret = checkHu(hands, huase);
            if (pai > 0) hands[pai]--;
            return ret;
        }

        //手牌 = n 组(刻子或同花色的顺子) + 1 对将; 手牌加上吃碰杠不能有三门花色
        private bool checkHu(sbyte[] hands, List<_HuaSe> huase)
        {
            huase = new List<_HuaSe>(huase);
            int count = 0;
            for (sbyte i = 1; i < 46; i++)
            {
                if (hands[i] > 0)
                {
                    count += hands[i];
                    if (!huase.Contains(GetHuaseByPaiVal(i))) huase.Add(GetHuaseByPaiVal(i));
                }
            }
            if (count % 3 != 2 || (huase.Contains(_HuaSe.Tiao) && huase.Contains(_HuaSe.Wan) && huase.Contains(_HuaSe.Tong)))
            {
                return false;
            }
            for (int i = 1; i < 46; i++)
            {
                if (hands[i] >= 2)
                {
                    hands[i] -= 2;
                    bool ok = isAllSets(hands);
                    hands[i] += 2;
                    if (ok) return true;
                }
            }
            return false;
        }

        //剩下的牌能否全部组成刻子或顺子
        private bool isAllSets(sbyte[] hands)
        {
            int i = 1;
            while (i < 46 && hands[i] == 0) i++;
            if (i >= 46) return true;
            bool ok = false;
            if (hands[i] >= 3)
            {
                hands[i] -= 3;
                ok = isAllSets(hands);
                hands[i] += 3;
            }
            if (!ok && i + 2 < 46 && hands[i + 1] > 0 && hands[i + 2] > 0)
            {
                hands[i]--; hands[i + 1]--; hands[i + 2]--;
                ok = isAllSets(hands);
                hands[i]++; hands[i + 1]++; hands[i + 2]++;
            }
            return ok;
        }

        /// <summary>
        /// 听的牌:加上哪些牌可以胡; 摸牌后(3n+2 张,听牌标记和听按钮用)为打出任一张后听的牌的合集
        /// </summary>
        public List<sbyte> getTingPaiList(sbyte[] hands)
        {
            List<sbyte> list = new List<sbyte>();
            int count = 0;
            foreach (sbyte n in hands) count += n;
            if (count % 3 == 2)
            {
                for (sbyte i = 1; i < 46; i++)
                {
                    if (hands[i] == 0) continue;
                    hands[i]--;
                    list = list.Union(getTingPaiList(hands)).ToList();
                    hands[i]++;
                }
                list.Sort();
                return list;
            }
            foreach (sbyte b in suitBase)
            {
                for (sbyte val = (sbyte)(b + 1); val <= b + 9; val++)
                {
                    if (hands[val] < 4 && CanHu(hands, val))
                    {
                        list.Add(val);
                    }
                }
            }
            return list;
        }

        public List<_PlayerOper> CanPeng(sbyte site, sbyte[] hands, sbyte pai)
        {
            List<_PlayerOper> ret = new List<_PlayerOper>();
            //胡过的不能碰,过碰的牌不能再碰
            if (hands[pai] >= 2 && !DeskData.Self.HuStateArray[site] && !DeskData.Self.CantPengArr.Contains(pai))
            {
                ret.Add(new _PlayerOper(site, _PaiOper.PENG, pai, 0));
            }
            return ret;
        }

        public List<_PlayerOper> CanMingang(sbyte site, sbyte[] hands, sbyte pai)
        {
            List<_PlayerOper> ret = new List<_PlayerOper>();
            if (hands[pai] == 3)
            {
                ret.Add(new _PlayerOper(site, _PaiOper.MGANG, pai, 0));
            }
            return ret;
        }

        public List<_PlayerOper> CanAngang(sbyte site, sbyte[] hands)
        {
            List<_PlayerOper> ret = new List<_PlayerOper>();
            for (sbyte i = 1; i < 46; i++)
            {
                if (hands[i] == 4)
                {
                    ret.Add(new _PlayerOper(site, _PaiOper.AGANG, i, 0));
                }
            }
            return ret;
        }

        public List<_PlayerOper> CanBugang(sbyte site, sbyte[] hands, List<_PlayerOper> AllOpers)
        {
            List<_PlayerOper> ret = new List<_PlayerOper>();
            foreach (_PlayerOper oper in AllOpers)
            {
                if (oper.PaiOper == _PaiOper.PENG && hands[oper.PaiVal] > 0)
                {
                    ret.Add(new _PlayerOper(site, _PaiOper.BGANG, oper.PaiVal, 0));
                }
            }
            return ret;
        }

        /// <summary>
        /// 打出哪张牌后可以听牌:填 DeskData.CanDachuTingDic(打出的牌 -> 听的牌) 和 CanHuArr(所有听的牌)
        /// </summary>
        public List<_PlayerOper> CanTing(sbyte site, sbyte[] hands)
        {
            List<_PlayerOper> ret = new List<_PlayerOper>();
            DeskData desk = DeskData.Self;
            desk.CanDachuTingDic.Clear();
            desk.CanHuArr.Clear();
            for (sbyte i = 1; i < 46; i++)
            {
                if (hands[i] > 0)
                {
                    hands[i]--;
                    List<sbyte> ting = getTingPaiList(hands);
                    hands[i]++;
                    if (ting.Count > 0)
                    {
                        desk.CanDachuTingDic[i] = ting;
                        foreach (sbyte val in ting)
                        {
                            if (!desk.CanHuArr.Contains(val)) desk.CanHuArr.Add(val);
                        }
                    }
                }
            }
            desk.CanHuArr.Sort();
            if (desk.CanDachuTingDic.Count > 0)
            {
                ret.Add(new _PlayerOper(site, _PaiOper.CTING, 0, 0));
            }
            return ret;
        }
    }
}
