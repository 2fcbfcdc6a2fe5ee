/*
 * Keeps the hand tiles of all four seats of a mahjong table as a single shared instance. LoadGame
 * builds a fixed pool of 14 Majiang objects per seat, parented under four key-point transforms.
 * Later calls only change each tile's visibility, value, 2D/3D mode, animation and slot position;
 * they never create or destroy tiles. Slot 0 of each seat's list holds the drawn tile, and sorting
 * moves hidden tiles to the low slots so the visible hand fills the high ones. Live and
 * Replay/RePlay-prefixed methods work on the same lists, with DeskHelper.Self.MySite (negative
 * when unseated) deciding which seat's values are known. LoadGame must run before any other
 * member, and UnloadGame destroys the tiles and clears the instance.
 */
namespace xuelch
{
    public class _HandsPai : _PaiArr
    {
        /// <summary>
        /// One list per seat (index 0..3) of cnPaiNum tiles. List order is the on-table slot order,
        /// because every layout pass moves tile i to allPaiPos[i].
        /// </summary>
        private System.Collections.Generic.List<Majiang>[] AllPai;
        /// <summary>
        /// Local slot offsets shared by all four seats. Each seat's tiles are children of that
        /// seat's key point, so the same offsets place every row.
        /// </summary>
        private UnityEngine.Vector3[] allPaiPos;
        /// <summary>
        /// Slot count per seat. It sizes allPaiPos, InitAllPai creates this many tiles per seat,
        /// and every per-slot loop runs to it. Load and unload both reset it to 14.
        /// </summary>
        private int cnPaiNum = 14;
        private static _HandsPai self = null;

        /// <summary>
        /// Raised only for clicks on tiles owned by the local seat; PaiEvents filters the rest.
        /// </summary>
        public event MjClick eventsHandsPai;
        private _HandsPai() { }

        public static _HandsPai Self
        {
            get { return self; }
        }

        /// <summary>
        /// Value of the local seat's slot-0 tile, or 0 when that slot is hidden. MySite is used
        /// directly as an index, so read this only while the local player is seated.
        /// </summary>
        public sbyte MyLastPaiVal
        {
            get
            {
                if (AllPai[DeskHelper.Self.MySite][0].Visible)
                {
                    return AllPai[DeskHelper.Self.MySite][0].PaiVal;
                }
                return 0;
            }
        }

        /// <summary>
        /// Builds and initialises the instance on the first call. Later calls return the same
        /// instance without rebuilding the tiles.
        /// </summary>
        public static _HandsPai LoadGame()
        {
            if (self == null)
            {
                self = new _HandsPai();
                self.loadGame();
            }
            return self;
        }

        /// <summary>
        /// Base-class teardown runs first, then all 56 tiles are destroyed. After this, Self is
        /// null and LoadGame must run again before any other member is used.
        /// </summary>
        public static void UnloadGame()
        {
            _PaiArr._UnloadGame();
            for (int site = 0; site < 4; site++)
            {
                foreach (Majiang mj in self.AllPai[site])
                {
                    UnityEngine.Object.Destroy(mj.gameObject);
                }
            }
            self.cnPaiNum = 14;
            self.AllPai = null;
            self.allPaiPos = null;
            self = null;
        }

        /// <summary>
        /// Key points must exist before InitAllPai parents tiles to them, and allPaiPos must be
        /// filled before InitAllPai reads it, so the order of these steps matters.
        /// </summary>
        private void loadGame()
        {
            cnPaiNum = 14;
            // paths[k] and positions[k] both belong to seat k and are passed as a pair to the base
            // class.
            string[] paths = new string[] { "root/keyPoint/tHands0", "root/keyPoint/tHands1", "root/keyPoint/tHands2", "root/keyPoint/tHands3" };
            UnityEngine.Vector3[] positions = new UnityEngine.Vector3[]
            {
                new UnityEngine.Vector3(2f, 0.21f, -3.7f),
                new UnityEngine.Vector3(3.8f, 0.21f, 2f),
                new UnityEngine.Vector3(-2f, 0.21f, 3.7f),
                new UnityEngine.Vector3(-3.8f, 0.21f, -2f)
            };
            InitKeyPoint(paths, positions);
            AllPai = new System.Collections.Generic.List<Majiang>[4];
            allPaiPos = new UnityEngine.Vector3[cnPaiNum];
            for (int site = 0; site < 4; site++)
            {
                AllPai[site] = new System.Collections.Generic.List<Majiang>();
            }
            InitAllPos();
            InitAllPai();
        }

        /// <summary>
        /// Slots 1..13 get (i - 14) * xoffset, so slot 1 is -13 steps and slot 13 is -1 step. Slot
        /// 0 is set to +0.5 step, on the other side of the origin, which leaves a 1.5-step gap
        /// between it and slot 13.
        /// </summary>
        private void InitAllPos()
        {
            for (int i = 0; i < cnPaiNum; i++)
            {
                allPaiPos[i] = (i - cnPaiNum) * _PaiArr.xoffset;
                if (i == 0)
                {
                    allPaiPos[i] = 0.5f * _PaiArr.xoffset;
                }
            }
        }

        /// <summary>
        /// Each tile is tagged with its seat as owner, starts hidden, and routes its clicks to
        /// PaiEvents. PaiEvents compares the owner with the local seat.
        /// </summary>
        private void InitAllPai()
        {
            for (sbyte site = 0; site < 4; site++)
            {
                for (int i = 0; i < cnPaiNum; i++)
                {
                    Majiang mj = ResHelper.Self.GetMajiang();
                    mj.SetParent(keyPoint[site], site);
                    mj.LocalPos = allPaiPos[i];
                    mj.Visible = false;
                    mj.eventPai += new MjClick(PaiEvents);
                    AllPai[site].Add(mj);
                }
            }
        }

        /// <summary>
        /// Discards the drawn tile by simulating a click on slot 0 with way 0. Does nothing when
        /// the player is unseated or slot 0 is hidden.
        /// </summary>
        public void AutoChupai()
        {
            if (DeskHelper.Self.MySite > -1 && AllPai[DeskHelper.Self.MySite][0].Visible)
            {
                PaiEvents(AllPai[DeskHelper.Self.MySite][0], 0);
            }
        }

        /// <summary>
        /// Clicks on tiles whose owner is not the local seat are dropped, as are clicks when
        /// nothing is subscribed.
        /// </summary>
        private void PaiEvents(Majiang val, int way)
        {
            if (val.Owner == DeskHelper.Self.MySite && eventsHandsPai != null)
            {
                eventsHandsPai(val, way);
            }
        }

        public void WakeUp()
        {
            for (int site = 0; site < 4; site++)
            {
                foreach (Majiang mj in AllPai[site])
                {
                    mj.WakeUp();
                }
            }
        }

        /// <summary>
        /// Shows every slot of every seat, including slots that held no tile.
        /// </summary>
        public void Show()
        {
            for (int site = 0; site < 4; site++)
            {
                foreach (Majiang mj in AllPai[site])
                {
                    mj.Visible = true;
                }
            }
        }

        /// <summary>
        /// Resets the key points and all tiles for a new round. Unseated uses x rotation 0 at
        /// height 0.11, and seated uses 90 at 0.21. The replay block runs after that choice and
        /// overrides it: all seats get 180 at 0.11, then the local seat, if 0..3, goes back to the
        /// seated 90 / 0.21 pose.
        /// </summary>
        public void Init()
        {
            if (DeskHelper.Self.MySite < 0)
            {
                keyPoint[0].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, 0f, 0f));
                keyPoint[1].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, -90f, 0f));
                keyPoint[2].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, -180f, 0f));
                keyPoint[3].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, 90f, 0f));
                keyPoint[0].localPosition = new UnityEngine.Vector3(2f, 0.11f, -3.7f);
                keyPoint[1].localPosition = new UnityEngine.Vector3(3.7f, 0.11f, 2f);
                keyPoint[2].localPosition = new UnityEngine.Vector3(-2f, 0.11f, 3.7f);
                keyPoint[3].localPosition = new UnityEngine.Vector3(-3.7f, 0.11f, -2f);
            }
            else
            {
                keyPoint[0].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 0f, 0f));
                keyPoint[1].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -90f, 0f));
                keyPoint[2].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -180f, 0f));
                keyPoint[3].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 90f, 0f));
                keyPoint[0].localPosition = new UnityEngine.Vector3(2f, 0.21f, -3.7f);
                keyPoint[1].localPosition = new UnityEngine.Vector3(3.7f, 0.21f, 2f);
                keyPoint[2].localPosition = new UnityEngine.Vector3(-2f, 0.21f, 3.7f);
                keyPoint[3].localPosition = new UnityEngine.Vector3(-3.7f, 0.21f, -2f);
            }
            if (GlobalData.Self.IsReplay)
            {
                keyPoint[0].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(180f, 0f, 0f));
                keyPoint[1].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(180f, -90f, 0f));
                keyPoint[2].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(180f, -180f, 0f));
                keyPoint[3].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(180f, 90f, 0f));
                keyPoint[0].localPosition = new UnityEngine.Vector3(2f, 0.11f, -3.7f);
                keyPoint[1].localPosition = new UnityEngine.Vector3(3.7f, 0.11f, 2f);
                keyPoint[2].localPosition = new UnityEngine.Vector3(-2f, 0.11f, 3.7f);
                keyPoint[3].localPosition = new UnityEngine.Vector3(-3.7f, 0.11f, -2f);
                switch (DeskHelper.Self.MySite)
                {
                    case 0:
                        keyPoint[0].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 0f, 0f));
                        keyPoint[0].localPosition = new UnityEngine.Vector3(2f, 0.21f, -3.7f);
                        break;
                    case 1:
                        keyPoint[1].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -90f, 0f));
                        keyPoint[1].localPosition = new UnityEngine.Vector3(3.7f, 0.21f, 2f);
                        break;
                    case 2:
                        keyPoint[2].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -180f, 0f));
                        keyPoint[2].localPosition = new UnityEngine.Vector3(-2f, 0.21f, 3.7f);
                        break;
                    case 3:
                        keyPoint[3].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 90f, 0f));
                        keyPoint[3].localPosition = new UnityEngine.Vector3(-3.7f, 0.21f, -2f);
                        break;
                    default:
                        break;
                }
            }
            // Every tile returns to its slot in 3D, hidden, with value 1 until the deal methods
            // write the real values.
            for (int site = 0; site < 4; site++)
            {
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[site][i].SetLocalPos(allPaiPos[i]);
                    AllPai[site][i].To3D = true;
                    AllPai[site][i].Visible = false;
                    AllPai[site][i].PaiVal = 1;
                }
            }
        }

        /// <summary>
        /// For the local seat, the currently selected tile is used when it is visible and matches
        /// the value, so the copy the player clicked is the one removed when duplicates exist.
        /// Otherwise the first visible match from slot 0 upward is used. PosDachuFrom records a
        /// point 0.5 above the tile as the start of the discard flight.
        /// </summary>
        public void Chupai(sbyte playerSite, sbyte val)
        {
            if (playerSite == DeskHelper.Self.MySite)
            {
                Majiang selected = GameSDK.Self.CurrSelectPai;
                if (selected != null && selected.Visible && selected.PaiVal == val)
                {
                    selected.Visible = false;
                    _PaiArr.PosDachuFrom = selected.transform.position + new UnityEngine.Vector3(0f, 0.5f, 0f);
                    _PaiArr.ReColor();
                }
                else
                {
                    for (int i = 0; i < AllPai[playerSite].Count; i++)
                    {
                        if (AllPai[playerSite][i].PaiVal == val && AllPai[playerSite][i].Visible)
                        {
                            AllPai[playerSite][i].Visible = false;
                            _PaiArr.PosDachuFrom = AllPai[playerSite][i].transform.position + new UnityEngine.Vector3(0f, 0.5f, 0f);
                            _PaiArr.ReColor();
                            break;
                        }
                    }
                }
            }
            else
            {
                // Other seats' values are not known locally, so a random visible tile is hidden
                // and its position is used as the flight start.
                int index = FindRndPaiHide(playerSite, 1);
                _PaiArr.PosDachuFrom = AllPai[playerSite][index].transform.position + new UnityEngine.Vector3(0f, 0.5f, 0f);
            }
        }

        /// <summary>
        /// In replay every seat's values are known, so each seat is searched by value. The position
        /// is read before the tile is hidden.
        /// </summary>
        public void Replay_Chupai(sbyte playerSite, sbyte val)
        {
            for (int i = 0; i < AllPai[playerSite].Count; i++)
            {
                if (AllPai[playerSite][i].PaiVal == val && AllPai[playerSite][i].Visible)
                {
                    _PaiArr.PosDachuFrom = AllPai[playerSite][i].transform.position + new UnityEngine.Vector3(0f, 0.5f, 0f);
                    AllPai[playerSite][i].Visible = false;
                    _PaiArr.ReColor();
                    break;
                }
            }
        }

        /// <summary>
        /// Hides num visible tiles of a seat and returns the slot used for the flight start. It
        /// takes the visible slot list, picks start = Random.Range(0,100) % (visible - num), and
        /// hides num consecutive entries from there. Example: 13 visible, num 3 gives start 0..9.
        /// If no more than num tiles are visible, nothing is hidden and 0 is returned.
        /// </summary>
        private int FindRndPaiHide(sbyte playerSite, sbyte num)
        {
            int result = 0;
            // For a seat in the hu state with slot 0 visible, slot 0 is hidden first and 0 is
            // returned. Only when num > 1 are further tiles taken from the remaining visible
            // slots.
            if (DeskData.Self.HuStateArray[playerSite])
            {
                if (!AllPai[playerSite][0].Visible)
                {
                    System.Collections.Generic.List<byte> indexes = GetHandsPaiIndex(playerSite);
                    if (indexes.Count > num)
                    {
                        int start = UnityEngine.Random.Range(0, 100) % (indexes.Count - num);
                        for (int i = 0; i < num; i++)
                        {
                            AllPai[playerSite][indexes[start + i]].Visible = false;
                        }
                        result = indexes[start];
                    }
                }
                else
                {
                    AllPai[playerSite][0].Visible = false;
                    result = 0;
                    if (num > 1)
                    {
                        System.Collections.Generic.List<byte> indexes = GetHandsPaiIndex(playerSite);
                        // Slot 0, the first visible index here, was just hidden, so it is dropped
                        // from the candidates.
                        indexes.RemoveAt(0);
                        if (indexes.Count > num)
                        {
                            int start = UnityEngine.Random.Range(0, 100) % (indexes.Count - num);
                            for (int i = 0; i < num - 1; i++)
                            {
                                AllPai[playerSite][indexes[start + i]].Visible = false;
                            }
                            result = indexes[start];
                        }
                    }
                }
            }
            else
            {
                System.Collections.Generic.List<byte> indexes = GetHandsPaiIndex(playerSite);
                if (indexes.Count > num)
                {
                    int start = UnityEngine.Random.Range(0, 100) % (indexes.Count - num);
                    for (int i = 0; i < num; i++)
                    {
                        AllPai[playerSite][indexes[start + i]].Visible = false;
                    }
                    result = indexes[start];
                }
            }
            return result;
        }

        /// <summary>
        /// Ascending slot indexes of the visible tiles. A byte is enough because there are at most
        /// 14 slots.
        /// </summary>
        private System.Collections.Generic.List<byte> GetHandsPaiIndex(sbyte playerSite)
        {
            System.Collections.Generic.List<byte> indexes = new System.Collections.Generic.List<byte>();
            for (int i = 0; i < AllPai[playerSite].Count; i++)
            {
                if (AllPai[playerSite][i].Visible)
                {
                    indexes.Add((byte)i);
                }
            }
            return indexes;
        }

        /// <summary>
        /// Three cases. Another seat with animation runs the Sort coroutine. No animation sorts and
        /// snaps every slot in place with duration -1. The local seat with animation sorts and, if
        /// a tile must be discarded, moves the rightmost tile into slot 0.
        /// </summary>
        public void SortHandsPai(sbyte playerSite, bool needAni)
        {
            if (needAni && playerSite != DeskHelper.Self.MySite)
            {
                VelnetraSDK.Self.StartCoroutine(Sort(playerSite));
            }
            else if (!needAni)
            {
                BubbleSort(playerSite);
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i], -1f);
                }
            }
            else if (needAni && playerSite == DeskHelper.Self.MySite)
            {
                BubbleSort(playerSite);
                // 3n+2 visible tiles (2, 5, 8, 11, 14) means the hand is holding one to discard.
                // The sorted rightmost tile moves to slot 0 so the row shows 3n+1 tiles.
                if (GetHandsPaiIndex(playerSite).Count % 3 == 2)
                {
                    Majiang last = AllPai[playerSite][cnPaiNum - 1];
                    // The tile is inserted at the front before the end is removed. The list
                    // briefly holds 15 entries and returns to 14, with every other tile shifted
                    // one slot right.
                    AllPai[playerSite].Insert(0, last);
                    AllPai[playerSite].RemoveAt(AllPai[playerSite].Count - 1);
                }
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i], -1f);
                }
            }
        }

        /// <summary>
        /// Same as above, but the caller decides through showRightPai whether the rightmost tile
        /// goes to slot 0, instead of the 3n+2 count check. needAni always runs the coroutine, even
        /// for the local seat.
        /// </summary>
        public void SortHandsPai(sbyte playerSite, bool needAni, bool showRightPai)
        {
            if (needAni)
            {
                VelnetraSDK.Self.StartCoroutine(Sort(playerSite));
            }
            else
            {
                BubbleSort(playerSite);
                if (showRightPai)
                {
                    Majiang last = AllPai[playerSite][cnPaiNum - 1];
                    AllPai[playerSite].Insert(0, last);
                    AllPai[playerSite].RemoveAt(AllPai[playerSite].Count - 1);
                }
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i], -1f);
                }
            }
        }

        /// <summary>
        /// Replay variant of the animated sort. Coroutines run on ReplaySDK, and the local seat's
        /// 3n+2 rule still applies.
        /// </summary>
        public void RePlay_SortHandsPai(sbyte playerSite, bool needAni)
        {
            if (!needAni)
            {
                BubbleSort(playerSite);
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i], -1f);
                }
            }
            else if (playerSite == DeskHelper.Self.MySite)
            {
                BubbleSort(playerSite);
                if (GetHandsPaiIndex(playerSite).Count % 3 == 2)
                {
                    Majiang last = AllPai[playerSite][cnPaiNum - 1];
                    AllPai[playerSite].Insert(0, last);
                    AllPai[playerSite].RemoveAt(AllPai[playerSite].Count - 1);
                }
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i], -1f);
                }
            }
            else
            {
                ReplaySDK.Self.StartCoroutine(Sort(playerSite));
            }
        }

        /// <summary>
        /// Animates a drawn tile joining the hand. Slot 0's tile is inserted at 14 - visible +
        /// random % visible, so it lands among the visible slots. Example: 13 visible gives an
        /// index of 1..13. When tiles compare equal, the stable sort keeps their order, so this
        /// random insert decides where the drawn tile ends up among them.
        /// </summary>
        private System.Collections.IEnumerator Sort(sbyte playerSite)
        {
            if (AllPai[playerSite][0].Visible)
            {
                Majiang tmp = AllPai[playerSite][0];
                System.Collections.Generic.List<byte> list = GetHandsPaiIndex(playerSite);
                int tmpidx = cnPaiNum - list.Count + UnityEngine.Random.Range(0, 100) % list.Count;
                // Insert comes before RemoveAt(0) so slot 0's tile is never missing from the list;
                // the count returns to 14.
                AllPai[playerSite].Insert(tmpidx, tmp);
                AllPai[playerSite].RemoveAt(0);
                BubbleSort(playerSite);
                // Sequence: lift (0.1 s), slide to the insert slot (0.3 s), then all tiles slide
                // to their sorted slots (0.1 s) and the end animation plays.
                tmp.PlayAni(MjAni.mjMoveBeg, false);
                yield return new UnityEngine.WaitForSeconds(0.1f);
                tmp.MoveTo(allPaiPos[tmpidx], 0.3f);
                yield return new UnityEngine.WaitForSeconds(0.3f);
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i], 0.1f);
                }
                yield return new UnityEngine.WaitForSeconds(0.1f);
                tmp.PlayAni(MjAni.mjMoveEnd, true);
            }
            else
            {
                // With no drawn tile in slot 0, the hand is sorted and every tile slides 0.3 s to
                // its slot.
                BubbleSort(playerSite);
                for (int i = 0; i < cnPaiNum; i++)
                {
                    AllPai[playerSite][i].MoveTo(allPaiPos[i], 0.3f);
                }
            }
        }

        /// <summary>
        /// Stable bubble sort, in place, that moves the smallest element down to index i on each
        /// pass. Hidden tiles go before visible ones, suits are ordered from the higher code to the
        /// lower, and values ascend within a suit. Example: visible [suit1 v3, suit2 v1] swaps to
        /// [suit2 v1, suit1 v3]. Lists of zero or one tile are left as they are.
        /// </summary>
        private void BubbleSort(sbyte playerSite)
        {
            System.Collections.Generic.List<Majiang> hand = AllPai[playerSite];
            int last = hand.Count - 1;
            if (last <= 0)
            {
                return;
            }
            for (int i = 0; i < last; i++)
            {
                for (int j = last; j > i; j--)
                {
                    bool swap;
                    // When visibility differs, the pair swaps only if the left tile is the visible
                    // one, so hidden tiles sink to the low slots.
                    if (hand[j].Visible != hand[j - 1].Visible)
                    {
                        swap = hand[j - 1].Visible;
                    }
                    else if (hand[j].Huase == hand[j - 1].Huase)
                    {
                        swap = hand[j].PaiVal < hand[j - 1].PaiVal;
                    }
                    else
                    {
                        swap = cmpHuase(hand[j].Huase, hand[j - 1].Huase);
                    }
                    if (swap)
                    {
                        Majiang tmp = hand[j];
                        hand[j] = hand[j - 1];
                        hand[j - 1] = tmp;
                    }
                }
            }
        }

        /// <summary>
        /// True when h1 is larger, which moves the higher suit code toward slot 0.
        /// </summary>
        private bool cmpHuase(sbyte h1, sbyte h2)
        {
            return h1 > h2;
        }

        /// <summary>
        /// True when the local seat holds 3n+2 visible tiles, the same count that SortHandsPai uses
        /// to move a tile into slot 0.
        /// </summary>
        public bool CanChupai
        {
            get { return GetHandsPaiIndex(DeskHelper.Self.MySite).Count % 3 == 2; }
        }

        /// <summary>
        /// Number of tiles each operation takes out of the hand: PENG 2, MGANG 3, AGANG 4, and 1
        /// for the single-tile operations. Any other operation returns without change. The local
        /// seat hides by value; other seats lose random tiles.
        /// </summary>
        public void HideOperPai(sbyte playerSite, _PaiOper oper, sbyte val)
        {
            sbyte count;
            switch (oper)
            {
                case _PaiOper.PENG:
                    count = 2;
                    break;
                case _PaiOper.MGANG:
                    count = 3;
                    break;
                case _PaiOper.AGANG:
                    count = 4;
                    break;
                case _PaiOper.BGANG:
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                    count = 1;
                    break;
                default:
                    return;
            }
            if (playerSite == DeskHelper.Self.MySite)
            {
                for (int i = 0; i < count; i++)
                {
                    FindAndHide(val, playerSite);
                }
            }
            else
            {
                FindRndPaiHide(playerSite, count);
            }
        }

        /// <summary>
        /// In replay every seat's values are known, so tiles are always hidden by value, using the
        /// same counts as HideOperPai.
        /// </summary>
        public void RePlay_HideOperPai(sbyte playerSite, _PaiOper oper, sbyte val)
        {
            int count;
            switch (oper)
            {
                case _PaiOper.PENG:
                    count = 2;
                    break;
                case _PaiOper.MGANG:
                    count = 3;
                    break;
                case _PaiOper.AGANG:
                    count = 4;
                    break;
                case _PaiOper.BGANG:
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                    count = 1;
                    break;
                default:
                    return;
            }
            for (int i = 0; i < count; i++)
            {
                FindAndHide(val, playerSite);
            }
        }

        /// <summary>
        /// Hides one copy of the value. Does nothing if no visible tile has it.
        /// </summary>
        public void FindAndHide(sbyte pai, sbyte playerSite)
        {
            Majiang mj = FindPai(pai, playerSite);
            if (mj != null)
            {
                mj.Visible = false;
            }
        }

        /// <summary>
        /// Scans from slot 0 upward, so a matching drawn tile in slot 0 is found before copies in
        /// the row.
        /// </summary>
        public Majiang FindPai(sbyte pai, sbyte playerSite)
        {
            foreach (Majiang mj in AllPai[playerSite])
            {
                if (mj.PaiVal == pai && mj.Visible)
                {
                    return mj;
                }
            }
            return null;
        }

        /// <summary>
        /// Greys every visible local tile.
        /// </summary>
        public void TingColor()
        {
            foreach (Majiang mj in AllPai[DeskHelper.Self.MySite])
            {
                if (mj.Visible)
                {
                    _PaiArr.ChangeColor(mj, MjColor.unclick);
                }
            }
        }

        /// <summary>
        /// Reveals a seat's hand. Unseated players and replays first restore every key point to the
        /// seated 90° pose at height 0.21. start1 skips slot 0 so the drawn tile does not fall with
        /// the rest.
        /// </summary>
        public void PlayEnd(sbyte playerSite, bool start1)
        {
            if (DeskHelper.Self.MySite < 0 || GlobalData.Self.IsReplay)
            {
                keyPoint[0].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 0f, 0f));
                keyPoint[1].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -90f, 0f));
                keyPoint[2].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -180f, 0f));
                keyPoint[3].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 90f, 0f));
                keyPoint[0].localPosition = new UnityEngine.Vector3(2f, 0.21f, -3.7f);
                keyPoint[1].localPosition = new UnityEngine.Vector3(3.7f, 0.21f, 2f);
                keyPoint[2].localPosition = new UnityEngine.Vector3(-2f, 0.21f, 3.7f);
                keyPoint[3].localPosition = new UnityEngine.Vector3(-3.7f, 0.21f, -2f);
            }
            int start = start1 ? 1 : 0;
            for (int i = start; i < cnPaiNum; i++)
            {
                if (AllPai[playerSite][i].Visible)
                {
                    AllPai[playerSite][i].PlayAni(MjAni.mjDaopai, true);
                }
            }
            PlaySound("daopai", 0.2f);
        }

        /// <summary>
        /// Like PlayEnd, but the key points are always reset and the local tiles are switched to 3D
        /// before the reveal.
        /// </summary>
        public void Repaly_PlayEnd(sbyte playerSite, bool start1)
        {
            keyPoint[0].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 0f, 0f));
            keyPoint[1].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -90f, 0f));
            keyPoint[2].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -180f, 0f));
            keyPoint[3].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 90f, 0f));
            keyPoint[0].localPosition = new UnityEngine.Vector3(2f, 0.21f, -3.7f);
            keyPoint[1].localPosition = new UnityEngine.Vector3(3.7f, 0.21f, 2f);
            keyPoint[2].localPosition = new UnityEngine.Vector3(-2f, 0.21f, 3.7f);
            keyPoint[3].localPosition = new UnityEngine.Vector3(-3.7f, 0.21f, -2f);
            To3D();
            int start = start1 ? 1 : 0;
            for (int i = start; i < cnPaiNum; i++)
            {
                if (AllPai[playerSite][i].Visible)
                {
                    AllPai[playerSite][i].PlayAni(MjAni.mjDaopai, true);
                }
            }
            PlaySound("daopai", 0.2f);
        }

        /// <summary>
        /// Raises only the given seat's key point to the seated 90° / 0.21 pose; seats outside 0..3
        /// change nothing.
        /// </summary>
        public void Replay_PlayerHuAni(sbyte playerSite, sbyte pai)
        {
            switch (playerSite)
            {
                case 0:
                    keyPoint[0].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 0f, 0f));
                    keyPoint[0].localPosition = new UnityEngine.Vector3(2f, 0.21f, -3.7f);
                    break;
                case 1:
                    keyPoint[1].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -90f, 0f));
                    keyPoint[1].localPosition = new UnityEngine.Vector3(3.7f, 0.21f, 2f);
                    break;
                case 2:
                    keyPoint[2].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, -180f, 0f));
                    keyPoint[2].localPosition = new UnityEngine.Vector3(-2f, 0.21f, 3.7f);
                    break;
                case 3:
                    keyPoint[3].localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(90f, 90f, 0f));
                    keyPoint[3].localPosition = new UnityEngine.Vector3(-3.7f, 0.21f, -2f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the winning tile in slot 0. If a discard is on the table, slot 0 starts at that
        /// discard's transform, takes the winning value and moves back to slot 0. If there is no
        /// discard, the value is written only for other seats, since the local slot 0 already holds
        /// it. Clicks are then disabled.
        /// </summary>
        public void ReOperHu(sbyte playerSite, sbyte pai)
        {
            Majiang first = AllPai[playerSite][0];
            if (_PaiArr.CurrDachuPai != null)
            {
                first.MoveTo(null, _PaiArr.CurrDachuPai.transform, -1f);
                first.Visible = true;
                first.PaiVal = pai;
                first.MoveBack(allPaiPos[0], -1f);
                first.PlayAni(MjAni.mjDaopai, true);
            }
            else
            {
                if (playerSite != DeskHelper.Self.MySite)
                {
                    first.PaiVal = pai;
                }
                first.PlayAni(MjAni.mjDaopai, true);
            }
            OpenEvents(false);
        }

        public void ReOperChaHZ()
        {
            OpenEvents(false);
            To3D();
        }

        /// <summary>
        /// Enables or disables clicks on the local hand; unseated players return at once. Disabling
        /// also deselects every visible tile, but a seat in the hu state keeps slot 0 enabled.
        /// Enabling in the hu state enables only slot 0; otherwise every visible tile is enabled.
        /// </summary>
        public void OpenEvents(bool val)
        {
            sbyte mySite = DeskHelper.Self.MySite;
            if (mySite < 0)
            {
                return;
            }
            if (!val)
            {
                foreach (Majiang mj in AllPai[mySite])
                {
                    if (mj.Visible)
                    {
                        mj.ISelected = false;
                        mj.EventsEnable = val;
                    }
                }
                if (DeskData.Self.HuStateArray[mySite])
                {
                    AllPai[mySite][0].EventsEnable = true;
                }
            }
            else if (DeskData.Self.HuStateArray[mySite])
            {
                AllPai[mySite][0].EventsEnable = val;
            }
            else
            {
                foreach (Majiang mj in AllPai[mySite])
                {
                    if (mj.Visible)
                    {
                        mj.EventsEnable = val;
                    }
                }
            }
        }

        /// <summary>
        /// Switches only the visible local tiles to 3D; unseated players return at once.
        /// </summary>
        private void To3D()
        {
            if (DeskHelper.Self.MySite < 0)
            {
                return;
            }
            foreach (Majiang mj in AllPai[DeskHelper.Self.MySite])
            {
                if (mj.Visible)
                {
                    mj.To3D = true;
                }
            }
        }

        public void test()
        {
            AllPai[0][0].To2D = true;
            AllPai[0][0].PlayAni(MjAni.mjStandBigAni, true);
        }

        /// <summary>
        /// Kong-type and BUHUA operations. After these, Qipai plays the enlarged stand animation on
        /// the drawn tile.
        /// </summary>
        private static bool IsGangOper(_PaiOper oper)
        {
            return oper == _PaiOper.MGANG || oper == _PaiOper.BGANG || oper == _PaiOper.AGANG
                || oper == _PaiOper.PIZIG || oper == _PaiOper.LAIZIG || oper == _PaiOper.BUHUA;
        }

        /// <summary>
        /// A draw into slot 0. The local seat gets the value, 2D mode and laizi marks. For another
        /// seat that already shows a tile in slot 0, sorting first moves that tile to the visible
        /// end, freeing slot 0 (now hidden) to be shown again. Example: 13 visible including slot 0
        /// becomes slots 1..13 plus a new slot 0.
        /// </summary>
        public void Qipai(sbyte playerSite, _PaiOper oper, sbyte val)
        {
            Majiang first = AllPai[playerSite][0];
            if (playerSite == DeskHelper.Self.MySite)
            {
                first.PaiVal = val;
                first.To2D = true;
                if (IsGangOper(oper))
                {
                    first.PlayAni(MjAni.mjStandBigAni, true);
                }
                first.SetLaizi(_PaiArr.LaiziArr, _PaiArr.GangArr);
            }
            else if (first.Visible)
            {
                SortHandsPai(playerSite, false);
                AllPai[playerSite][0].Visible = true;
            }
            else
            {
                first.Visible = true;
            }
        }

        /// <summary>
        /// Replay draw: the local seat is shown in 2D and the others in 3D. Every seat gets the
        /// value, the kong animation and the laizi marks.
        /// </summary>
        public void RePlay_Qipai(sbyte playerSite, _PaiOper oper, sbyte val)
        {
            Majiang first = AllPai[playerSite][0];
            if (playerSite == DeskHelper.Self.MySite)
            {
                first.To2D = true;
            }
            else
            {
                first.To3D = true;
            }
            first.PaiVal = val;
            if (IsGangOper(oper))
            {
                first.PlayAni(MjAni.mjStandBigAni, true);
            }
            first.SetLaizi(_PaiArr.LaiziArr, _PaiArr.GangArr);
        }

        /// <summary>
        /// Writes the dealt values for the local seat only. The dealer starts at slot 0 and the
        /// others at slot 1. Example: a local dealer with 14 entries fills slots 0..13; a
        /// non-dealer with 13 fills slots 1..13.
        /// </summary>
        public void SetPlayerHandsPai(sbyte ZhuangSite, System.Collections.Generic.List<IndexPai> paiArr)
        {
            if (DeskHelper.Self.MySite < 0)
            {
                return;
            }
            int index = 1;
            if (ZhuangSite == DeskHelper.Self.MySite)
            {
                index = 0;
            }
            foreach (IndexPai pai in paiArr)
            {
                if (pai.playerSite == DeskHelper.Self.MySite)
                {
                    AllPai[DeskHelper.Self.MySite][index].PaiVal = pai.paiVal;
                    index++;
                }
            }
        }

        /// <summary>
        /// Replay keeps one write cursor per seat, starting at 1, or 0 for the dealer, and advances
        /// it for each entry of that seat.
        /// </summary>
        public void Replay_SetPlayerHandsPai(sbyte zhuangSite, System.Collections.Generic.List<IndexPai> paiArr)
        {
            int[] indexes = new int[4];
            for (int site = 0; site < 4; site++)
            {
                indexes[site] = 1;
            }
            indexes[zhuangSite] = 0;
            foreach (IndexPai pai in paiArr)
            {
                AllPai[pai.playerSite][indexes[pai.playerSite]].PaiVal = pai.paiVal;
                indexes[pai.playerSite]++;
            }
        }

        /// <summary>
        /// Shows num tiles starting at slot index; a range past slot 13 is ignored. Local tiles
        /// turn 2D with the stand animation. Other seats' tiles are shown, and they animate only
        /// when the viewer is seated.
        /// </summary>
        public void Fapai(sbyte playerSite, int index, byte num)
        {
            if (index + num > cnPaiNum)
            {
                return;
            }
            for (int i = 0; i < num; i++)
            {
                Majiang mj = AllPai[playerSite][index + i];
                if (playerSite == DeskHelper.Self.MySite)
                {
                    mj.To2D = true;
                    mj.PlayAni(MjAni.mjStandAni, true);
                }
                else
                {
                    mj.Visible = true;
                    if (DeskHelper.Self.MySite > -1)
                    {
                        mj.PlayAni(MjAni.mjStandAni1, true);
                    }
                }
            }
            SoundHelper.Self.PlaySound("qipai", 3, 1f, 1.5f);
        }

        /// <summary>
        /// Replay deal: every seat animates, the local seat in 2D and the others in 3D.
        /// </summary>
        public void RePlay_Fapai(sbyte playerSite, int index, byte num)
        {
            if (index + num > cnPaiNum)
            {
                return;
            }
            for (int i = 0; i < num; i++)
            {
                Majiang mj = AllPai[playerSite][index + i];
                if (playerSite == DeskHelper.Self.MySite)
                {
                    mj.To2D = true;
                }
                else
                {
                    mj.To3D = true;
                }
                mj.PlayAni(MjAni.mjStandAni, true);
                mj.Visible = true;
            }
            SoundHelper.Self.PlaySound("qipai", 3, 1f, 1.5f);
        }

        /// <summary>
        /// Greys visible local tiles whose value is not a key of CanDachuTingDic.
        /// </summary>
        public void LockTingPai()
        {
            foreach (Majiang mj in AllPai[DeskHelper.Self.MySite])
            {
                if (mj.Visible && !DeskData.Self.CanDachuTingDic.ContainsKey(mj.PaiVal))
                {
                    _PaiArr.ChangeColor(mj, MjColor.unclick);
                }
            }
        }

        public void UnLockTingPai()
        {
            _PaiArr.UnLockColor();
        }

        /// <summary>
        /// Flags visible local tiles whose value is a key of CanDachuTingDic and clears the flag on
        /// every other tile, hidden ones included.
        /// </summary>
        public void SetTingFlagPai()
        {
            foreach (Majiang mj in AllPai[DeskHelper.Self.MySite])
            {
                if (mj.Visible && DeskData.Self.CanDachuTingDic.ContainsKey(mj.PaiVal))
                {
                    mj.SetTingFlag();
                }
                else
                {
                    mj.HideTingFlag();
                }
            }
        }

        /// <summary>
        /// Passes the entry for the tile's value to the ting panel, or null when the value is not a
        /// key. Hidden tiles are ignored.
        /// </summary>
        public void ShowSelectTingPai(Majiang currmj)
        {
            if (!currmj.Visible)
            {
                return;
            }
            if (DeskData.Self.CanDachuTingDic.ContainsKey(currmj.PaiVal))
            {
                Ui_xuelch_uiGameOper.Self.ShowTingArr(DeskData.Self.CanDachuTingDic[currmj.PaiVal]);
            }
            else
            {
                Ui_xuelch_uiGameOper.Self.ShowTingArr(null);
            }
        }

        public void HideTingFlagPai()
        {
            if (DeskHelper.Self.MySite >= 0)
            {
                foreach (Majiang mj in AllPai[DeskHelper.Self.MySite])
                {
                    mj.HideTingFlag();
                }
            }
        }

        /// <summary>
        /// Highlights up to the operation's tile count of matching local tiles: PENG 2, MGANG 3,
        /// AGANG 4, one for BGANG, PIZIG and LAIZIG. BUHUA falls to the default and highlights
        /// nothing.
        /// </summary>
        public void ActiveOperPai(_PlayerOper oper)
        {
            sbyte val = oper.PaiVal;
            switch (oper.PaiOper)
            {
                case _PaiOper.PENG:
                    FindpaiChangecol(val, 2);
                    break;
                case _PaiOper.MGANG:
                    FindpaiChangecol(val, 3);
                    break;
                case _PaiOper.AGANG:
                    FindpaiChangecol(val, 4);
                    break;
                case _PaiOper.BGANG:
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                    FindpaiChangecol(val);
                    break;
                default:
                    break;
            }
        }

        private void FindpaiChangecol(sbyte val)
        {
            Majiang mj = FindPai(val, DeskHelper.Self.MySite);
            if (mj != null)
            {
                _PaiArr.ChangeColor(mj, MjColor.active);
            }
        }

        /// <summary>
        /// Highlights the first count visible matches, scanning from slot 0.
        /// </summary>
        private void FindpaiChangecol(sbyte val, sbyte count)
        {
            int found = 0;
            foreach (Majiang mj in AllPai[DeskHelper.Self.MySite])
            {
                if (found < count && mj.PaiVal == val && mj.Visible)
                {
                    _PaiArr.ChangeColor(mj, MjColor.active);
                    found++;
                }
            }
        }

        /// <summary>
        /// Reveals other seats' actual hands. When a last tile is given, one copy is removed from
        /// that seat's list (this changes the caller's list), the rest are laid out from slot 0,
        /// sorted so they fill the high slots, and slot 0 then shows the last tile. Example: 14
        /// values with last 5 gives 13 in slots 1..13 and 5 in slot 0.
        /// </summary>
        public void SetLeftPai(System.Collections.Generic.List<sbyte>[] PlayerHandpai, sbyte[] lastpai)
        {
            for (sbyte site = 0; site < 4; site++)
            {
                if (site == DeskHelper.Self.MySite)
                {
                    continue;
                }
                sbyte last = lastpai[site];
                if (last > 0)
                {
                    PlayerHandpai[site].Remove(last);
                    AllPai[site].ForEach(mj => mj.Visible = false);
                    for (int i = 0; i < PlayerHandpai[site].Count; i++)
                    {
                        AllPai[site][i].Visible = true;
                        AllPai[site][i].PaiVal = PlayerHandpai[site][i];
                    }
                    SortHandsPai(site, false, false);
                    AllPai[site][0].Visible = true;
                    AllPai[site][0].PaiVal = last;
                }
                else
                {
                    // Without a last tile, slot 0's previous value is kept and restored after the
                    // sort. Values of 1 or less, including the -1 used when slot 0 was hidden, are
                    // not restored.
                    sbyte firstVal = -1;
                    if (AllPai[site][0].Visible)
                    {
                        firstVal = AllPai[site][0].PaiVal;
                    }
                    AllPai[site].ForEach(mj => mj.Visible = false);
                    for (int i = 0; i < PlayerHandpai[site].Count; i++)
                    {
                        AllPai[site][i].Visible = true;
                        AllPai[site][i].PaiVal = PlayerHandpai[site][i];
                    }
                    SortHandsPai(site, false, false);
                    if (firstVal > 1)
                    {
                        AllPai[site][0].Visible = true;
                        AllPai[site][0].PaiVal = firstVal;
                    }
                }
            }
            // Clicks end up disabled, and the local hand switches to 3D unless
            // GameSDK.Self.IsIeAni is set.
            OpenEvents(false);
            if (!GameSDK.Self.IsIeAni)
            {
                To3D();
            }
        }

        /// <summary>
        /// Rebuilds a seat's hand after reconnecting. 3n+2 tiles outside the exchange phase means
        /// one is a drawn tile for slot 0. For the local seat, that tile's value comes from the
        /// last operation when it was the local seat's own FAPAI_2 draw; otherwise the last list
        /// entry is used.
        /// </summary>
        public void ReFapai(sbyte psite, System.Collections.Generic.List<sbyte> pailist, Reconnect_oper lastopt, bool ishuanging)
        {
            bool hasDrawn = false;
            sbyte drawnVal = 0;
            int count = pailist.Count;
            bool lastWasDraw = false;
            bool isMe = psite == DeskHelper.Self.MySite;
            if (count % 3 == 2 && !ishuanging)
            {
                hasDrawn = true;
                if (isMe)
                {
                    if (lastopt != null && lastopt.oper == _PaiOper.FAPAI_2 && lastopt.site == DeskHelper.Self.MySite)
                    {
                        drawnVal = lastopt.pai_val;
                        lastWasDraw = true;
                    }
                    else
                    {
                        drawnVal = pailist[pailist.Count - 1];
                    }
                }
            }
            if (hasDrawn)
            {
                if (isMe)
                {
                    pailist.Remove(drawnVal);
                    // Fills slots from 13 downward. Example: 14 tiles give list[0..12] in slots
                    // 13..1. The sort then orders them before slot 0 gets the drawn value.
                    for (int i = 1; i <= count - 1; i++)
                    {
                        Majiang mj = AllPai[psite][cnPaiNum - i];
                        mj.PaiVal = pailist[i - 1];
                        mj.To2D = true;
                        mj.Visible = true;
                    }
                    SortHandsPai(psite, false, false);
                    AllPai[psite][0].PaiVal = drawnVal;
                    AllPai[psite][0].To2D = true;
                    AllPai[psite][0].Visible = true;
                    // When the drawn value was only the last list entry, the hand is sorted again
                    // with the rightmost tile moved to slot 0, replacing the guessed placement.
                    if (!lastWasDraw)
                    {
                        SortHandsPai(psite, false, true);
                    }
                }
                else
                {
                    // For other seats only visibility is restored; their values are not known
                    // here.
                    for (int i = 1; i <= count - 1; i++)
                    {
                        AllPai[psite][cnPaiNum - i].Visible = true;
                    }
                    AllPai[psite][0].Visible = true;
                }
            }
            else if (isMe)
            {
                for (int i = 1; i <= count; i++)
                {
                    Majiang mj = AllPai[psite][cnPaiNum - i];
                    mj.PaiVal = pailist[i - 1];
                    mj.To2D = true;
                    mj.Visible = true;
                }
                SortHandsPai(psite, false, false);
            }
            else
            {
                for (int i = 1; i <= count; i++)
                {
                    AllPai[psite][cnPaiNum - i].Visible = true;
                }
            }
        }

        /// <summary>
        /// Removes the three exchange tiles. The local seat hides exactly three selected tiles, or
        /// else the stored exchange values. Other seats lose three random tiles. The seat is then
        /// re-sorted without animation so the gaps move to the low slots.
        /// </summary>
        public void DecideHuanpai(sbyte pidx)
        {
            if (pidx == DeskHelper.Self.MySite)
            {
                if (GetAllSelectPaiInMyHands().Count == 3)
                {
                    foreach (Majiang mj in GetAllSelectPaiInMyHands())
                    {
                        mj.Visible = false;
                    }
                }
                else
                {
                    foreach (sbyte val in DeskData.Self.MyHuanpaiValList)
                    {
                        FindAndHide(val, pidx);
                    }
                }
            }
            else
            {
                FindRndPaiHide(pidx, 3);
            }
            Self.SortHandsPai(pidx, false, false);
        }

        /// <summary>
        /// Replay hides the listed values for the seat and re-sorts it without animation.
        /// </summary>
        public void Replay_DecideHuanpai(sbyte pidx, System.Collections.Generic.List<sbyte> huanpailist)
        {
            foreach (sbyte val in huanpailist)
            {
                FindAndHide(val, pidx);
            }
            SortHandsPai(pidx, false);
        }

        public System.Collections.Generic.List<Majiang> GetAllSelectPaiInMyHands()
        {
            System.Collections.Generic.List<Majiang> selected = new System.Collections.Generic.List<Majiang>();
            foreach (Majiang mj in AllPai[DeskHelper.Self.MySite])
            {
                if (mj.Visible && mj.ISelected)
                {
                    selected.Add(mj);
                }
            }
            return selected;
        }

        /// <summary>
        /// Places the received exchange tiles. A seat with 11 visible tiles starts at slot 0; any
        /// other count starts at slot 1, so slot 0 stays free. Example: a non-dealer at 10 tiles
        /// has hidden slots 0..3 after sorting, and the three new tiles fill slots 1..3. Local
        /// values are written unless isgaunz is 1.
        /// </summary>
        public void EndHuanpai(System.Collections.Generic.List<sbyte> paivallist, byte isgaunz)
        {
            for (sbyte site = 0; site < 4; site++)
            {
                sbyte start = (sbyte)(GetHandsPaiNum(site) == 11 ? 0 : 1);
                if (site == DeskHelper.Self.MySite && isgaunz != 1)
                {
                    int index = start;
                    foreach (sbyte val in paivallist)
                    {
                        AllPai[site][index].PaiVal = val;
                        index++;
                    }
                }
                HuanpaiFapai(site, start, (sbyte)paivallist.Count);
            }
        }

        /// <summary>
        /// Replay writes and shows the received values for every seat from the same start slot, in
        /// 2D for the local seat.
        /// </summary>
        public void Replay_EndHuanpai(System.Collections.Generic.List<sbyte>[] huanhuipaivallist)
        {
            for (sbyte site = 0; site < 4; site++)
            {
                int index = GetHandsPaiNum(site) == 11 ? 0 : 1;
                foreach (sbyte val in huanhuipaivallist[site])
                {
                    AllPai[site][index].PaiVal = val;
                    AllPai[site][index].Visible = true;
                    if (site == DeskHelper.Self.MySite)
                    {
                        AllPai[site][index].To2D = true;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Counts visible tiles across the cnPaiNum slots.
        /// </summary>
        public sbyte GetHandsPaiNum(sbyte playerIndex)
        {
            sbyte count = 0;
            for (int i = 0; i < cnPaiNum; i++)
            {
                if (AllPai[playerIndex][i].Visible)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Shows num slots from index, ignoring ranges past slot 13. Unseated viewers get 3D, the
        /// local seat gets 2D, and other seats are shown. The sound plays on every accepted call.
        /// </summary>
        public void HuanpaiFapai(int playerIndex, int index, sbyte num)
        {
            if (index + num > cnPaiNum)
            {
                return;
            }
            for (int i = 0; i < num; i++)
            {
                Majiang mj = AllPai[playerIndex][index + i];
                if (DeskHelper.Self.MySite < 0)
                {
                    mj.To3D = true;
                }
                else if (playerIndex == DeskHelper.Self.MySite)
                {
                    mj.To2D = true;
                }
                else
                {
                    mj.Visible = true;
                }
            }
            SoundHelper.Self.PlaySound("qipai", 3, 1f, 1.5f);
        }

        public void Replay_HuanpaiFapai(int playerIndex, int index, sbyte num)
        {
            if (index + num > cnPaiNum)
            {
                return;
            }
            for (int i = 0; i < num; i++)
            {
                Majiang mj = AllPai[playerIndex][index + i];
                if (playerIndex == DeskHelper.Self.MySite)
                {
                    mj.To2D = true;
                }
                else
                {
                    mj.Visible = true;
                }
            }
            SoundHelper.Self.PlaySound("qipai", 3, 1f, 1.5f);
        }

        /// <summary>
        /// True when the local hand has at least three visible tiles of the candidate's suit and no
        /// more than two are already selected, so that selecting this tile keeps the total at three
        /// or fewer.
        /// </summary>
        public bool CanHuanByPaival(sbyte paival)
        {
            _HuaSe huase = _MJHelper.Self.GetHuaseByPaiVal(paival);
            int count = 0;
            foreach (Majiang mj in AllPai[DeskHelper.Self.MySite])
            {
                if (mj.Visible && _MJHelper.Self.GetHuaseByPaiVal(mj.PaiVal) == huase)
                {
                    count++;
                }
            }
            return count >= 3 && GetAllSelectPaiInMyHands().Count <= 2;
        }

        /// <summary>
        /// Disables clicks on visible local tiles whose suit differs from the selected tile's, so
        /// exchange picks stay in one suit.
        /// </summary>
        public void LockOtherHuasePai(sbyte selectpaival)
        {
            _HuaSe huase = _MJHelper.Self.GetHuaseByPaiVal(selectpaival);
            foreach (Majiang mj in AllPai[DeskHelper.Self.MySite])
            {
                if (mj.Visible && _MJHelper.Self.GetHuaseByPaiVal(mj.PaiVal) != huase)
                {
                    mj.EventsEnable = false;
                }
            }
        }

        /// <summary>
        /// The drawn tile in slot 0, or null when that slot is hidden.
        /// </summary>
        public Majiang GetPlayerLastMajiang(sbyte pidx)
        {
            if (AllPai[pidx][0].Visible)
            {
                return AllPai[pidx][0];
            }
            return null;
        }

        /// <summary>
        /// Counts visible tiles per value in a 46-entry array indexed by value. Values must lie in
        /// 0..45, or the index goes out of range.
        /// </summary>
        public sbyte[] GetPlayerPai(sbyte playerindex)
        {
            sbyte[] counts = new sbyte[46];
            foreach (Majiang mj in AllPai[playerindex])
            {
                if (mj.Visible)
                {
                    counts[mj.PaiVal]++;
                }
            }
            return counts;
        }

        /// <summary>
        /// Plays the falling animation on slot 0 of the current seat when a discard is on the
        /// table. If the current seat is not the local seat, is not in the hu state, and the viewer
        /// is seated, its visible slots 1..13 also play mjPupai.
        /// </summary>
        public void HupaiAni(DeskData data)
        {
            sbyte site = data.CurrPlayerSite;
            if (_PaiArr.CurrDachuPai != null)
            {
                AllPai[site][0].PlayAni(MjAni.mjDaopai, true);
            }
            if (site != DeskHelper.Self.MySite && !DeskData.Self.HuStateArray[site] && DeskHelper.Self.MySite > -1)
            {
                for (int i = 1; i < cnPaiNum; i++)
                {
                    if (AllPai[site][i].Visible)
                    {
                        AllPai[site][i].PlayAni(MjAni.mjPupai, true);
                    }
                }
            }
        }

        /// <summary>
        /// Replay drops only slot 0, and only when a discard is on the table.
        /// </summary>
        public void Replay_HupaiAni(sbyte pindex)
        {
            if (_PaiArr.CurrDachuPai != null)
            {
                AllPai[pindex][0].PlayAni(MjAni.mjDaopai, true);
            }
        }

        /// <summary>
        /// Reconnect variant of HupaiAni, keyed on CurrHuSite. It touches only slots 1..13 and
        /// passes false to PlayAni.
        /// </summary>
        public void ReHupaiAni(DeskData data)
        {
            sbyte site = data.CurrHuSite;
            if (site != DeskHelper.Self.MySite && !DeskData.Self.HuStateArray[site] && DeskHelper.Self.MySite > -1)
            {
                for (int i = 1; i < cnPaiNum; i++)
                {
                    if (AllPai[site][i].Visible)
                    {
                        AllPai[site][i].PlayAni(MjAni.mjPupai, false);
                    }
                }
            }
        }
    }
}
