/*
 * Manages the three tiles that each of four seats passes on during the tile exchange, and animates
 * the exchange. A lazily created singleton builds one root object per seat and fills every seat
 * with three hidden tiles at fixed local slots, kept in AllPai by seat index. ShowDecideHuanpai
 * and its replay variant reveal a seat's chosen tiles. The two end-animation coroutines then tween
 * each seat's tiles onto the world transforms of the matching slots at the receiving seat, which
 * the direction code picks. After the live animation, Init snaps every tile back to its home slot,
 * hidden, and the local player's received tiles are revealed with their values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace xuelch
{
    /// <summary>
    /// Seat index is shared by AllPai, RootObj, keyPoint and the destination table, so every
    /// per-seat array must line up.
    /// </summary>
    public class _HuanPai : _PaiArr
    {
        #region     数据定义
        private const int cnNumOfAllPai = 12;
        /// <summary>
        /// Each seat has cnRowNum × cnLayerNum = 3 × 1 slots; Init, ShowDecideHuanpai and the end
        /// animations hard-code 3 to match.
        /// </summary>
        private const int cnRowNum = 3;
        private const int cnLayerNum = 1;
        /// <summary>
        /// Seconds for one move leg; the opposite-seat exchange runs two legs back to back, so it
        /// lasts 1.4 s.
        /// </summary>
        private const float HuanpaiAniTime = 0.7f;
        private List<Majiang>[] AllPai;
        private GameObject[] RootObj;
        /// <summary>
        /// Local slot offsets, indexed r*cnLayerNum + l and shared by all four seats.
        /// </summary>
        private Vector3[] allPaiPos;

		/// <summary>
		/// Local rotation applied to revealed tiles in replay, indexed by seat.
		/// </summary>
		private readonly Vector3[] replay_pairotation ={ 
			new Vector3(0,180,180),
			new Vector3(0,0,180),
			new Vector3(0,0,180),
			new Vector3(0,180,180)
		};
        #endregion

        #region     初始化函数
        private _HuanPai(){}
		/// <summary>
		/// Extra world height added at the top of the arc when tiles fly to the opposite seat.
		/// </summary>
		private static readonly float FlyHegiht = 1.0f;
        
        static _HuanPai self;
        /// <summary>
        /// First access builds everything through LoadGame, so callers never see a null instance
        /// unless UnloadGame just ran.
        /// </summary>
        public static _HuanPai Self
        {
            get {
                if (self == null) {
                    LoadGame ();
                }
                return self;
            }
        }

        /// <summary>
        /// Idempotent: a second call returns the existing instance without rebuilding objects.
        /// </summary>
        public static _HuanPai LoadGame()
        {
            if (self == null) 
            {
                self = new _HuanPai ();
                self.loadGame ();
            }
            return self;
        }
         private void loadGame()
        {
            // The loop fills four entries, so code that walks RootObj or AllPai up to UpLimit
            // relies on UpLimit being 4.
            RootObj = new GameObject[UpLimit];
            for (sbyte i = 0; i < 4; i++) {
                RootObj[i] = new GameObject ();
                RootObj [i].name = string.Format ("Huanpai{0}", i);
                RootObj[i].transform.parent = GameRunObj.Self.Tranself.Find ("root/keyPoint");
                // (90 * i) % 180 yields 0, 90, 0, 90, so seats 0 and 2 share one orientation and
                // seats 1 and 3 are turned 90°.
                RootObj[i].transform.localEulerAngles = new Vector3(0, (90 * i) % 180, 0);
            }
            Vector3 offSet = new Vector3(-0.32f, 0.11f, -1.66f);
            Vector3 offSet1 = new Vector3(1.66f,0.11f,.32f);
            Vector3 offSet2 = new Vector3(-0.32f,0.11f,1.66f);
            Vector3 offSet3 = new Vector3(-1.66f,0.11f,.32f);

            // Per-seat offsets in seat order, handed with the roots to InitKeyPoint; seats 1 and 3
            // swap the x and z magnitudes.
            Vector3[] mOffSetArr = new Vector3[]{offSet, offSet1, offSet2, offSet3};
            AllPai = new List<Majiang>[UpLimit];
            allPaiPos = new Vector3[cnRowNum * cnLayerNum];
            for(int i=0;i<UpLimit;i++){
                AllPai[i] = new List<Majiang>();
            }
            
            // InitAllPai reads allPaiPos and parents tiles to keyPoint, so it must run after the
            // other two.
            InitKeyPoint(RootObj, mOffSetArr);
            InitAllPos();
            InitAllPai();
        }
        private void InitAllPos()
        {
            for (int r = 0; r < cnRowNum; r++)
            {
                for (int l = 0; l < cnLayerNum; l++)
                {
                    int index =r*cnLayerNum + l;
                    // With one layer, l is always 0, so the three slots sit at 0, xoffset and
                    // 2·xoffset.
                    allPaiPos[index]=  xoffset * r + yoffset * l;
                }
            }
        }
        public static void UnloadGame()
        {
			// Base-class cleanup runs first, then this class's tiles and roots are destroyed.
			_UnloadGame ();
            for (int i = 0; i < UpLimit; i++)
            {
                foreach (Majiang m in self.AllPai[i])
                {
                    GameObject.Destroy(m.gameObject);
                }
            }
            foreach (GameObject obj in self.RootObj)
            {
                GameObject.Destroy(obj);
            }
            self.AllPai = null;
            self.allPaiPos = null;
            // Clearing the singleton makes the next Self access build a fresh set.
            self = null;
        }
        private void InitAllPai()
        {
            for(sbyte i=0;i<UpLimit;i++){
                for (int r = 0; r < cnRowNum; r++)
                {
                    for (int l = 0; l < cnLayerNum; l++)
                    {
                        int index = r*cnLayerNum + l;
                        Majiang paiIns = ResHelper.Self.GetMajiang();
                        // Each tile is parented to its seat's key point and starts hidden until a
                        // Show call.
                        paiIns.SetParent(keyPoint[i], i);
                        paiIns.LocalPos = allPaiPos[index];
                        paiIns.Visible = false;
                        AllPai[i].Add(paiIns);
                    }
                }
            }
        }
        public void Show()
        {
            for(int x=0;x<4;x++)
            {
                foreach (Majiang m in AllPai[x])
                {
                    m.Visible = true;
                }
            }
        }

        public void Hide() {
            for(int x=0;x<4;x++)
            {
                foreach (Majiang m in AllPai[x])
                {
                    m.Visible = false;
                }
            }
        }

        /// <summary>
        /// Restores every seat to its resting state: root scale 1, tiles unrotated at their home
        /// slots, 3D mode, all hidden.
        /// </summary>
        public void Init(){
            for (int x = 0; x < UpLimit; x++)
            {
				RootObj[x].transform.localScale = Vector3.one;
                for (int index = 0; index < 3; index++)
                {
                    AllPai[x][index].transform.localEulerAngles = new Vector3(0,0,0);
                    AllPai[x][index].LocalPos = allPaiPos[index];
					AllPai[x][index].To3D = true;
                }
            }
            Hide();
        }

		/// <summary>
		/// Reveals a seat's three tiles without setting their values, so they show whatever PaiVal
		/// they already hold.
		/// </summary>
		public void ShowDecideHuanpai(sbyte pidx){
			for (int jIndx = 0; jIndx < 3; jIndx++)
            {
                    AllPai[pidx][jIndx].Visible = true;
            }
		}

        /// <summary>
        /// Maps source seat to receiving seat: 1 gives i+1 mod 4 (seat 3 → 0), 3 gives i−1 mod 4
        /// (seat 0 → 3), and 2 gives the opposite seat (seat 1 → 3). Any other value returns the
        /// zero-filled array.
        /// </summary>
        private int[] getDestinPlayersite(sbyte huanpaiorient)
        {
            int[] destinSiteArr = new int[UpLimit];
            if(huanpaiorient == 1)
            {
                destinSiteArr = new int[]{1,2,3,0};
            }
            if(huanpaiorient == 3)
            {
                destinSiteArr = new int[]{3,0,1,2};
            }
            if(huanpaiorient == 2)
            {
                destinSiteArr = new int[]{2,3,0,1};
            }
            return destinSiteArr;
        }

        /// <summary>
        /// huanpailist must hold at least three values, assigned to slots 0–2 in order.
        /// </summary>
        public void Replay_ShowDecideHuanpai(sbyte playersite,List<sbyte> huanpailist){
            for (int jIndx = 0; jIndx < 3; jIndx++)
            {
                AllPai[playersite][jIndx].PaiVal = huanpailist[jIndx];
				AllPai[playersite][jIndx].transform.localRotation = Quaternion.Euler(replay_pairotation[playersite]);
                AllPai[playersite][jIndx].Visible = true;
            }
        }


        // 播放换牌结束后的动画
		public IEnumerator PlayEndHuanpaiAni(sbyte huanpaiorient, List<sbyte> pailist){
            // Direction 2 (opposite seats) uses the two-leg arcing flight; the others use one
            // simultaneous move.
            bool needFly = false;		

			// destinPosArr[s] and destinEulArr[s] hold the world transforms of the same slots at
			// seat destinSite[s]. They are captured before any tween starts, so moving tiles never
			// change a target.
			List<Vector3>[] sourcePosArr = new List<Vector3>[UpLimit], sourceEulArr = new List<Vector3>[UpLimit],
						destinPosArr = new List<Vector3>[UpLimit], destinEulArr = new List<Vector3>[UpLimit];
			
			for (sbyte pidx = 0; pidx < UpLimit; pidx++)
			{
					sourcePosArr[pidx] = new List<Vector3>();		sourceEulArr[pidx] = new List<Vector3>();
					destinPosArr[pidx] = new List<Vector3>(); 	destinEulArr[pidx] = new List<Vector3>();
			}

			int[] destinSite = getDestinPlayersite(huanpaiorient);
			if(huanpaiorient == 2){
				needFly = true;
			}
			for (sbyte soucePindex = 0; soucePindex < UpLimit; soucePindex++)
            {
				// Example: with direction 1, seat 0's slot k targets seat 1's slot k.
				int destinPindx = destinSite[soucePindex];
				for (sbyte mjIndex = 0; mjIndex < AllPai[soucePindex].Count; mjIndex++)
                {
					sourcePosArr[soucePindex].Add(AllPai[soucePindex][mjIndex].transform.position);
					sourceEulArr[soucePindex].Add(AllPai[soucePindex][mjIndex].transform.eulerAngles);
					destinPosArr[soucePindex].Add(AllPai[destinPindx][mjIndex].transform.position);
					destinEulArr[soucePindex].Add(AllPai[destinPindx][mjIndex].transform.eulerAngles);
                }
			}		
			
			// Short pause before the tiles start moving.
			yield return new WaitForSeconds(0.1f);
					
			// Seats 0 and 2 swap during the first leg and seats 1 and 3 during the second. In each
			// pair one seat arcs over the table while the other slides straight, so the crossing
			// tiles do not pass through each other. Rotation is not tweened here.
			if(needFly){
                sbyte mycurrsite = DeskHelper.Self.MySite;
                if (DeskHelper.Self.MySite < 0)
                {
                    mycurrsite = DeskHelper.Self.CurrViewSite;
                }
                for (sbyte mjIndex = 0; mjIndex < AllPai[0].Count; mjIndex++)
                {
					Sequence move = DOTween.Sequence();
                    move.Insert(0f, AllPai[0][mjIndex].transform.DOMoveZ(destinPosArr[0][mjIndex].z, HuanpaiAniTime).SetEase(Ease.Linear));
                    // The arc rises to target height + FlyHegiht over the first half (InCubic),
                    // then falls back over the second half (OutCubic), while Z moves linearly over
                    // the full leg.
                    move.Insert(0f, AllPai[0][mjIndex].transform.DOMoveY(destinPosArr[0][mjIndex].y + FlyHegiht, HuanpaiAniTime * 0.5f).SetEase(Ease.InCubic));
                    move.Insert(HuanpaiAniTime * 0.5f, AllPai[0][mjIndex].transform.DOMoveY(destinPosArr[0][mjIndex].y, HuanpaiAniTime * 0.5f).SetEase(Ease.OutCubic));
                    move.Insert(0f, AllPai[2][mjIndex].transform.DOMove(destinPosArr[2][mjIndex], HuanpaiAniTime).SetEase(Ease.Linear));
                    // Seat 1 starts at HuanpaiAniTime, after seats 0 and 2 finish, and moves along
                    // X with the same arc.
                    move.Insert(HuanpaiAniTime, AllPai[1][mjIndex].transform.DOMoveX(destinPosArr[1][mjIndex].x, HuanpaiAniTime).SetEase(Ease.Linear));
                    move.Insert(HuanpaiAniTime, AllPai[1][mjIndex].transform.DOMoveY(destinPosArr[1][mjIndex].y + FlyHegiht, HuanpaiAniTime * 0.5f).SetEase(Ease.InCubic));
                    move.Insert(HuanpaiAniTime + HuanpaiAniTime * 0.5f, AllPai[1][mjIndex].transform.DOMoveY(destinPosArr[1][mjIndex].y, HuanpaiAniTime * 0.5f).SetEase(Ease.OutCubic));
                    move.Insert(HuanpaiAniTime, AllPai[3][mjIndex].transform.DOMove(destinPosArr[3][mjIndex], HuanpaiAniTime).SetEase(Ease.Linear));
                }
                // Waits for both legs, 2 × 0.7 = 1.4 s.
                yield return new WaitForSeconds(HuanpaiAniTime * 2);
            }else{
				// All four seats move and rotate together with InOutQuad easing, finishing in one
				// leg.
				for (sbyte pidx = 0; pidx < UpLimit; pidx++) 
				{
					for (sbyte mjIndex = 0; mjIndex < AllPai[0].Count; mjIndex++) 
					{
                        Sequence move = DOTween.Sequence();
                        move.Insert(0f, AllPai[pidx][mjIndex].transform.DOMove(destinPosArr[pidx][mjIndex], HuanpaiAniTime).SetEase(Ease.InOutQuad));
                        move.Insert(0f, AllPai[pidx][mjIndex].transform.DORotate(destinEulArr[pidx][mjIndex], HuanpaiAniTime).SetEase(Ease.InOutQuad));
					}
				}
                yield return new WaitForSeconds(HuanpaiAniTime);
			}            
			
            // Each tile now sits where the receiving seat's own tile rests, so resetting every
            // tile to its home slot, hidden, looks the same and readies the objects for reuse.
            Init();
            // Yielding a plain value waits one frame before the reveal starts.
            yield return 1;
            // Only a seated player (MySite ≥ 0) gets the reveal; spectators see nothing more.
            if (DeskHelper.Self.MySite > -1)
            {
                int rotateNum = 0;
                // Seats 1 and 2 add a 180° yaw so the revealed faces are oriented correctly for
                // those seats.
                if (DeskHelper.Self.MySite == 1 || DeskHelper.Self.MySite == 2)
                {
                    rotateNum = 180;
                }
                for (int mjidx = 0; mjidx < 3; mjidx++)
                {
                    Sequence move = DOTween.Sequence();
                    // pailist must hold at least three values, index-aligned with slots 0–2.
                    AllPai[DeskHelper.Self.MySite][mjidx].PaiVal = pailist[mjidx];
                    AllPai[DeskHelper.Self.MySite][mjidx].To2D = true;
                    AllPai[DeskHelper.Self.MySite][mjidx].Visible = true;
                    // Lifts each tile to local y 0.6 over 0.5 s while rotating it 90° about X.
                    move.Insert(0, AllPai[DeskHelper.Self.MySite][mjidx].transform.DOLocalMoveY((0.6f), 0.5f).SetEase(Ease.OutQuad));
                    move.Insert(0, AllPai[DeskHelper.Self.MySite][mjidx].transform.DOLocalRotate(new Vector3(90, rotateNum, 0), 0.5f));
                }
                Sequence scal = DOTween.Sequence();
				// Scales the player's whole seat root to 1.2 over 0.2 s; the next Init sets it
				// back to 1.
				scal.Insert(0f, RootObj[DeskHelper.Self.MySite].transform.DOScale (1.20f, 0.2f).SetEase (Ease.InQuad));
            }
			// Keeps the revealed tiles on screen for 1.5 s, then hides all seats.
			yield return new WaitForSeconds(1.5f);
            Hide();
		}

        /// <summary>
        /// Replay version: same flight, but it does not call Init and reveals no values. Tiles are
        /// only hidden and stay at their moved transforms until Init is called.
        /// </summary>
        public IEnumerator Replay_PlayEndHuanpaiAni(sbyte huanpaiorient)
        {
            bool needFly = false;		

			List<Vector3>[] sourcePosArr = new List<Vector3>[UpLimit], sourceEulArr = new List<Vector3>[UpLimit],
                        destinPosArr = new List<Vector3>[UpLimit], destinEulArr = new List<Vector3>[UpLimit];
			
			for (sbyte pidx = 0; pidx < UpLimit; pidx++)
			{
					sourcePosArr[pidx] = new List<Vector3>();		sourceEulArr[pidx] = new List<Vector3>();
					destinPosArr[pidx] = new List<Vector3>(); 	destinEulArr[pidx] = new List<Vector3>();
			}

			if(huanpaiorient == 2){
				needFly = true;
			}
			// Built after needFly here, unlike the live version; both read only huanpaiorient, so
			// the order has no effect.
			int[] destinSite = getDestinPlayersite(huanpaiorient);
            for (sbyte soucePindex = 0; soucePindex < UpLimit; soucePindex++)
            {
                int destinPindx = destinSite[soucePindex];
                for (sbyte mjIndex = 0; mjIndex < AllPai[soucePindex].Count; mjIndex++)
                {
					sourcePosArr[soucePindex].Add(AllPai[soucePindex][mjIndex].transform.position);
					sourceEulArr[soucePindex].Add(AllPai[soucePindex][mjIndex].transform.eulerAngles);
					destinPosArr[soucePindex].Add(AllPai[destinPindx][mjIndex].transform.position);
					destinEulArr[soucePindex].Add(AllPai[destinPindx][mjIndex].transform.eulerAngles);
                }
			}

            yield return new WaitForSeconds(0.1f);

            if (needFly)
            {
                sbyte mycurrsite = DeskHelper.Self.MySite;
                if (DeskHelper.Self.MySite < 0)
                {
                    mycurrsite = DeskHelper.Self.CurrViewSite;
                }
                for (sbyte mjIndex = 0; mjIndex < AllPai[0].Count; mjIndex++)
                {
                    Sequence move = DOTween.Sequence();
                    move.Insert(0f, AllPai[0][mjIndex].transform.DOMoveZ(destinPosArr[0][mjIndex].z, HuanpaiAniTime).SetEase(Ease.Linear));
                    move.Insert(0f, AllPai[0][mjIndex].transform.DOMoveY(destinPosArr[0][mjIndex].y + FlyHegiht, HuanpaiAniTime * 0.5f).SetEase(Ease.InCubic));
                    move.Insert(HuanpaiAniTime * 0.5f, AllPai[0][mjIndex].transform.DOMoveY(destinPosArr[0][mjIndex].y, HuanpaiAniTime * 0.5f).SetEase(Ease.OutCubic));
                    move.Insert(0f, AllPai[2][mjIndex].transform.DOMove(destinPosArr[2][mjIndex], HuanpaiAniTime).SetEase(Ease.Linear));
                    move.Insert(HuanpaiAniTime, AllPai[1][mjIndex].transform.DOMoveX(destinPosArr[1][mjIndex].x, HuanpaiAniTime).SetEase(Ease.Linear));
                    move.Insert(HuanpaiAniTime, AllPai[1][mjIndex].transform.DOMoveY(destinPosArr[1][mjIndex].y + FlyHegiht, HuanpaiAniTime * 0.5f).SetEase(Ease.InCubic));
                    move.Insert(HuanpaiAniTime + HuanpaiAniTime * 0.5f, AllPai[1][mjIndex].transform.DOMoveY(destinPosArr[1][mjIndex].y, HuanpaiAniTime * 0.5f).SetEase(Ease.OutCubic));
                    move.Insert(HuanpaiAniTime, AllPai[3][mjIndex].transform.DOMove(destinPosArr[3][mjIndex], HuanpaiAniTime).SetEase(Ease.Linear));
                }
                yield return new WaitForSeconds(HuanpaiAniTime * 2);
            }
            else
            {
                for (sbyte pidx = 0; pidx < UpLimit; pidx++)
                {
                    for (sbyte mjIndex = 0; mjIndex < AllPai[0].Count; mjIndex++)
                    {
                        Sequence move = DOTween.Sequence();
                        move.Insert(0f, AllPai[pidx][mjIndex].transform.DOMove(destinPosArr[pidx][mjIndex], HuanpaiAniTime).SetEase(Ease.InOutQuad));
                        move.Insert(0f, AllPai[pidx][mjIndex].transform.DORotate(destinEulArr[pidx][mjIndex], HuanpaiAniTime).SetEase(Ease.InOutQuad));
                    }
                }
                yield return new WaitForSeconds(HuanpaiAniTime);
            }
            // The 1.5 s hold matches the live path before everything is hidden.
            yield return new WaitForSeconds(1.5f);
            Hide();
        }

		/// <summary>
		/// Returns the seat opposite MySite (0↔2, 1↔3), or -1 when MySite is outside 0–3, as for a
		/// spectator at -1.
		/// </summary>
		private sbyte GetDuiJiaSite(){
			sbyte site =-1;
			if(DeskHelper.Self.MySite == 0 || DeskHelper.Self.MySite == 1){
				site = (sbyte)(DeskHelper.Self.MySite + 2);
			}else if(DeskHelper.Self.MySite == 2 || DeskHelper.Self.MySite == 3){
				site = (sbyte)(DeskHelper.Self.MySite -2);
			}
			return site;
		}
        #endregion
    }
}
