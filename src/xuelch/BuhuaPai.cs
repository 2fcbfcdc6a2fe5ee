/*
 * Shows per-seat collected tiles, such as winning (hu) tiles, using a singleton set of pre-built
 * tile objects: four seats with 24 hidden slots each, laid out 4 wide by 6 deep. LoadGame creates
 * the instance, computes the slot offsets and parents every tile under its seat's key point, and
 * Init hides them and resets the per-seat fill index between rounds. ShowOper, ReShowOper,
 * Replay_ShowOper and ReHupaiAni each fill the next slot of a seat. The animated variants fly the
 * tile in either from the claimed discard (_PaiArr.CurrDachuPai) or from the seat's last hand
 * tile. UnloadGame destroys the tiles and clears the instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace xuelch
{
    public class _BuhuaPai : _PaiArr
    {
        /// <summary>
        /// Per seat, the 24 tile objects in slot order (row * 4 + column); slots are used up in
        /// index order.
        /// </summary>
        private List<Majiang>[] AllPai;
        private Vector3[] allPaiPos;
        /// <summary>
        /// Next slot to fill for each seat; advanced by the show calls and reset to 0 by Init.
        /// </summary>
        private sbyte[] BuhuaIndex;
        private _BuhuaPai()
        {

        }

        /// <summary>
        /// Grid per seat is 4 columns by 6 rows, 24 slots; UnloadGame writes the same values back.
        /// </summary>
        private int cnColNum = 4;
        private int cnRowNum = 6;
        private static _BuhuaPai self = null;
        public static _BuhuaPai Self
        {
            get { return self; }
        }
        /// <summary>
        /// Builds the singleton only on the first call; later calls return the existing instance
        /// unchanged.
        /// </summary>
        public static _BuhuaPai LoadGame()
        {
            if (self == null)
            {
                self = new _BuhuaPai();
                self.loadGame();
            }
            return self;
        }
        private void loadGame()
        {
            string[] keypath = new string[] {
                "root/keyPoint/tBuh0","root/keyPoint/tBuh1",
                "root/keyPoint/tBuh2","root/keyPoint/tBuh3"
            };
            Vector3[] keypos = new Vector3[] { new Vector3(-2.23f, 0.11f, -2.29f), new Vector3(2.23f, 0.11f, -2.29f),new Vector3(2.23f, 0.11f, 2.29f),new Vector3(-2.23f, 0.11f, 2.29f) };
            // One key point per seat index 0–3, taken from these scene paths and placed at these
            // positions.
            base.InitKeyPoint(keypath, keypos);
            AllPai = new List<Majiang>[4];
            allPaiPos = new Vector3[cnRowNum * cnColNum];
            BuhuaIndex = new sbyte[4];
            for (int i = 0; i < 4; i++)
            {
                AllPai[i] = new List<Majiang>();
                BuhuaIndex[i] = 0;
            }
            // Positions must be computed before the tiles are created, because InitAllPai reads
            // allPaiPos.
            InitAllPos();
            InitAllPai();
        }
        public static void UnloadGame()
        {
            // Dereferences self, so this must run after LoadGame; afterwards Self returns null
            // until LoadGame builds a new instance.
            _PaiArr._UnloadGame();
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang mj in self.AllPai[i])
                {
                    UnityEngine.GameObject.Destroy(mj.gameObject);
                }
            }
            self.cnColNum = 4;
            self.cnRowNum = 6;
            self.AllPai = null;
            self.allPaiPos = null;
            self.BuhuaIndex = null;
            self = null;
        }
        /// <summary>
        /// 初始化牌位置
        /// </summary>
        private void InitAllPos()
        {
            for (int nrow = 0; nrow < cnRowNum; nrow++)
            {
                for (int ncol = 0; ncol < cnColNum; ncol++)
                {
                    //计算本位置的牌索引
                    int paiidx = nrow * cnColNum + ncol;
                    //计算第几行
                    int hs = nrow / 3;//整除
                    // Columns step by xoffset; rows 0–2 step back by zoffset, and rows 3–5 reuse
                    // those three depths shifted by -yoffset. Slot 13 is row 3, column 1: hs = 1
                    // and 3 % 3 = 0, giving xoffset - yoffset.
                    allPaiPos[paiidx] = xoffset * ncol + yoffset * hs * (-1f) + (nrow % 3) * zoffset * (-1f);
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
                for (int nrow = 0; nrow < cnRowNum; nrow++)
                {
                    for (int ncol = 0; ncol < cnColNum; ncol++)
                    {
                        //计算本位置的牌索引
                        int paiidx = nrow * cnColNum + ncol;
                        // Each seat gets its own tile per slot, parented to that seat's key point
                        // so the shared local offsets apply in each seat's frame; tiles start
                        // hidden.
                        Majiang mj = ResHelper.Self.GetMajiang();
                        mj.SetParent(keyPoint[nsite], nsite);
                        mj.LocalPos = allPaiPos[paiidx];
                        mj.Visible = false;
                        AllPai[nsite].Add(mj);
                    }
                }
            }
        }
        /// <summary>
        /// 把牌放上去
        /// </summary>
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

        /// <summary>
        /// 显示操作
        /// </summary>
        public void ShowOper(DeskData data,sbyte from)
        {
            _PaiOper oper = data.CurrOper;
            // HU goes to the animated path; any other operation just reveals the next slot.
            if (oper == _PaiOper.HU)
            {
                HupaiAni(data,from);
            }
            else
            {
                sbyte psite = data.CurrPlayerSite;
                sbyte paival = data.CurrPaiVal;
                int useidx = BuhuaIndex[psite];
                // Once all 24 slots of a seat are used, further tiles are dropped without any
                // display.
                if (useidx >= AllPai[psite].Count)
                {//没位置了麻将放不下了
                    return;
                }
                // The slot is filled and the index advanced only while it is still hidden; if it
                // is already visible the index stays, so the same slot is checked again next time.
                if (!AllPai[psite][useidx].Visible)
                {
                    AllPai[psite][useidx].Visible = true;
                    AllPai[psite][useidx].PaiVal = paival;
                    BuhuaIndex[psite]++;
                }
            }
        }
        /// <summary>
        /// 补花的牌
        /// </summary>
        public void Replay_ShowOper(sbyte playersite, sbyte paival, sbyte from)
        {
            // The slot is taken and the index advanced before branching, so the slot is used up in
            // both branches, even when the discard branch finds it already visible and shows
            // nothing.
            Majiang mj = AllPai[playersite][BuhuaIndex[playersite]];
            BuhuaIndex[playersite]++;
            // A non-null CurrDachuPai means a discarded tile is being claimed, so the new tile
            // flies from it with the Fangpao effect. Otherwise it is a self-draw: the seat's last
            // hand tile is hidden and the new tile flies from its place with the Zimo effect.
            if (_PaiArr.CurrDachuPai != null)
            {
                //重播时做特效显示
                if (!mj.Visible)
                {
                    mj.PaiVal = paival;
                    SoundHelper.Self.PlaySound("effDianpao", SoundType.Effect,master:1.0f,delta:1.5f);
                    _EffectHelper.Self.ShowEffect(playersite, EffectNameIndex.Fangpao, _PaiArr.CurrDachuPai.transform, 0.5f);
                    SoundHelper.Self.PlaySound("gangpai", SoundType.Effect, master: 1.0f, delta: 1.5f);
                    GameIEn.Self.StartCoroutine(PlaySound(0.3f));
                    mj.MoveTo(null, _PaiArr.CurrDachuPai.transform);
                    mj.Visible = true;
                    mj.MoveBack();
                    mj.From = from;
                }
            }
            else
            {
                mj.PaiVal = paival;
                //播放动画前,先拿玩家手牌,看是不是有胡的牌
                Majiang mj_last = _HandsPai.Self.GetPlayerLastMajiang(playersite);
                GameIEn.Self.StartCoroutine(PlaySound(0.1f));
                SoundHelper.Self.PlaySound("effHu", SoundType.Effect, master: 1.0f, delta: 1.5f);
                //最后一张牌做特效
                _EffectHelper.Self.ShowEffect(playersite, EffectNameIndex.Zimo, mj_last.transform, 5.0f);
                //显示一个特殊的麻将
                mj.MoveTo(null, mj_last.transform);
                mj_last.Visible = false;
                mj.Visible = true;
                mj.MoveBack();
                mj.From = from;
            }
        }
        /// <summary>
        /// 重连显示牌
        /// </summary>
        /// <param name="data"></param>
        public void ReShowOper(DeskData data)
        {
            sbyte psite = data.CurrPlayerSite;
            sbyte paival = data.CurrPaiVal;
            int useidx = BuhuaIndex[psite];
            if (useidx >= AllPai[psite].Count)
            {//没位置了麻将放不下了
                return;
            }
            if (!AllPai[psite][useidx].Visible)
            {
                AllPai[psite][useidx].Visible = true;
                AllPai[psite][useidx].PaiVal = paival;
                BuhuaIndex[psite]++;
            }
        }
        /// <summary>
        /// 按位置获取花牌
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public sbyte gethuapaivalByIdx(sbyte player, int idx)
        {
            // Returns 0 for a hidden slot and the stored value otherwise; idx is a slot index from
            // 0 to 23.
            sbyte paival = 0;
            if (AllPai[player][idx].Visible)
            {
                paival = AllPai[player][idx].PaiVal;
            }
            return paival;
        }
        private IEnumerator PlaySound(float time)
        {
            SoundHelper.Self.PlaySound("effChi", SoundType.Effect, master: 1.0f, delta: 1.5f);
            yield return new WaitForSeconds(time - 0.1f);
            SoundHelper.Self.PlaySound("dapai", SoundType.Effect, master: 1.0f, delta: 1.5f);
        }

        public void FindPaiChangecol(sbyte val)
        {
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang mj in AllPai[i])
                {
                    // Highlights every visible tile of this value across all seats; hidden slots
                    // keep old values and are skipped.
                    if (mj.Visible && mj.PaiVal == val)
                    {
                        ChangeColor(mj, MjColor.select);
                    }
                }
            }
        }
        /// <summary>
        /// 初始化花牌
        /// </summary>
        public void Init()
        {
            // Only indices and visibility are reset; stored PaiVal values stay until a slot is
            // filled again.
            for (int i = 0; i < 4; i++)
            {
                BuhuaIndex[i] = 0;
            }
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang mj in AllPai[i])
                {
                    mj.Visible = false;
                }
            }
        }
        /// <summary>
        /// 胡牌动画
        /// </summary>
        /// <param name="data"></param>
        /// <param name="from"></param>
        private void HupaiAni(DeskData data, sbyte from)
        {
            sbyte psite = data.CurrPlayerSite;
            sbyte paival = data.CurrPaiVal;
            // Same slot handling as Replay_ShowOper, with one effect sound instead of the extra
            // replay sounds and sound coroutine.
            Majiang mj = AllPai[psite][BuhuaIndex[psite]];
            BuhuaIndex[psite]++;
            if (_PaiArr.CurrDachuPai != null)
            {
                if (!mj.Visible)
                {//用新牌处理
                    mj.PaiVal = paival;
                    _EffectHelper.Self.ShowEffect(psite, EffectNameIndex.Fangpao, _PaiArr.CurrDachuPai.transform, 0.5f);
                    SoundHelper.Self.PlaySound("effDianpao", SoundType.Effect, master: 1.0f, delta: 1.5f);
                    mj.MoveTo(null, _PaiArr.CurrDachuPai.transform);
                    mj.Visible = true;
                    mj.MoveBack();
                    mj.From = from;
                }
            }
            else
            {
                mj.PaiVal = paival;
                //播放动画前,先拿玩家手牌,看是不是有胡的牌
                Majiang mj_last = _HandsPai.Self.GetPlayerLastMajiang(psite);
                _EffectHelper.Self.ShowEffect(psite, EffectNameIndex.Zimo, mj_last.transform, 5.0f);
                SoundHelper.Self.PlaySound("effHu", SoundType.Effect, master: 1.0f, delta: 1.5f);
                //播放摸牌动画
                mj.MoveTo(null, mj_last.transform);
                mj_last.Visible = false;
                mj.Visible = true;
                mj.MoveBack();
                mj.From = from;
            }
        }
        /// <summary>
        /// 补花的牌
        /// </summary>
        public void ReHupaiAni(DeskData data, sbyte from)
        {
            sbyte psite = data.CurrPlayerSite;
            sbyte paival = data.CurrPaiVal;
            // Reconnect version: the same slot choice and index advance as HupaiAni, with no
            // effect, sound or movement; in the discard case an already visible slot is left as it
            // is.
            Majiang mj = AllPai[psite][BuhuaIndex[psite]];
            BuhuaIndex[psite]++;
            if (_PaiArr.CurrDachuPai != null)
            {
                if (!mj.Visible)
                {//用新牌处理
                    mj.Visible = true;
                    mj.PaiVal = paival;
                    mj.From = from;
                }
            }
            else
            {
                mj.Visible = true;
                mj.PaiVal = paival;
                mj.From = from;
            }
        }
        public void Show()
        {
            // Reveals all 96 tiles, whether or not a value was assigned to them.
            for (int i = 0; i < 4; i++)
            {
                foreach (Majiang mj in AllPai[i])
                {
                    mj.Visible = true;
                }
            }
        }
    }
}
