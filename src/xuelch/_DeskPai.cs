/*
 * Models the wall of 108 tiles around the table plus one separate tile, Laizipi. LoadGame builds
 * stacks of two tiles under each seat's key point: 14 stacks for seats 0 and 2, and 13 for seats 1
 * and 3. AllPai therefore holds seat 0 at indices 0 to 27, seat 1 at 28 to 53, seat 2 at 54 to 81
 * and seat 3 at 82 to 107. SetSaiziArr turns the dice result into PaiIndex, a deal order over
 * those indices. Fapai and SetLeftPai look tiles up through PaiIndex, so SetSaiziArr must run
 * first each round.
 */
using System.Collections.Generic;
using UnityEngine;

namespace xuelch
{
    //桌子
    public class _DeskPai : _PaiArr
    {
        private _DeskPai() { }
        private static _DeskPai self = null;
        public static _DeskPai Self { get { return self; } }

        //单例模式
        public static _DeskPai LoadGame()
        {
            if (self == null)
            {
                self = new _DeskPai();
                self.loadGame();
            }

            return self;
        }

        private void loadGame()
        {
            string[] keyPath =
            {
                "root/desk/ani1/tDesk0/kp",
                "root/desk/ani1/tDesk1/kp",
                "root/desk/ani1/tDesk2/kp",
                "root/desk/ani1/tDesk3/kp",
            };
            Vector3[] keyPos =
            {
                new Vector3(0,0,0),
                new Vector3(0,0,0),
                new Vector3(0,0,0),
                new Vector3(0,0,0)
            };

            // Stays empty until SetSaiziArr fills it.
            PaiIndex = new List<int>();
            AllPai = new List<Majiang>();
            // 28 positions, 14 stacks of 2 for the longer sides; the 13-stack sides use only the
            // first 26.
            allPaiPos = new Vector3[28];
            InitKeyPoint(keyPath, keyPos);
            InitAllPos();
            InitAllPai();
        }

        #region 重要数据集
        private const int cnNumOfAllPai = 108;          //牌的张数
        private const int cnRowNum = 14;                //牌的行数
        private const int cnLayerNum = 2;               //牌的层数(2)
        private List<Majiang> AllPai;
        private Vector3[] allPaiPos;
        private List<int> PaiIndex;
        /// <summary>
        /// An extra tile outside AllPai with owner -1. Init hides it and FindPaiChangecol compares
        /// it, while Show and Hide leave it alone.
        /// </summary>
        private Majiang Laizipi;
        /// <summary>
        /// Tracks whether the wall is shown; FindPaiChangecol does nothing while it is false.
        /// </summary>
        private bool visible = true;
        #endregion

        #region 初始化操作
        private void InitAllPos()
        {
            // Evaluates to 1.5 times xoffset, a fixed shift of every stack along the row.
            Vector3 start = (17 * xoffset - 14 * xoffset) / 2;
            for (int row = 0; row < cnRowNum; row++)
            {
                for (int layer = 0; layer < cnLayerNum; layer++)
                {
                    // index = row * 2 + layer, so even indices are the lower tile and odd ones the
                    // tile raised by yoffset; stack 3 uses 6 and 7.
                    int index = row * cnLayerNum + layer;
                    allPaiPos[index] = xoffset * row + yoffset * layer + start;
                }
            }
        }

        /// <summary>
        /// Destroys Laizipi as well as the 108 wall tiles, then nulls the singleton.
        /// </summary>
        public static void UnloadGame()
        {
            _UnloadGame();

            foreach (Majiang m in self.AllPai)
            {
                Destroy(m.gameObject);
            }
            Destroy(self.Laizipi.gameObject);

            self.AllPai = null;
            self.allPaiPos = null;
            self.PaiIndex = null;
            self = null;
        }


        /// <summary>
        /// Seats 0 and 2 get 28 tiles each and seats 1 and 3 get 26 each, added in seat order. This
        /// gives the side starts 0, 28, 54 and 82 that SetSaiziArr uses.
        /// </summary>
        private void InitAllPai()
        {
            int stackNum = 0;
            for (sbyte site = 0; site < 4; site++)
            {
                if (site % 2 == 0)
                {
                    stackNum = cnRowNum;
                }
                else
                {
                    stackNum = cnRowNum - 1;
                }

                for (int digit = 0; digit < stackNum; digit++)
                {
                    for (int floor = 0; floor < cnLayerNum; floor++)
                    {
                        int index = digit * cnLayerNum + floor;

                        Majiang m = ResHelper.Self.GetMajiang();
                        m.SetParent(keyPoint[site], site);
                        m.LocalPos = allPaiPos[index];
                        m.Visible = false;
                        AllPai.Add(m);
                    }
                }
            }

            Laizipi = ResHelper.Self.GetMajiang();
            Laizipi.SetParent(keyPoint[0], -1);
            Laizipi.Visible = false;
        }

        public void WakeUp()
        {
            Laizipi.WakeUp();
            foreach (Majiang m in AllPai)
            {
                m.WakeUp();
            }
        }
        #endregion

        #region 特殊功能
        //牌桌开始
        public void Init()
        {
            // Wall tiles start hidden, but the flag is set, so FindPaiChangecol can still match
            // Laizipi.
            visible = true;
            Laizipi.Visible = false;

            foreach (Majiang m in AllPai)
            {
                m.Visible = false;
            }
        }

        public void FindPaiChangecol(byte val)
        {
            if (!visible)
            {
                return;
            }

            if (Laizipi.PaiVal == val)
            {
                ChangeColor(Laizipi, MjColor.select);
            }
        }

        /// <summary>
        /// Shows all 108 wall tiles but not Laizipi.
        /// </summary>
        public void Show()
        {
            visible = true;
            foreach (Majiang m in AllPai)
            {
                m.Visible = true;
            }
        }

        public void Hide()
        {
            visible = false;
            foreach (Majiang m in AllPai)
            {
                m.Visible = false;
            }
        }

        /// <summary>
        /// index is a position in the deal order, not in AllPai; PaiIndex[0] is the first tile
        /// taken.
        /// </summary>
        public void Fapai(short index)
        {
            if (AllPai[PaiIndex[index]].Visible)
            {
                AllPai[PaiIndex[index]].Visible = false;
            }
        }

        //当出现骰子的时候执行的函数
        public void SetSaiziArr(sbyte zhuangSite, sbyte[] saizi)
        {
            // Clearing first keeps PaiIndex at exactly 108 entries. Only the first die is read.
            PaiIndex.Clear();

            int realNum = 0;
            // minVal ends as saizi[0] when that is below 7, otherwise as 7.
            sbyte minVal = 7;

            // Counting from the dealer's side, the die picks the wall side: (zhuangSite + die - 1)
            // % 4.
            realNum = saizi[0];
            if (minVal > saizi[0])
            {
                minVal = saizi[0];
            }

            // 当前骰子的真实位置
            int currWayRealSite = (zhuangSite + realNum - 1) % 4;

            int lenth = 0;
            if (currWayRealSite % 2 == 0)
            {
                lenth = cnRowNum;
            }
            else
            {
                lenth = cnRowNum - 1;
            }

            // Counts stacks back from the end of the chosen side, skipping minVal stacks.
            int digit = lenth - 1 - minVal;


            int sideStart = 0;
            switch (currWayRealSite)
            {
                case 0:
                    sideStart = 0;
                    break;
                case 1:
                    sideStart = 28;
                    break;
                case 2:
                    sideStart = 54;
                    break;
                case 3:
                    sideStart = 82;
                    break;
            }

            // Worked example with dealer 0 and die 3: side (0+3-1)%4 = 2, 14 stacks, digit 14-1-3
            // = 10, sideStart 54, so dealStart = 54+20+1 = 75, the upper tile of that stack.
            int dealStart = sideStart + digit * 2 + 1;

            //设置牌的定位器
            for (int i = dealStart; i > -1; i--)
            {
                // The deal order runs back from dealStart to 0, then wraps from 107 down to
                // dealStart+1, so each index 0 to 107 appears once. For dealStart 75, that is 76
                // entries and then 32.
                PaiIndex.Add(i);
            }

            for (int i = 107; i > dealStart; i--)
            {
                PaiIndex.Add(i);
            }
        }

        /// <summary>
        /// Each item's paiIndex is a deal-order position and is mapped through PaiIndex to the
        /// actual wall tile.
        /// </summary>
        public void SetLeftPai(List<IndexPai> deskleft)
        {
            foreach (IndexPai item in deskleft)
            {
                AllPai[PaiIndex[item.paiIndex]].PaiVal = item.paiVal;
            }
        }

        #endregion
    }
}
