/*
 * Keeps a pool of discard tiles for each seat. LoadGame builds 24 hidden Majiang for each of the
 * four seats, under that seat's key point, laid out on a 4-row by 6-column grid. DachuIndex holds,
 * per seat, the slot the next discard fills. Chupai, Replay_Chupai, PlayEnd and ReShowOper reveal
 * that slot, set its value and advance the counter, while Hide can step it back. CurrDachuPai
 * remembers the latest discard so Hide can take it away. LoadGame must run before Self is
 * non-null, and UnloadGame destroys every pooled tile and clears the singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace xuelch
{
    //大出牌
    public class _DachuPai: _PaiArr
    {
        private _DachuPai() { }
        private static _DachuPai self = null;
        /// <summary>
        /// Null until LoadGame has run, and null again after UnloadGame.
        /// </summary>
        public static _DachuPai Self { get { return self; } }

        //单例模式
        public static _DachuPai LoadGame()
        {
            // A second call returns the existing instance without building the tiles again.
            if (self == null)
            {
                self = new _DachuPai();
                self.loadGame();
            }

            return self;
        }

        /// <summary>
        /// The local player's seat uses keyPosMy and the other three use keyPos. The two tables
        /// differ only in the one coordinate of magnitude 1.22 versus 1.1; for example, seat 0 sits
        /// at z -1.22 when it is the local seat and at -1.1 otherwise.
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

        #region 重要数据集
        private List<Majiang>[] AllPai;
        private Vector3[] allPaiPos;
        /// <summary>
        /// Per seat, the count of discards now shown, which is also the index in AllPai[seat] of
        /// the slot the next discard uses.
        /// </summary>
        private sbyte[] DachuIndex;
        /// <summary>
        /// One layer of 4 rows by 6 columns gives 24 slots per seat.
        /// </summary>
        private int cnLayNum = 1;
        private int cnRowNum = 4;
        private int cnColNum = 6;
        private Vector3[] keyPosMy = {
           new Vector3(-0.75f, 0.11f, -1.22f),
           new Vector3(1.22f , 0.11f, -0.75f),
           new Vector3( 0.75f, 0.11f, 1.22f),
           new Vector3(-1.22f, 0.11f,  0.75f)
        };
        private Vector3[] keyPos = {
           new Vector3(-0.75f, 0.11f, -1.1f),
           new Vector3(1.1f , 0.11f, -0.75f),
           new Vector3( 0.75f, 0.11f, 1.1f),
           new Vector3(-1.1f, 0.11f,  0.75f)
        };

        /// <summary>
        /// Per-seat transforms passed to MoveTo when a tile is discarded.
        /// </summary>
        private Transform[] midPos = new Transform[4];
        #endregion

        private void loadGame()
        {
            string[] keyPath =
            {
                "root/keyPoint/tDachu0",
                "root/keyPoint/tDachu1",
                "root/keyPoint/tDachu2",
                "root/keyPoint/tDachu3",
            };

            // Key points start at the non-local layout; InitMyPos moves the local seat's one at
            // each table start.
            InitKeyPoint(keyPath, keyPos);

            for (int site = 0; site < 4; site++)
            {
                midPos[site] = GameRunObj.Self.Tranself.Find(
                    string.Format("root/keyPoint/tMid{0}", site));
            }

            AllPai = new List<Majiang>[4];
            allPaiPos = new Vector3[cnColNum * cnRowNum * cnLayNum];
            DachuIndex = new sbyte[4];

            for (int i = 0; i < 4; i++)
            {
                AllPai[i] = new List<Majiang>();
                DachuIndex[i] = 0;
            }
            
            // The positions must exist before InitAllPai places tiles on them.
            InitAllPos();
            InitAllPai();
        }


        /// <summary>
        /// Needs a loaded instance; afterwards LoadGame builds a fresh set.
        /// </summary>
        public static void UnloadGame()
        {
            _UnloadGame();

            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang m in self.AllPai[i])
                {
                    Destroy(m.gameObject);
                }
            }

            self.AllPai = null;
            self.allPaiPos = null;
            self = null;
        }

        #region 初始化操作
        /// <summary>
        /// Fills slot offsets row by row: index = row * 6 + column, and offset = column * xoffset +
        /// row * zoffset, pushed down by yoffset per layer. For example, slot 7 is row 1, column 1,
        /// at xoffset + zoffset.
        /// </summary>
        private void InitAllPos()
        {
            int index = 0;
            for (int h = 0; h < cnLayNum; h++)
            {
                for (int i = 0; i < cnRowNum; i++)
                {
                    for (int j = 0; j < cnColNum; j++)
                    {
                        allPaiPos[index] = j * xoffset + zoffset * i + h * -yoffset;
                        ++index;
                    }
                }
            }
        }

        /// <summary>
        /// Creates 24 tiles per seat, 96 in all, each parented to its seat's key point with that
        /// seat as owner, placed on its slot and hidden.
        /// </summary>
        private void InitAllPai()
        {
            //公共牌
            for (sbyte site = 0; site < 4; site++)
            {
                for (int i = 0; i < allPaiPos.Length; i++)
                {
                    Majiang m = ResHelper.Self.GetMajiang();
                    m.SetParent(keyPoint[site], site);
                    m.LocalPos = allPaiPos[i];
                    m.Visible = false;
                    AllPai[site].Add(m);
                }
            }
        }

        public void WakeUp()
        {
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang item in AllPai[i])
                {
                    item.WakeUp();
                }
            }
        }
        #endregion

        #region 通用功能
        /// <summary>
        /// Reveals all 96 pooled tiles, including slots no discard has filled.
        /// </summary>
        public void Show()
        {
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang item in AllPai[i])
                {
                    item.Visible = true;
                }
            }
        }

        /// <summary>
        /// If the latest discard is still showing and its owner is below 4, that seat's counter
        /// steps back so the next discard reuses the same slot, never going below zero. With
        /// clearCurrPai false the reference is kept, so a second call finds the tile hidden and
        /// does not step the counter again.
        /// </summary>
        public void Hide(bool clearCurrPai)
        {
            //大出牌
            if (CurrDachuPai != null)
            {
                sbyte playerSite = CurrDachuPai.Owner;
                if (CurrDachuPai.Visible)
                {
                    if (CurrDachuPai.Owner < 4)
                    {
                        --DachuIndex[playerSite];
                        if (DachuIndex[playerSite] < 0)
                        {
                            DachuIndex[playerSite] = 0;
                        }
                    }
                    CurrDachuPai.Visible = false;
                }

                if (clearCurrPai)
                {
                    CurrDachuPai = null;
                }
            }
        }
        #endregion


        #region 特殊功能
        //牌桌开始
        public void Init()
        {
            // Resets for a new table: repositions the local seat, empties every seat's discard row
            // and forgets the latest discard. PaiVal on pooled tiles is left as is, since each
            // discard sets it again.
            InitMyPos();
            for (int i = 0; i < 4; i++)
            {
                DachuIndex[i] = 0;
            }

            CurrDachuPai = null;

            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang item in AllPai[i])
                {
                    item.Visible = false;
                }
            }
        }

        //出牌
        public void Chupai(sbyte playerSite, sbyte val)
        {
            // The seat's counter picks the slot, so discards fill the grid in InitAllPos order:
            // six per row, then the next row.
            AllPai[playerSite][DachuIndex[playerSite]].Visible = true;
            AllPai[playerSite][DachuIndex[playerSite]].PaiVal = val;
            CurrDachuPai = AllPai[playerSite][DachuIndex[playerSite]];
            CurrDachuPai.MoveTo(midPos[playerSite], -1);
            CurrDachuPai.MoveBack(0.15f, 0.2f);
            CurrDachuPai.SetLaizi(LaiziArr, GangArr);

            // The sound and the current-discard effect fire after 0.48 s on GameIEn's coroutine
            // host, and are placed at the tile's transform.
            GameIEn.Self.StartCoroutine(
                PlaySound(0.48f, CurrDachuPai.transform));

            // Incremented last, so the slot read above is the one just filled.
            ++DachuIndex[playerSite];
        }

        //出牌
        public void Replay_Chupai(sbyte playerSite, sbyte val)
        {
            // Same steps as Chupai, with slower timing (MoveBack 0.2 and 0.5, sound after 0.68 s)
            // and the coroutine run on ReplaySDK.
            AllPai[playerSite][DachuIndex[playerSite]].Visible = true;
            AllPai[playerSite][DachuIndex[playerSite]].PaiVal = val;
            CurrDachuPai = AllPai[playerSite][DachuIndex[playerSite]];
            CurrDachuPai.MoveTo(midPos[playerSite], -1);
            CurrDachuPai.MoveBack(0.2f, 0.5f);
            CurrDachuPai.SetLaizi(LaiziArr, GangArr);

            ReplaySDK.Self.StartCoroutine(
                PlaySound(0.68f, CurrDachuPai.transform));

            ++DachuIndex[playerSite];
        }

        IEnumerator PlaySound(float time, Transform paiTrans)
        {
            yield return new WaitForSeconds(time);

            SoundHelper.Self.PlaySound("dapai", 3, 1f, 1.5f);
            _EffectHelper.Self.ShowCurrDachu(paiTrans);
        }


        //游戏结束出牌
        public void PlayEnd(sbyte playerSite, sbyte val)
        {
            // Fills the next slot with no move, sound or CurrDachuPai update, and tints it with
            // the unclick colour.
            AllPai[playerSite][DachuIndex[playerSite]].Visible = true;
            AllPai[playerSite][DachuIndex[playerSite]].PaiVal = val;
            ChangeColor(AllPai[playerSite][DachuIndex[playerSite]], MjColor.unclick);
            ++DachuIndex[playerSite];
        }
        #endregion


        /// <summary>
        /// Highlights every shown discard whose value equals val, skipping tiles whose TurnRound is
        /// true.
        /// </summary>
        public void FindPaiChangecol(sbyte val)
        {
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang m in AllPai[i])
                {
                    if (m.Visible && m.PaiVal == val && m.TurnRound!=true)
                    {
                        ChangeColor(m, MjColor.select);
                    }
                }
            }
        }

        //回放，重现操作
        public void ReShowOper(sbyte site, sbyte pai,_PaiOper curroper)
        {
            // Restores a discard during replay without animation or sound; the counter is advanced
            // before the value is set.
            CurrDachuPai = AllPai[site][DachuIndex[site]];
            ++DachuIndex[site];
            CurrDachuPai.Visible = true;
            CurrDachuPai.PaiVal = pai;
        }
    }
}
