/*
 * Drives the mahjong operation panel. It is a lazily created singleton that turns the player's
 * available operations, read from GameSDK, into up to six visible buttons, plus two nested popups:
 * one listing waiting tiles with their remaining counts, and one for choosing among several gang
 * or chi options. ShowOper starts a coroutine that waits for the server hu query, sets one flag
 * per button, lays out the visible buttons from right to left, or sends an automatic pass when
 * nothing is available. Click, hover and press handlers map a button's numeric GameObject name to
 * an operation and report the chosen _PlayerOper through G_OperRet. DeskData fields such as
 * TingPaiOper, InChaTing and CantPengArr are read and written here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace xuelch
{

    public class Ui_xuelch_uiGameOper : UIBase
    {

        /// <summary>
        /// The Grid must contain children named "0" up to btnNum-1, and every _MjBtnClick value
        /// used below to index objBtns must be below this count.
        /// </summary>
        const int btnNum = 6;  //6个操作按钮
        /// <summary>
        /// Indexed by _MjBtnClick values; each button's GameObject name is its own index, which the
        /// handlers parse back with int.Parse.
        /// </summary>
        GameObject[] objBtns; //操作按钮
        GameObject operBtnroot;//操作按钮表
        frmTingArr ObjTingFrm;
        frmSelect ObjSelectFrm;

        /// <summary>
        /// Stays null until Self is first read, so StaticHide and Init do nothing before the panel
        /// has been loaded.
        /// </summary>
        private static Ui_xuelch_uiGameOper self = null;
        public static void StaticHide()
        {
            if (self != null)
                self.Hide();
        }
        public static Ui_xuelch_uiGameOper Self
        {
            get
            {
                if (self == null)
                {
                    // First access both constructs the panel and binds its UI, so every later
                    // member can assume objBtns and both popups exist.
                    self = new Ui_xuelch_uiGameOper();
                    self.LoadGame();
                }
                return self;
            }
        }

        protected override void LoadGame()
        {
            formName = "ui_xuelch_gameoper";
            base.LoadGame();

            // All lookups use TranSelf and therefore come after base.LoadGame.
            operBtnroot = TranSelf.FindChild("left/btns").gameObject;
            //操作按钮初始化
            objBtns = new GameObject[btnNum];
            for (int i = 0; i < btnNum; i++)
            {
                objBtns[i] = TranSelf.FindChild("left/btns/Grid/" + i).gameObject;
                // One listener per button for click, hover and press; each handler identifies the
                // button only by parsing its name.
                UIEventListener.Get(objBtns[i]).onClick = OnButtonClick;
                UIEventListener.Get(objBtns[i]).onHover = OnButtonHover;
                UIEventListener.Get(objBtns[i]).onPress = OnButtonPress;
            }
            //弹窗
            ObjTingFrm = new frmTingArr(TranSelf.FindChild("bottom/ctingpais"));
            ObjSelectFrm = new frmSelect(TranSelf.FindChild("bottom/operpais"));
        }
        //初始化
        public static void Init()
        {
            // Resets the panel: Show(null) closes the ting popup, and the root and every button
            // are hidden.
            if (self != null)
            {
                self.ObjTingFrm.Show(null);
                self.operBtnroot.SetActive(false);
                sbyte i;
                for (i = 0; i < btnNum; i++)
                    self.objBtns[i].SetActive(false);
            }
        }

        public void ShowOper(sbyte wantOper)
        {

            // The work runs as a coroutine on VelnetraSDK.Self because it may have to wait several
            // frames. wantOper is a seat bitmask; see the auto-pass branch at the end of showoper.
            VelnetraSDK.Self.StartCoroutine(showoper(wantOper));

        }

        //显示可操作按钮
        private IEnumerator showoper(sbyte wantOper)//IEnumerator
        {
            // TingPaiOper is cleared first, and the checks below then OR bits into it. btnShow has
            // COUNT+1 slots so that any _MjBtnClick index up to COUNT is valid.
            DeskData.Self.TingPaiOper = (int)_TPaiOper.NONE;
            bool[] btnShow = new bool[_MjBtnClick.COUNT + 1];

            string sound = "btnChi";
            // The operation list is fetched before the wait, and this same list is used after it.
            List<_PlayerOper> ret = GameSDK.Self.GetPlayerCanOper();

            // Yields one frame at a time until the server hu query has finished.
            while (DeskData.Self.IsAskingServerHu)
                yield return 1;

            if (_HandsPai.Self.CanChupai)
                DeskData.Self.TingPaiOper |= (int)_TPaiOper.TING;

            if (ret.Count > 0)
            {
                foreach (_PlayerOper item in ret)
                {
                    // PENG, every gang kind and HU each also enable the GUO (pass) button. CTING
                    // is offered only while this seat is not already hu, and it marks the flagged
                    // hand tiles.
                    switch (item.PaiOper)
                    {
                        case _PaiOper.PENG:
                            btnShow[_MjBtnClick.PENG] = true; btnShow[_MjBtnClick.GUO] = true;
                            break;
                        case _PaiOper.MGANG:
                        case _PaiOper.BGANG:
                        case _PaiOper.AGANG:
                            btnShow[_MjBtnClick.GANG] = true; btnShow[_MjBtnClick.GUO] = true;
                            break;
                        case _PaiOper.HU:
                            sound = "btnHu";
                            btnShow[_MjBtnClick.HU] = true; btnShow[_MjBtnClick.GUO] = true;
                            break;
                        case _PaiOper.CTING:
                            if (!DeskData.Self.HuStateArray[DeskHelper.Self.MySite])
                            {
                                btnShow[_MjBtnClick.CTING] = true;
                                _HandsPai.Self.SetTingFlagPai();
                            }
                            break;
                    }
                }

                // Rules for a seat that is already hu. HU adds the HU bit. GANG replaces the whole
                // value with GANG alone, because the & clears every other bit: for example TING|HU
                // becomes (TING|HU|GANG)&GANG = GANG, which also drops the HU bit set just before.
                // Pass is hidden whenever hu is offered.
                if (DeskData.Self.HuStateArray[DeskHelper.Self.MySite])
                {
                    if (btnShow[_MjBtnClick.HU])
                        DeskData.Self.TingPaiOper |= (int)_TPaiOper.HU;
                    if (btnShow[_MjBtnClick.GANG])
                        DeskData.Self.TingPaiOper = (DeskData.Self.TingPaiOper | (int)_TPaiOper.GANG) & (int)_TPaiOper.GANG;
                    if (btnShow[_MjBtnClick.HU])
                        btnShow[_MjBtnClick.GUO] = false;

                }

                // Packs the visible buttons leftward, from index GUO down to NONE. The first
                // visible one sits at x=0 and each further visible one sits 135 units more to the
                // left, so with two visible buttons they land at 0 and -135. Hidden buttons keep
                // their old position.
                sbyte count = 0;
                for (sbyte i = _MjBtnClick.GUO; i >= _MjBtnClick.NONE; i--)
                {
                    if (btnShow[i])
                    {
                        objBtns[i].transform.localPosition = new Vector3(-135 * count, 0, 0);
                        count++;
                    }
                    objBtns[i].SetActive(btnShow[i]);
                }
                // The ting popup is hidden here. Show(null) on both popups below also leaves them
                // closed, so only the buttons appear.
                ObjTingFrm.Hide();
                Show();
                // Plays the "btnHu" sound if any HU option was present, otherwise "btnChi".
                SoundHelper.Self.PlaySound(sound, 3, 1f, 1.5f);

                operBtnroot.SetActive(true);

                ObjTingFrm.Show(null);
                ObjSelectFrm.Show(null);
            }
            else
            {
                // No operations are available. If this seat's bit is not set in wantOper, a pass
                // is sent automatically. For example, with MySite=2 and wantOper=15, 15&4 is
                // nonzero, so nothing is sent; with wantOper=0 a pass is sent. When MySite is -1
                // the flag stays 0, so a pass is always sent.
                HideAllBtn();
                int tmpflg = 0;
                if (DeskHelper.Self.MySite > -1)
                    tmpflg = 1 << DeskHelper.Self.MySite;
                if ((wantOper & tmpflg) == 0)
                    GameSDK.Self.G_OperRet(new _PlayerOper(0, _PaiOper.GUO, 0, 0));
            }
        }
        //按钮事件
        private void OnButtonClick(GameObject btn)//按钮事件
        {

            List<_PlayerOper> ret = GameSDK.Self.GetPlayerCanOper();
            // The button index comes from its GameObject name; a non-numeric name would make
            // int.Parse throw.
            int btnVal = int.Parse(btn.name);
            switch (btnVal)
            {
                case _MjBtnClick.PENG:
                    // Resets tile colours, sends the first PENG option found, then hides the
                    // buttons.
                    _PaiArr.ReColor();
                    foreach (_PlayerOper item in ret)
                    {
                        if (item.PaiOper == _PaiOper.PENG)
                        {
                            GameSDK.Self.G_OperRet(item);
                            break;
                        }
                    }
                    HideAllBtn();
                    break;


                case _MjBtnClick.GANG:
                    if (ret.Count > 0)
                    {
                        List<sbyte> idx = new List<sbyte>();

                        // Collects the list positions of every gang-like option, including LAIZIG
                        // and PIZIG, which showoper itself does not turn into buttons.
                        for (sbyte i = 0; i < ret.Count; i++)
                        {
                            if (
                                   ret[i].PaiOper == _PaiOper.LAIZIG
                                || ret[i].PaiOper == _PaiOper.BGANG
                                || ret[i].PaiOper == _PaiOper.AGANG
                                || ret[i].PaiOper == _PaiOper.PIZIG
                                || ret[i].PaiOper == _PaiOper.MGANG)
                                idx.Add(i);
                        }
                        // A single candidate is sent at once. Several candidates open the
                        // selection popup in gang mode, with only GUO left visible so the choice
                        // can be cancelled.
                        if (idx.Count == 1)
                        {
                            _PaiArr.ReColor();
                            HideAllBtn();
                            GameSDK.Self.G_OperRet(ret[idx[0]]);
                        }
                        else if (idx.Count > 1)
                        {
                            showOperSelect(idx, false);
                            HideAllBtnWithoutGUO();
                        }
                    }
                    break;

                case _MjBtnClick.HU:
                    _PaiArr.ReColor();
                    // Buttons are hidden only when a HU option is actually found.
                    foreach (_PlayerOper item in ret)
                    {
                        if (item.PaiOper == _PaiOper.HU)
                        {
                            HideAllBtn();
                            GameSDK.Self.G_OperRet(item);
                            break;
                        }
                    }
                    break;

                case _MjBtnClick.CTING:
                    // Enters ting-selection mode only while the hand can discard and the seat is
                    // not hu. It then hides the CTING button (the range is CTING to CTING) and
                    // repacks the remaining visible buttons.
                    if (_HandsPai.Self.CanChupai && !DeskData.Self.HuStateArray[DeskHelper.Self.MySite])
                    {
                        DeskData.Self.InChaTing = true;
                        _PaiArr.ReColor();
                        HideOperBtn(_MjBtnClick.CTING, _MjBtnClick.CTING);

                        updataBtnPos();
                    }
                    break;

                case _MjBtnClick.GUO:
                    // Pass has three meanings. If the selection popup is open, it closes the popup
                    // and rebuilds the buttons with ShowOper(0). If ting selection is active, it
                    // leaves that mode, unlocks the hand and rebuilds with ShowOper(15), whose
                    // bits 0–3 prevent an auto-pass for seats 0 to 3.
                    if (ObjSelectFrm.objSelf.activeSelf)
                    {
                        ObjSelectFrm.Show(null);
                        ShowOper(0);
                    }
                    else if (DeskData.Self.InChaTing)
                    {
                        DeskData.Self.InChaTing = false;
                        _HandsPai.Self.UnLockTingPai();
                        _HandsPai.Self.OpenEvents(true);
                        ShowOper(15);
                    }
                    else
                    {
                        // A real pass: the tile of the first PENG option being declined is added
                        // to CantPengArr before GUO is sent.
                        foreach (_PlayerOper item in ret)
                        {
                            if (item.PaiOper == _PaiOper.PENG)
                            {
                                DeskData.Self.CantPengArr.Add(item.PaiVal);
                                break;
                            }
                        }
                        GameSDK.Self.G_OperRet(new _PlayerOper(0, _PaiOper.GUO, 0, 0));
                        HideAllBtn();
                    }

                    break;

            }
        }
        void showOperSelect(List<sbyte> idx, bool operchi)
        {
            // operchi selects the popup's layout: true draws three-tile chi runs, false draws
            // four-tile gangs.
            ObjSelectFrm.Show(idx, operchi);
        }

        public void ShowTingArr(List<sbyte> huList)
        {
            // The panel is shown even when huList is null or empty; in that case the ting popup
            // just closes.
            Show();
            ObjTingFrm.Show(huList);
        }

        public void HideTingArr()
        {
            ObjTingFrm.Hide();
        }

        //toouch悬停
        private void OnButtonHover(GameObject btn, bool val)
        {
            // Hovering over PENG, or over GANG when exactly one gang-like option exists,
            // highlights the tiles involved. Hovering over CTING previews the waits computed from
            // CurrAiPlayer's hand, unless ting selection is already active.
            int btnVal = int.Parse(btn.name);
            if (val)
            {
                List<_PlayerOper> ret = GameSDK.Self.GetPlayerCanOper();
                switch (btnVal)
                {
                    case _MjBtnClick.PENG:
                        if (ret.Count > 0)
                        {
                            foreach (_PlayerOper item in ret)
                            {
                                if (item.PaiOper == _PaiOper.PENG)
                                {
                                    _PaiArr.ReColor();
                                    _HandsPai.Self.ActiveOperPai(item);
                                    break;
                                }
                            }
                        }
                        break;


                    case _MjBtnClick.GANG:
                        if (ret.Count > 0)
                        {
                            List<_PlayerOper> toShow = new List<_PlayerOper>();
                            foreach (_PlayerOper item in ret)
                            {
                                if (
                                    item.PaiOper == _PaiOper.LAIZIG
                                || item.PaiOper == _PaiOper.BGANG
                                || item.PaiOper == _PaiOper.AGANG
                                || item.PaiOper == _PaiOper.PIZIG
                                || item.PaiOper == _PaiOper.MGANG)
                                    toShow.Add(item);
                            }
                            if (toShow.Count == 1)
                            {
                                _PaiArr.ReColor();
                                _HandsPai.Self.ActiveOperPai(toShow[0]);
                            }
                        }
                        break;

                    case _MjBtnClick.CTING:
                        if (!DeskData.Self.InChaTing)
                            ObjTingFrm.Show(_MJHelper.Self.getTingPaiList(GameSDK.Self.CurrAiPlayer.HandsPai));//听  结合
                        break;
                }
            }
            else
            {
                // Leaving NONE, PENG or GANG resets tile colours and reapplies the ting colouring
                // if this seat is in ting.
                switch (btnVal)
                {
                    case _MjBtnClick.NONE:
                    case _MjBtnClick.PENG:
                    case _MjBtnClick.GANG:
                        _PaiArr.ReColor();
                        if (DeskData.Self.isTingpai[DeskHelper.Self.MySite])
                            _HandsPai.Self.TingColor();
                        break;
                }
            }
        }

        private void OnButtonPress(GameObject btn, bool val)
        {
            int btnVal = int.Parse(btn.name);
            // Holding CTING shows CanHuArr, and releasing it closes the popup through
            // ShowTingArr(null).
            if (btnVal == _MjBtnClick.CTING)
            {
                if (val)
                {
                    ShowTingArr(DeskData.Self.CanHuArr);
                }
                else
                {
                    ShowTingArr(null);
                }

            }


        }



        private void HideAllBtnWithoutGUO()
        {
            for (int i = 0; i < btnNum; i++)
            {
                // Keeps GUO so a pending choice can still be cancelled.
                if (i != _MjBtnClick.GUO)
                    objBtns[i].SetActive(false);
            }
        }

        private void HideAllBtn() //隐藏操作按钮
        {
            for (int i = 0; i < btnNum; i++)
                objBtns[i].SetActive(false);
        }

        private void HideOperBtn(int _min, int _max)//隐藏特定操作按钮
        {
            // Inclusive range. A range outside NONE..COUNT, or one with _min above _max, is
            // ignored without error.
            if (_min >= _MjBtnClick.NONE && _min <= _MjBtnClick.COUNT
                && _max >= _MjBtnClick.NONE && _max <= _MjBtnClick.COUNT
                && _min <= _max)
            {
                for (int i = _min; i <= _max; i++)
                {
                    if (objBtns[i].gameObject.activeSelf)
                    {
                        objBtns[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        public override void Show()
        {
            base.Show();
        }

        public override void Hide()
        {
            base.Hide();
            // Hiding the panel also hides every button, so the next ShowOper starts from a clean
            // state.
            HideAllBtn();
        }

        public void AutoHuClick()
        {
            // Acts like a click only when the HU button is currently visible.
            if (objBtns[_MjBtnClick.HU].activeSelf)
            {
                OnButtonClick(objBtns[_MjBtnClick.HU]);
            }
        }

        private void updataBtnPos()
        {
            sbyte wei = 0;
            // Same right-to-left packing as in showoper, but based on which buttons are active
            // now; each button is deactivated, moved and reactivated.
            for (sbyte i = _MjBtnClick.GUO; i >= _MjBtnClick.NONE; i--)
            {
                if (objBtns[i].gameObject.activeSelf)
                {
                    objBtns[i].gameObject.SetActive(false);
                    objBtns[i].transform.localPosition = new Vector3(-135 * wei, 0, 0);
                    wei++;
                    objBtns[i].gameObject.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Popup showing up to nine waiting tiles, each with its remaining count.
        /// </summary>
        public class frmTingArr
        {
            const int paiNum = 9;
            public GameObject objSelf;
            public Transform paiRoot;
            public UISprite back;
            public UISprite[] paiArr = new UISprite[9];
            public UILabel[] numArr = new UILabel[9];

            public frmTingArr(Transform t)
            {
                objSelf = t.gameObject;
                paiRoot = t.FindChild("anchor/Grid");
                back = t.FindChild("anchor/bg0").GetComponent<UISprite>();
                for (int i = 0; i < paiNum; i++)
                {
                    paiArr[i] = t.FindChild("anchor/Grid/" + i).GetComponent<UISprite>();
                    numArr[i] = t.FindChild("anchor/Grid/" + i + "/num").GetComponent<UILabel>();
                }
                objSelf.SetActive(false);
            }

            public void Show(List<sbyte> arr)
            {
                // A null or empty list just hides the popup.
                if (arr == null)
                {
                    objSelf.SetActive(false);
                    return;
                }

                int count = arr.Count;
                if (count == 0)
                {
                    objSelf.SetActive(false);
                    return;
                }
                // Width and offset scale with count, which InverseLerp clamps to the range 1–9.
                // With count 5, t is 0.5, giving x=215 and a background width of 590. One tile
                // gives 415 and 190; nine or more give 15 and 990.
                float t = Mathf.InverseLerp(1, 9, count);
                paiRoot.localPosition = new Vector3(Mathf.Lerp(415, 15, t), 0, 0);
                back.width = (int)Mathf.Lerp(190, 990, t);

                foreach (var item in paiArr)
                {
                    item.enabled = false;
                }
                foreach (var item in numArr)
                {
                    item.enabled = false;
                }

                // Only the first nine entries fit. Each sprite is named after the tile value, and
                // its label shows GetLeftNumByPaiVal for that value.
                for (int i = 0; i < arr.Count && i < paiNum; i++)  //添加不重复出牌
                {
                    paiArr[i].spriteName = arr[i].ToString();
                    paiArr[i].enabled = true;
                    numArr[i].text = (GameSDK.Self.GetLeftNumByPaiVal(arr[i])).ToString();
                    numArr[i].enabled = true;
                }

                objSelf.SetActive(true);


            }

            public void Hide()
            {
                objSelf.SetActive(false);
            }

        }

        /// <summary>
        /// Selection popup of 16 sprites arranged as four rows of four, one row per option, so at
        /// most four options can be drawn.
        /// </summary>
        public class frmSelect
        {
            const int paiNum = 16;
            public GameObject objSelf;
            public Transform paiRoot;
            public UISprite back;
            public UISprite[] paiArr = new UISprite[16];

            /// <summary>
            /// Positions in the GetPlayerCanOper list for the options shown, in row order; Show
            /// replaces this list.
            /// </summary>
            List<sbyte> OperIndex = new List<sbyte>();

            public frmSelect(Transform t)
            {
                objSelf = t.gameObject;
                paiRoot = t.FindChild("anchor/root");
                back = t.FindChild("anchor/bg0").GetComponent<UISprite>();
                for (int i = 0; i < paiNum; i++)
                {
                    GameObject o = t.FindChild("anchor/root/" + i).gameObject;
                    paiArr[i] = o.GetComponent<UISprite>();
                    UIEventListener.Get(o).onClick = paiClick;
                }
                objSelf.SetActive(false);
            }

            private void paiClick(GameObject obj)
            {
                // Slot index / 4 gives the row; for example slot 9 is row 2, which maps to
                // OperIndex[2]. The list is fetched again at click time and indexed with that
                // stored position, and a copy of the option with its last field set to 0 is sent.
                int idx = int.Parse(obj.name);
                int row = idx / 4;
                int index = OperIndex[row];
                _PlayerOper oper = GameSDK.Self.GetPlayerCanOper()[index];
                GameSDK.Self.G_OperRet(new _PlayerOper(oper.Psite, oper.PaiOper, oper.PaiVal, 0));
            }

            public void Show(List<sbyte> idx, bool operchi = false)
            {
                if (idx == null)
                {
                    objSelf.SetActive(false);
                    return;
                }
                List<_PlayerOper> ret = GameSDK.Self.GetPlayerCanOper();
                OperIndex = idx;
                Color32 white = new Color32(255, 255, 255, 255);
                Color32 yellow = new Color32(255, 255, 0, 255);
                // Every slot is reset to white and disabled, so rows from an earlier, longer list
                // do not stay visible.
                foreach (UISprite item in paiArr)
                {
                    item.color = new Color(1, 1, 1, 1);
                    item.enabled = false;
                }

                int count = 0;
                if (operchi)
                {
                    // Chi row: the tiles PaiVal, PaiVal+1 and PaiVal+2, with the fourth slot off.
                    // The tile being taken is drawn yellow: CHI_L marks the first, CHI_M the
                    // middle and CHI_R the third.
                    foreach (var item in idx)
                    {
                        int pos = count * 4;
                        paiArr[pos].enabled = true;
                        paiArr[pos + 1].enabled = true;
                        paiArr[pos + 2].enabled = true;
                        paiArr[pos + 3].enabled = false;
                        paiArr[pos].spriteName = ret[item].PaiVal.ToString();
                        paiArr[pos + 1].spriteName = (ret[item].PaiVal + 1).ToString();
                        paiArr[pos + 2].spriteName = (ret[item].PaiVal + 2).ToString();
                        if (ret[item].PaiOper == _PaiOper.CHI_L)
                            paiArr[pos].color = yellow;
                        else if (ret[item].PaiOper == _PaiOper.CHI_M)
                            paiArr[pos + 1].color = yellow;
                        else if (ret[item].PaiOper == _PaiOper.CHI_R)
                            paiArr[pos + 2].color = yellow;
                        count++;
                    }
                }
                else
                {
                    foreach (var item in idx)
                    {
                        int pos = count * 4;
                        paiArr[pos].enabled = true;
                        paiArr[pos + 1].enabled = true;
                        paiArr[pos + 2].enabled = true;
                        paiArr[pos + 3].enabled = true;
                        // BGANG shows four copies of the tile with the fourth in yellow. AGANG
                        // shows three "100" sprites followed by the tile value.
                        if (ret[item].PaiOper == _PaiOper.BGANG)
                        {
                            paiArr[pos].spriteName = ret[item].PaiVal.ToString();
                            paiArr[pos + 1].spriteName = ret[item].PaiVal.ToString();
                            paiArr[pos + 2].spriteName = ret[item].PaiVal.ToString();
                            paiArr[pos + 3].spriteName = ret[item].PaiVal.ToString();
                            paiArr[pos + 3].color = yellow;
                        }
                        else if (ret[item].PaiOper == _PaiOper.AGANG)
                        {
                            paiArr[pos + 0].spriteName = "100";
                            paiArr[pos + 1].spriteName = "100";
                            paiArr[pos + 2].spriteName = "100";
                            paiArr[pos + 3].spriteName = ret[item].PaiVal.ToString();
                        }
                        count++;
                    }
                }
                // Layout is based on the row count, clamped to 1–4. Two rows give t=1/3, so x =
                // -50 + (-255)/3 = -135 and width = (int)(230 + 490/3) = 393.
                float t = Mathf.InverseLerp(1, 4, count);
                paiRoot.localPosition = new Vector3(Mathf.Lerp(-50, -305, t), 0, 0);
                back.width = (int)Mathf.Lerp(230, 720, t);
                objSelf.SetActive(true);
            }

        }

    }

}
