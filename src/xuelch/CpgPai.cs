/*
 * Displays the melds (peng, exposed gang, added gang, concealed gang) of the four seats using a
 * singleton of pre-built tile objects. Each seat owns 16 hidden tiles in four groups of four:
 * positions 0–2 lie in a row, and position 3 sits at the middle tile's place shifted by -yoffset
 * for a gang's fourth tile. currOper records each seat's melds in order, so a new meld's group
 * starts at Count * 4 and an added gang finds its peng group by list index. ShowOper animates live
 * play, ReShowOper rebuilds after a reconnect, and Init resets visibility and meld records between
 * rounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace xuelch
{
    public class _CpgPai : _PaiArr
    {
        /// <summary>
        /// Groups per seat and tiles per group; loadGame sets both to 4 before sizing allPaiPos, so
        /// the 3 that UnloadGame writes does not carry into the next load.
        /// </summary>
        private int cnOperNum = 4;
        private int cnOperPai = 4;
        private List<Majiang>[] AllPai;
        private Vector3[] allPaiPos;
        /// <summary>
        /// Extra gap after each group, half a tile width.
        /// </summary>
        private Vector3 Oper_width = 0.5f * _PaiArr.xoffset;


        /// <summary>
        /// Per seat, the melds shown so far in display order; list index i maps to tile slots 4i to
        /// 4i+3.
        /// </summary>
        List<_PlayerOper>[] currOper = new List<_PlayerOper>[4];

        private _CpgPai()
        {

        }

        /// <summary>
        /// Key point positions per seat, keyPosMy for the local seat and keyPos for the others;
        /// InitMyPos chooses between them.
        /// </summary>
        private Vector3[] keyPosMy = new Vector3[] { new Vector3(-3.30f, 0.11f, -3.65f), new Vector3(3.65f, 0.11f, -3.3f), new Vector3(3.30f, 0.11f, 3.65f), new Vector3(-3.65f, 0.11f, 3.30f)};
        private Vector3[] keyPos = new Vector3[] { new Vector3(-2.8f, 0.11f, -3.65f), new Vector3(3.80f, 0.11f, -2.8f), new Vector3(2.8f, 0.11f, 3.65f), new Vector3(-3.8f, 0.11f, 2.8f) };
        private string[] keyPath = new string[] { "root/keyPoint/tCpg0", "root/keyPoint/tCpg1", "root/keyPoint/tCpg2", "root/keyPoint/tCpg3" };
        private static _CpgPai self = null;
        public static _CpgPai Self
        {
            get { return self; }
        }
        public static _CpgPai LoadGame()
        {
            if (self == null)
            {
                self = new _CpgPai();
                self.loadGame();
            }
            return self;
        }
        private void loadGame()
        {
            cnOperNum = 4;
            cnOperPai = 4;
            // Key points start at keyPos; InitMyPos, run from Init, later moves the local seat's
            // point to keyPosMy.
            InitKeyPoint(keyPath, keyPos);
            AllPai = new List<Majiang>[4];
            allPaiPos = new Vector3[cnOperNum * cnOperPai];
            for (int i = 0; i < 4; i++)
                {
                    AllPai[i] = new List<Majiang>();
                    currOper[i] = new List<_PlayerOper>();
                }
            InitAllPos();
            InitAllPai();
        }

        /// <summary>
        /// Depends on DeskHelper.Self.MySite being set; if it matches no index 0–3, every seat uses
        /// keyPos.
        /// </summary>
        public void InitMyPos()
        {
            for (int i = 0; i < 4; i++)
            {
                if (i == DeskHelper.Self.MySite)
                {
                    keyPoint[i].localPosition = keyPosMy[i];
                }
                else
                {
                    keyPoint[i].localPosition = keyPos[i];
                }
            }
        }

        public static void UnloadGame()
        {
            _PaiArr._UnloadGame();
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang mj in self.AllPai[i])
                {
                    UnityEngine.GameObject.Destroy(mj.gameObject);
                }
            }
            self.cnOperNum = 3;
            self.cnOperPai = 4;
            self.AllPai = null;
            self.allPaiPos = null;
            self = null;
        }
        /// <summary>
        /// 初始化牌位置
        /// </summary>
        private void InitAllPos()
        {
            for (int nnum = 0; nnum < cnOperNum; nnum++)
            {
                for (int npai = 0; npai < cnOperPai; npai++)
                {
                    //计算本位置的牌索引
                    int paiidx = cnOperPai * nnum + npai;
                    //暗杠最后一张需要翻个
                    if (npai == 3)
                    {
                        // The fourth tile copies position 1 of the same group (paiidx - 2), which
                        // the loop has already filled since npai runs 0 to 3 in order, and shifts
                        // it by -yoffset.
                        allPaiPos[paiidx] = allPaiPos[paiidx - 2] - yoffset;
                    }
                    else
                    {
                        // Each group spans three tile widths plus Oper_width: group 2, tile 1
                        // gives xoffset * (2*3 + 1) + 0.5 * xoffset * 2 = 8 * xoffset.
                        allPaiPos[paiidx] = xoffset * (nnum * (cnOperNum - 1) + npai) + Oper_width * nnum;
                    }
                }
            }
        }
        /// <summary>
        /// 初始化牌
        /// </summary>
        private void InitAllPai()
        {
            for (sbyte nsite = 0; nsite < 4; nsite++)
            {
                for (int nrow = 0; nrow < cnOperNum; nrow++)
                {
                    for (int ncol = 0; ncol < cnOperPai; ncol++)
                    {
                        //计算本位置的牌索引
                        int paiidx = cnOperPai * nrow + ncol;
                        // One tile per slot per seat, parented to the seat's key point and hidden
                        // until a meld fills it.
                        Majiang mj = ResHelper.Self.GetMajiang();
                        mj.SetParent(keyPoint[nsite], nsite);
                        mj.LocalPos = allPaiPos[paiidx];
                        mj.Visible = false;
                        AllPai[nsite].Add(mj);
                    }
                }
            }
        }

        public void WakeUp()
        {
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang mj in AllPai[i])
                {
                    mj.WakeUp();
                }
            }
        }


        public void Show()
        {
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang mj in AllPai[i])
                {
                    mj.Visible = true;
                }
            }
        }
        public void Init()
        {
            // Moves the local seat's key point, hides every tile and forgets the recorded melds,
            // so each seat's next meld starts at group 0.
            InitMyPos();
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang mj in AllPai[i])
                {
                    mj.Visible = false;
                }
                currOper[i].Clear();
            }
        }

        public void ShowOper(sbyte playerSite, _PaiOper oper, sbyte val, bool needani)
        {
            float duritime = 0.3f;
            // Next free group: a seat with two recorded melds writes slots 8–11. An added gang
            // does not add a record, so it does not move this.
            int useidx = currOper[playerSite].Count * 4;
            if (oper == _PaiOper.PENG)
            {
                AllPai[playerSite][useidx].PaiVal = val;
                AllPai[playerSite][useidx + 1].PaiVal = val;
                AllPai[playerSite][useidx + 2].PaiVal = val;
                currOper[playerSite].Add(new _PlayerOper(playerSite, oper, val, 0));
                byte paiNum = 3;
                for (int ni = 0; ni < paiNum; ni++)
                {
                    AllPai[playerSite][useidx + ni].Visible = true;
                }
                // When animation is requested and a discard is current, the middle tile flies in
                // from the discarded tile and stores its Owner as From.
                if (needani && _PaiArr.CurrDachuPai != null)
                {
                    AllPai[playerSite][useidx + 1].MoveTo(null, _PaiArr.CurrDachuPai.transform);
                    AllPai[playerSite][useidx + 1].MoveBack(duritime);
                    AllPai[playerSite][useidx + 1].From = _PaiArr.CurrDachuPai.Owner;
                }
                // Only PENG and MGANG start the delayed sound coroutine; AGANG and BGANG just play
                // gangpai.
                GameIEn.Self.StartCoroutine(PlaySound(oper, duritime));
                return;
            }
            if (oper == _PaiOper.MGANG)
            {
                SoundHelper.Self.PlaySound("gangpai", SoundType.Effect, master: 1.0f, delta: 1.5f);
                AllPai[playerSite][useidx].PaiVal = val;
                AllPai[playerSite][useidx + 1].PaiVal = val;
                AllPai[playerSite][useidx + 2].PaiVal = val;
                AllPai[playerSite][useidx + 3].PaiVal = val;
                currOper[playerSite].Add(new _PlayerOper(playerSite, oper, val, 0));
                byte paiNum = 4;
                for (int ni = 0; ni < paiNum; ni++)
                {
                    AllPai[playerSite][useidx + ni].Visible = true;
                }
                if (needani && _PaiArr.CurrDachuPai != null)
                {
                    // For an exposed gang the top tile (slot 3) stands for the claimed discard.
                    AllPai[playerSite][useidx + 3].MoveTo(null, _PaiArr.CurrDachuPai.transform);
                    AllPai[playerSite][useidx + 3].MoveBack(duritime);
                    AllPai[playerSite][useidx + 3].From = _PaiArr.CurrDachuPai.Owner;
                }
                    GameIEn.Self.StartCoroutine(PlaySound(oper, duritime));
                return;
            }
            if (oper == _PaiOper.BGANG)
            {
                SoundHelper.Self.PlaySound("gangpai", SoundType.Effect, master: 1.0f, delta: 1.5f);
                // Searches the recorded PENG groups for the same value; the first match gets its
                // fourth slot filled and its record changed to BGANG. With no matching peng
                // nothing is shown or recorded.
                for (int ni = 0; ni < currOper[playerSite].Count; ni++)
                {
                    if (currOper[playerSite][ni].PaiOper == _PaiOper.PENG)
                    {
                        int nidx = 4 * ni;
                        if (currOper[playerSite][ni].PaiVal == val)
                        {
                            AllPai[playerSite][nidx + 3].PaiVal = val;
                            AllPai[playerSite][nidx + 3].Visible = true;
                            currOper[playerSite][ni].PaiOper = oper;
                            // The added tile becomes _PaiArr.CurrDachuPai, so hu handling that
                            // branches on it, as _BuhuaPai's does, treats it like a claimed tile.
                            // Owner is set to 4 + seat, e.g. 6 for seat 2, which is outside the
                            // 0–3 seat range.
                            _PaiArr.CurrDachuPai = AllPai[playerSite][nidx + 3];
                            _PaiArr.CurrDachuPai.Owner = (sbyte)(4 + playerSite);
                            return;
                        }
                    }
                }
                return;
            }
            if (oper == _PaiOper.AGANG)
            {
                SoundHelper.Self.PlaySound("gangpai", SoundType.Effect, master: 1.0f, delta: 1.5f);
                AllPai[playerSite][useidx].PaiVal = val;
                AllPai[playerSite][useidx + 1].PaiVal = val;
                AllPai[playerSite][useidx + 2].PaiVal = val;
                AllPai[playerSite][useidx + 3].PaiVal = val;
                currOper[playerSite].Add(new _PlayerOper(playerSite, oper, val, 0));
                // All four are shown with TurnRound set, then slot 3, the tile on top, has it
                // cleared; FindPaiChangecol skips TurnRound tiles when highlighting.
                for (int ni = 0; ni < 4; ni++)
                {
                    AllPai[playerSite][useidx + ni].Visible = true;
                    AllPai[playerSite][useidx + ni].TurnRound = true;
                }
                AllPai[playerSite][useidx + 3].TurnRound = false;
            }
        }

        private IEnumerator PlaySound(_PaiOper oper,float time)
        {
            // effChi plays at once. Chi, peng and exposed gang follow with daopu after time - 0.1
            // seconds (0.2 s for the 0.3 ShowOper uses); concealed gang plays daopu without
            // waiting, and added gang plays dapai.
            SoundHelper.Self.PlaySound("effChi", SoundType.Effect, master: 1.0f, delta: 1.5f);
            if (oper == _PaiOper.CHI_L || oper == _PaiOper.CHI_M || oper == _PaiOper.CHI_R || oper == _PaiOper.PENG || oper == _PaiOper.MGANG)
            {
                yield return new WaitForSeconds(time - 0.1f);
                SoundHelper.Self.PlaySound("daopu", SoundType.Effect, master: 1.0f, delta: 1.5f);
            }
            else if (oper == _PaiOper.AGANG)
            {
                SoundHelper.Self.PlaySound("daopu", SoundType.Effect, master: 1.0f, delta: 1.5f);
            }
            else if(oper == _PaiOper.BGANG)
            {
                SoundHelper.Self.PlaySound("dapai", SoundType.Effect, master: 1.0f, delta: 1.5f);
            }
        }


        public void FindPaiChangecol(sbyte val)
        {
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang mj in AllPai[i])
                {
                    // The turned tiles of a concealed gang are left out, so only visible tiles
                    // without TurnRound get the highlight.
                    if (mj.Visible && (mj.PaiVal == val && !mj.TurnRound))
                    {
                        ChangeColor(mj, MjColor.select);
                    }
                }
            }
        }

        /// <summary>
        /// 重连显示吃碰杠
        /// </summary>
        /// <param name="site"></param>
        /// <param name="paival"></param>
        /// <param name="paioper"></param>
        /// <param name="paiOwn"></param>
        public void ReShowOper(sbyte site, sbyte paival, _PaiOper paioper, sbyte paiOwn)
        {
            List<Majiang> majiangs = AllPai[site];
            // Same slot rules as ShowOper without sound or animation; paiOwn is stored as From on
            // the tile standing for the claimed discard, slot 1 for peng and slot 3 for exposed
            // gang.
            int useidx = currOper[site].Count * 4;
            byte paiNum = 0;
            if (paioper == _PaiOper.PENG)
            {
                majiangs[useidx].PaiVal = paival;
                majiangs[useidx + 1].PaiVal = paival;
                majiangs[useidx + 2].PaiVal = paival;
                currOper[site].Add(new _PlayerOper(site, paioper, paival, 0));
                paiNum = 3;
                if (paiNum > 0)
                {
                    for (int ni = 0; ni < paiNum; ni++)
                    {
                        majiangs[useidx + ni].Visible = true;
                    }
                }
                majiangs[useidx + 1].From = paiOwn;
                return;
            }
            if (paioper == _PaiOper.MGANG)
            {
                majiangs[useidx].PaiVal = paival;
                majiangs[useidx + 1].PaiVal = paival;
                majiangs[useidx + 2].PaiVal = paival;
                majiangs[useidx + 3].PaiVal = paival;
                currOper[site].Add(new _PlayerOper(site, paioper, paival, 0));
                paiNum = 4;
                if (paiNum > 0)
                {
                    for (int ni = 0; ni < paiNum; ni++)
                    {
                        majiangs[useidx + ni].Visible = true;
                    }
                }
                majiangs[useidx + 3].From = paiOwn;
                return;
            }
            if (paioper == _PaiOper.BGANG)
            {
                for (int ni = 0; ni < currOper[site].Count; ni++)
                {
                    if (currOper[site][ni].PaiOper == _PaiOper.PENG && currOper[site][ni].PaiVal == paival)
                    {
                        currOper[site][ni].PaiOper = paioper;
                        int gangIdx = ni * 4 + 3;
                        majiangs[gangIdx].PaiVal = paival;
                        majiangs[gangIdx].Visible = true;
                        // Unlike ShowOper, this does not set Owner on the new CurrDachuPai.
                        _PaiArr.CurrDachuPai = majiangs[gangIdx];
                        break;
                    }
                }
                return;
            }
            if (paioper == _PaiOper.AGANG)
            {
                majiangs[useidx].PaiVal = paival;
                majiangs[useidx + 1].PaiVal = paival;
                majiangs[useidx + 2].PaiVal = paival;
                majiangs[useidx + 3].PaiVal = paival;
                currOper[site].Add(new _PlayerOper(site, paioper, paival, 0));
                for (int ni = 0; ni < 4; ni++)
                {
                    majiangs[useidx + ni].Visible = true;
                    majiangs[useidx + ni].TurnRound = true;
                    
                }
                majiangs[useidx + 3].TurnRound = false;
            }
        }

        /// <summary>
        /// Maps the forward seat offset from c1 to c2 to 2, 1 or 0 for offsets 1, 2 or 3; equal
        /// seats return -1. With c1 = 3 and c2 = 0, (3 + 1) % 4 = 0 gives offset 1, so the result
        /// is 2.
        /// </summary>
        private sbyte getIdx(sbyte c1, sbyte c2)
        {
            sbyte ret = -1;
            for (int ni = 1; ni < 4; ni++)
            {
                if ((c1 + ni) % 4 == c2)
                {
                    if (ni == 1)
                    {
                        ret = 2;
                    }
                    if (ni == 2)
                    {
                        ret = 1;
                    }
                    if (ni == 3)
                    {
                        ret = 0;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// For every seat, clears TurnRound on slot 3 of each concealed gang group, whose first
        /// slot is j * cnOperPai.
        /// </summary>
        public void SetLeftPai(List<sbyte>[] angArr)
        {
            for (sbyte i = 0; i < 4; i++)
            {
                for (sbyte j = 0; j < currOper[i].Count; j++)
                {
                    if (currOper[i][j].PaiOper == _PaiOper.AGANG)
                    {
                        sbyte idx = (sbyte)(j * cnOperPai);
                        AllPai[i][idx + 3].TurnRound = false;
                    }
                }
            }
        }
    }
}
