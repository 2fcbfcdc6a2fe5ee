/*
 * Manages pooled visual effects and holds per-round data for a four-seat table. _EffectHelper is a
 * singleton that exists only between LoadGame and UnloadGame. It keeps one list of reusable effect
 * objects per effect kind and parents each shown effect under one of four seat anchors found under
 * GameRunObj's transform. A coroutine on GameIEn, or on ReplaySDK in replay, hides or destroys the
 * effect after a delay. DeskData is a lazily created singleton of table state that Init resets,
 * and the remaining classes are plain data holders for reconnect, scoring and leftover-tile
 * information.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
namespace xuelch
{
 public class _EffectHelper{
		//特效飞行落点
		private Transform[] KeyPoint;
		/// <summary>
		/// One pool list per entry of the name table below, keyed by the cast position 0 to 11. The
		/// table's order must therefore line up with the EffectNameIndex values, and a key outside
		/// that range makes GetEffect throw KeyNotFoundException.
		/// </summary>
		private Dictionary<EffectNameIndex,List<GameObject>> dicAlleff=new Dictionary<EffectNameIndex, List<GameObject>>();
		/// <summary>
		/// A single reused marker for the current discarded tile. It is created once and then moved
		/// between tiles.
		/// </summary>
		private GameObject dachuEffect;
		//非常专有的特效静态资源配置
		private readonly string[] indexToName={
			"CurrPai",//当前牌特效
			"Zimo",
			"Fangpao",
			"Chi",
			"Peng",
			"Gang",
			"Hu",
			"Huang",
			"HuangPai",
			"LaoPai",
			"Ting",
			"liu"
		};

		/// <summary>
		/// Requires GameRunObj.Self to exist and to have all four anchor paths. If Find returns
		/// null, the localPosition assignment throws and LoadGame fails.
		/// </summary>
		private _EffectHelper(){
			KeyPoint=new Transform[4];
			string[] keyPathArr={"croot/effPos/pos0","croot/effPos/pos1","croot/effPos/pos2","croot/effPos/pos3"};
			// The local offsets are forced onto the anchors at each load, whatever they were in
			// the scene.
			Vector3[] posArr={
				new Vector3(0f, -1.6f, 0f),
				new Vector3(1.7f, -0.4f, 0f),
				new Vector3(0f, 0.7f, 0f),
				new Vector3(-1.7f, -0.4f, 0f)
			};
			for (int i = 0; i < 4; i++)
			{
				KeyPoint[i]=GameRunObj.Self.Tranself.Find(keyPathArr[i]);
				KeyPoint[i].localPosition=posArr[i];
			}
			// Pre-creates an empty list for every name, so GetEffect can index the dictionary
			// without checking for the key.
			for (int i = 0; i < indexToName.Length; i++)
			{
				List<GameObject> grp=new List<GameObject>();
				dicAlleff.Add((EffectNameIndex)i,grp);
			}
		}


	/// <summary>
	/// Stays null until LoadGame and again after UnloadGame, so callers of Self must expect null
	/// outside a game.
	/// </summary>
	private static _EffectHelper self=null;
	/// <summary>
	/// 外部调用唯一接口
	/// </summary>
	public static _EffectHelper Self{
		get{
			return self;
		}
	}

	/// <summary>
	/// 进游戏场景时，创建静态资源
	/// </summary>
	public static void LoadGame(){
		// Repeated calls keep the existing instance and its pools.
		if(self==null){
			self=new _EffectHelper();
		}
	}

		/// <summary>
		/// 离开游戏时，清空动态和部分静态资源
		/// </summary>
		public static void UnloadGame(){
			// Destroys the pooled effects, then the discard marker, then anything still parented
			// under the anchors. That last step catches Fangpao objects, which are never pooled,
			// if they have not yet been destroyed by their timer.
			if(self!=null){
				foreach (var arr in self.dicAlleff.Values)
				{
					foreach(var eff in arr){
						if(eff!=null){
							MonoBehaviour.Destroy(eff);
						}
					}
				}
				if(self.dachuEffect!=null){
					GameObject.Destroy(self.dachuEffect);
				}
				for(int i=0;i<4;i++)
				{
					int count=self.KeyPoint[i].childCount;
					// Unity's Destroy takes effect at the end of the frame, so childCount and
					// GetChild stay stable while this loop runs.
					for (int j = 0; j < count; j++)
					{
						GameObject go=self.KeyPoint[i].GetChild(j).gameObject;
						if(go!=null){
							GameObject.Destroy(go);
						}
					}
				}
				// Drops the instance, so LoadGame must be called again before any effect can be
				// shown.
				self.dicAlleff=null;
				self.KeyPoint=null;
				self=null;
			}
		}

		/// <summary>
		/// Deactivates every effect under the anchors without destroying it. Inactive objects are
		/// what GetEffect reuses, so this returns them all to their pools. The discard marker is
		/// parented to a tile, not an anchor, so it is left as it is.
		/// </summary>
		public static void Init(){
			if(self!=null){
				for (int i = 0; i < 4; i++)
				{
					int count=self.KeyPoint[i].childCount;
					for (int j = 0; j < count; j++)
					{
						GameObject go=self.KeyPoint[i].GetChild(j).gameObject;
						if(go!=null){
							go.SetActive(false);
						}
					}
				}
			}
		}

	/// <summary>
	/// Only PENG, the five gang variants and HU produce an effect, and every other operation shows
	/// nothing. The chosen effect sits at the seat anchor's origin, turned 180 degrees around Y,
	/// scaled by 8, and is hidden after 1.5 seconds.
	/// </summary>
	public void ShowOperEffect(sbyte playerSite,_PaiOper oper)
	{
		EffectNameIndex eff=EffectNameIndex.None;
		switch (oper)
		{
		case _PaiOper.PENG:
			eff=EffectNameIndex.Peng;
			break;
		case _PaiOper.BGANG:
		case _PaiOper.AGANG:
		case _PaiOper.MGANG:
		case _PaiOper.PIZIG:
		case _PaiOper.LAIZIG:
			eff=EffectNameIndex.Gang;
			break;
		case _PaiOper.BUHUA:
			break;
		case _PaiOper.JIABEI:
			break;
		case _PaiOper.HU:
			eff=EffectNameIndex.Hu;
			break;
		case _PaiOper.ZHAHU:
			break;
		case _PaiOper.HAIDILAO:
			break;
		default:
			break;
		}
		if(eff!=EffectNameIndex.None){
			var gobj=GetEffect(eff);
			if(gobj!=null){
				gobj.SetActive(true);
				Transform tmpTran=gobj.transform;
				// Converts the player site to an anchor index before indexing KeyPoint.
				tmpTran.parent=KeyPoint[GameSDK.Self.GetIndexBySite(playerSite)];
				tmpTran.localPosition=Vector3.zero;
				tmpTran.localRotation=Quaternion.Euler(0f, 180f, 0f);
				tmpTran.localScale=Vector3.one*8;
				GameIEn.Self.StartCoroutine(laterHide(eff,gobj,1.5f));
			}
		}
	}
	/// <summary>
	/// Same mapping and placement as ShowOperEffect, but the hide timer runs on ReplaySDK, so it
	/// depends on that object staying enabled.
	/// </summary>
	public void ReplayShowOperEffect(sbyte playerSite,_PaiOper oper)
	{
		EffectNameIndex eff=EffectNameIndex.None;
		switch (oper)
		{
		case _PaiOper.PENG:
			eff=EffectNameIndex.Peng;
			break;
		case _PaiOper.BGANG:
		case _PaiOper.AGANG:
		case _PaiOper.MGANG:
		case _PaiOper.PIZIG:
		case _PaiOper.LAIZIG:
			eff=EffectNameIndex.Gang;
			break;
		case _PaiOper.BUHUA:
			break;
		case _PaiOper.JIABEI:
			break;
		case _PaiOper.HU:
			eff=EffectNameIndex.Hu;
			break;
		case _PaiOper.ZHAHU:
			break;
		case _PaiOper.HAIDILAO:
			break;
		default:
			break;
		}
		if(eff!=EffectNameIndex.None){
			var gobj=GetEffect(eff);
			if(gobj!=null){
				gobj.SetActive(true);
				Transform tmpTran=gobj.transform;
				tmpTran.parent=KeyPoint[GameSDK.Self.GetIndexBySite(playerSite)];
				tmpTran.localPosition=Vector3.zero;
				tmpTran.localRotation=Quaternion.Euler(0f, 180f, 0f);
				tmpTran.localScale=Vector3.one*8;
				ReplaySDK.Self.StartCoroutine(laterHide(eff,gobj,1.5f)); 
			}
		}
	}
	/// <summary>
	/// Fangpao objects are destroyed because GetEffect never pools them, and all other effects are
	/// only deactivated so they can be reused. If the host behaviour is disabled or destroyed
	/// before the wait ends, the coroutine stops and the effect stays active.
	/// </summary>
	private IEnumerator laterHide(EffectNameIndex eff, GameObject obj, float time)
		{
			yield return new WaitForSeconds(time);
			if(eff==EffectNameIndex.Fangpao){
				MonoBehaviour.Destroy(obj);
			}else{
				obj.SetActive(false);
			}

		}

		/// <summary>
		/// 其他系统动态生成的特效，统一创建并管理
		/// </summary>
		/// <returns>The effect.</returns>
		/// <param name="idx">Index.特效类型</param>
		private GameObject GetEffect(EffectNameIndex idx){
			// Scans the whole list without breaking, so it returns the last inactive entry. For
			// example, with [active, inactive A, inactive B] it returns B.
			GameObject ans=null;
			var grp=this.dicAlleff[idx];
			//遍历找到已隐藏的特效
			foreach (var item in grp)
			{
				if(!item.activeSelf){
					ans=item;
				}
			}
			//没找到则新建，并存储进字典
			if(ans==null){
					// Loads a new object by the name at the same position as the key. For example,
					// key value 4 loads "Peng".
					ans=ResHelper.Self.GetEffect(indexToName[(int)idx]);
					// Fangpao is left out of the pool, so each Fangpao request loads a fresh
					// object. A null result from ResHelper is passed back to the caller unchanged.
					if(ans!=null&&idx!=EffectNameIndex.Fangpao){
						dicAlleff[idx].Add(ans);
					}
			}
			return ans;
		}

	#region 其他特效
	/// <summary>
	/// 当前打出牌特效
	/// </summary>
	public  void ShowCurrDachu(Transform trans){
		// Created only on first use, after which the same object is reused for every discard.
		if(this.dachuEffect==null){
			this.dachuEffect= GetEffect(EffectNameIndex.CurrPai);
		}
		this.dachuEffect.SetActive(true);
		Transform tmpTran=this.dachuEffect.transform;
		// Attaches the marker to the given tile, at unit scale, with no rotation and just below
		// the tile's origin.
		tmpTran.parent=trans;
		tmpTran.localScale=new Vector3(1,1,1);
		tmpTran.localRotation=Quaternion.identity;
		tmpTran.localPosition=new Vector3(0f,-0.01f,0f);
	}

	/// <summary>
	/// Only deactivates the marker, and the next ShowCurrDachu reactivates the same object.
	/// </summary>
	public void HideCurrDachu(){
		if(this.dachuEffect!=null){
			this.dachuEffect.SetActive(false);
		}
	}

		/// <summary>
		/// Does nothing when time is zero or negative. The effect keeps the world position of trans
		/// but is parented to the seat anchor, and its rotation and scale are not reset.
		/// </summary>
		public void ShowEffect(sbyte site,EffectNameIndex eff,Transform trans,float time)
		{
			if(time>0){			
				GameObject gobj=GetEffect(eff);
				if(gobj!=null){
					Transform tmpTran=gobj.transform;
					tmpTran.parent=KeyPoint[GameSDK.Self.GetIndexBySite(site)];
					tmpTran.position=trans.position;
					gobj.SetActive(true);
					GameIEn.Self.StartCoroutine(laterHide(eff,gobj,time));
				}

			}
		}
		/// <summary>
		/// Uses site directly as the anchor index, so site must already be 0 to 3. The scale is 12
		/// here instead of the 8 used for operation effects.
		/// </summary>
		public void ShowEffect(sbyte site,EffectNameIndex eff,float time)
		{
			if(time>0){			
				GameObject gobj=GetEffect(eff);
				if(gobj!=null){
					Transform tmpTran=gobj.transform;
					tmpTran.parent=KeyPoint[site];
					tmpTran.localPosition=Vector3.zero;
					tmpTran.localRotation=Quaternion.Euler(0f, 180f, 0f);
					tmpTran.localScale=Vector3.one*12;
					gobj.SetActive(true);
					GameIEn.Self.StartCoroutine(laterHide(eff,gobj,time));
				}

			}
		}
		/// <summary>
		/// Replay counterpart of the Transform overload, with the timer run on ReplaySDK.
		/// </summary>
		public void ReplayShowEffect(sbyte site,EffectNameIndex eff,Transform trans,float time)
		{
			if(time>0){			
				GameObject gobj=GetEffect(eff);
				if(gobj!=null){
					Transform tmpTran=gobj.transform;
					tmpTran.parent=KeyPoint[GameSDK.Self.GetIndexBySite(site)];
					tmpTran.position=trans.position;
					gobj.SetActive(true);
					ReplaySDK.Self.StartCoroutine(laterHide(eff,gobj,time));
				}

			}
		}
	/// <summary>
	/// Replay counterpart of the raw-index overload. As there, site is not converted.
	/// </summary>
	public void ReplayShowEffect(sbyte site,EffectNameIndex eff,float time)
	{
		if(time>0){			
			GameObject gobj=GetEffect(eff);
			if(gobj!=null){
				Transform tmpTran=gobj.transform;
				tmpTran.parent=KeyPoint[site];
				tmpTran.localPosition=Vector3.zero;
				tmpTran.localRotation=Quaternion.Euler(0f, 180f, 0f);
				tmpTran.localScale=Vector3.one*12;
                gobj.SetActive(true);
                ReplaySDK.Self.StartCoroutine(laterHide(eff,gobj,time));
			}

		}
	}
	#endregion	
 }

	/// <summary>
	/// Desk data.living data in the table | 桌子的生存数据
	/// </summary>
	public class DeskData
	{
		/// <summary>
		/// The last click pai
		/// </summary>
		public sbyte CurrMyDachu = 0;

		/// <summary>
		/// The sab zi arr
		/// </summary>
		public sbyte[] SaiziArr = new sbyte[4];

		/// <summary>
		/// The isting list
		/// </summary>
		public bool[] isTingpai = new bool[4];

		/// <summary>
		/// 听牌时可打牌的---字典
		/// </summary>
		public Dictionary<sbyte,List<sbyte>> CanDachuTingDic = new Dictionary<sbyte, List<sbyte>>();

		/// <summary>
		/// 最近一次 操作类型
		/// </summary>
		public int TingPaiOper;

		/// <summary>
		/// The need achupai
		/// </summary>
		private bool NeedAchupai;

		/// <summary>
		/// The need ahupai
		/// </summary>
		private bool NeedAhupai;

		/// <summary>
		/// The desk ing
		/// </summary>
		public bool FlgTingOperIng;

		/// <summary>
		/// The current deskshow pai
		/// </summary>
		public sbyte[] CurrDeskShow = new sbyte[46];

		/// <summary>
		/// The can hu arr
		/// </summary>
		public List<sbyte> CanHuArr = new List<sbyte>();

			/// <summary>
			/// The curr zhuang site.
			/// </summary>
			public sbyte CurrZhuangSite = -1;

		/// <summary>
		/// Reset to -1 by Init.
		/// </summary>
		public sbyte IsNeedOpt=-1;

			public sbyte CurrHuSite=-1;

		/// <summary>
		/// 当前点击玩家规位
		/// </summary>
		public sbyte CurrPlayerSite = -1;

		/// <summary>
		/// The curr oper.
		/// </summary>
		public _PaiOper CurrOper = _PaiOper.CTING;

		
			public sbyte CurrPaiVal=0;

		public int DeskLeftPai=0;

		public int CurrGameState=0;

		public bool IsAskingServerHu=false;

		
		/// <summary>
		/// The my huanpai.List of cards that will be discarded
		/// </summary>
		public List<sbyte> MyHuanpaiValList=new List<sbyte>();

		/// <summary>
		/// The hupai list.
		/// </summary>
		public bool[] HuStateArray=new bool[4];

		public bool InHuanpai;

		public bool InChaTing;

		public List<sbyte> MyHuPaiList = new List<sbyte>();

		/// <summary>
		/// 结算界面飘番倍数
		/// </summary>
		public bool[] jiapiao = new bool[4];

		public suanfenData  replay_currpiaoData = new suanfenData(); 

		public int replay_piaonum = 0;

		public List<suanfenData> replay_piaolist = new List<suanfenData>();

		public bool replay_ispiaoIng = false;

		public List<sbyte> CantPengArr=new List<sbyte>();

		/// <summary>
		/// Read fresh from the current player on every access and never stored here.
		/// </summary>
		public List<sbyte> MyHupaiValList
		{
			get
			{
				return GameSDK.Self.CurrAiPlayer.GetMyHaveHuList();
			}
		}

		/// <summary>
		/// A private constructor, so Self is the only way to get an instance.
		/// </summary>
		private DeskData()
		{
		}

		/// <summary>
		/// The only self.
		/// </summary>
		private static DeskData self = null;


		/// <summary>
		/// Gets the only instance of <see cref="DeskData"/>.
		/// </summary>
		public static DeskData Self
		{
			// Creates the instance on first access, so unlike _EffectHelper this property never
			// returns null.
			get
			{
				if (self == null)
				{
					self = new DeskData();
				}
				return self;
			}
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init()
		{
			// Resets the round state. TingPaiOper, InChaTing, NeedAchupai and NeedAhupai are not
			// touched here and keep their values.
			this.CurrMyDachu = 0;
			for (int i = 0; i < 4; i++)
			{
				SaiziArr[i]=0;
				HuStateArray[i]=false;
				isTingpai[i]=false;

				jiapiao[i] = false;
			}
			FlgTingOperIng = false;
			CanDachuTingDic.Clear();
            CantPengArr.Clear();
            CanHuArr.Clear();
			CurrZhuangSite = -1;
			CurrHuSite = -1;
			CurrPlayerSite = -1;
			CurrOper = _PaiOper.CTING;
			CurrPaiVal=0;
			DeskLeftPai = 0;
			CurrGameState=0;
			IsAskingServerHu = false;
			// Clears all 46 entries, which is the full array length.
			System.Array.Clear(CurrDeskShow, 0, 46);
			InHuanpai = false;
			MyHuanpaiValList.Clear();
			MyHuPaiList.Clear();

			// Replaced with new objects rather than cleared, so anything still holding the old
			// list keeps the old contents.
			replay_currpiaoData = new suanfenData();
			replay_piaolist = new List<suanfenData>();

			replay_piaonum = 0;
			replay_ispiaoIng = false;
			IsNeedOpt=-1;
			isbegingame=false;
		}

		public bool isbegingame=false;

		/// <summary>
		/// Collects the distinct _HuaSe values of the current player's PENG and gang operations, in
		/// first-seen order, and ignores every other operation. For example, PENG in suit A, AGANG
		/// in suit B and PENG in suit A give [A, B].
		/// </summary>
		public List<_HuaSe> MyCpgHuase
		{
			get
			{
				var list=new List<_HuaSe>();
				foreach(var oper in GameSDK.Self.CurrAiPlayer.AllOpers){
					if(oper.PaiOper==_PaiOper.AGANG||oper.PaiOper==_PaiOper.BGANG||oper.PaiOper==_PaiOper.MGANG||oper.PaiOper==_PaiOper.PENG){
						var t=_MJHelper.Self.GetHuaseByPaiVal(oper.PaiVal);
						if(!list.Contains(t)){
							list.Add(t);
						}
					}
				}
				return list;
			}
		}

	}

	/// <summary>
	/// 桌子上的牌
	/// </summary>
	public class _PlayerOper
	{
		public _PaiOper PaiOper= _PaiOper.CTING;

		public sbyte PaiVal;

		public short PaiIndex;

		public sbyte Psite;

		/// <summary>
		/// paiindex defaults to 0 when it is not supplied.
		/// </summary>
		public _PlayerOper(sbyte pSite,_PaiOper oper,sbyte paival,short paiindex=0)
		{
			this.Psite = pSite;
			this.PaiOper=oper;
			this.PaiVal=paival;
			this.PaiIndex=paiindex;
		}
	}

	/// <summary>
	/// 断线重连用数据
	/// </summary>
	public class reConnectData{

		public sbyte currju;

		public sbyte siteid=-1;

		public sbyte zhuangsite=-1;

		/// <summary>
		/// The left arr.
		/// </summary>
		public List<IndexPai> leftArr = new List<IndexPai>();

		/// <summary>
		/// The currjifen.
		/// </summary>
		public int[] currjifen = new int[4];

		/// <summary>
		/// The hands arr.
		/// </summary>
		public List<sbyte>[] handsArr = new List<sbyte>[4];

		/// <summary>
		/// The saizi.
		/// </summary>
		public sbyte[] saizi = new sbyte[4];

		/// <summary>
		/// The zlastpai.
		/// </summary>
		public sbyte zlastpai;

		/// <summary>
		/// The oper list.
		/// </summary>
		public List<Reconnect_oper> operList = new List<Reconnect_oper>();

		/// <summary>
		/// The leftnum.
		/// </summary>
		public int leftnum;

		/// <summary>
		/// The curropt.
		/// </summary>
		public sbyte curropt;

		/// <summary>
		/// The dijin.
		/// </summary>
		public short dijin;

		public sbyte baoting;

		public sbyte deskstate;

		public sbyte[] piaoState = new sbyte[4];

		public List<sbyte> huanpai_list= new List<sbyte>();

		public List<sbyte> cantPengArr=new List<sbyte>();

		public sbyte isneedopt=-1;

		/// <summary>
		/// Allocates all four hand lists, so handsArr[i] is never null after construction.
		/// </summary>
		public reConnectData()
		{
			for (int i = 0; i < 4; i++)
			{
				handsArr[i] = new List<sbyte>();
			}
		}
	}

	/// <summary>
	/// suanfen数据.结算里面的一部分.
	/// </summary>
	public class suanfenData
	{
		/// <summary>
		/// The strname.
		/// </summary>
		public string[] strName = new string[4];

		/// <summary>
		/// The operPai.
		/// </summary>
		public sbyte operPai;

		/// <summary>
		/// The paosite.
		/// </summary>
		public sbyte paoSite = -1; //物理放炮站位

		/// <summary>
		/// The baohuSite.
		/// </summary>
		public sbyte baohuSite = -1;

		/// <summary>
		/// The hu type.
		/// </summary>
		public long hutype;

		/// <summary>
		/// The oper type.
		/// </summary>
		public _PaiOper operType = _PaiOper.CTING;

		/// <summary>
		/// The site.
		/// </summary>
		public sbyte site;

		/// <summary>
		/// The defen.
		/// </summary>
		public int[] defen = new int[4];

		/// <summary>
		/// The change.
		/// </summary>
		public int[] change = new int[4];

		public suanfenData()
		{

		}

	}

	/// <summary>
	/// 包含阴牌/阳牌数据的 剩余牌类．
	/// </summary>
	public class leftPaiData
	{
		/// <summary>
		/// The hands pai.
		/// </summary>
		public List<sbyte>[] handsPai = new List<sbyte>[4];

		/// <summary>
		/// The desk pai.
		/// </summary>
		public List<IndexPai> deskPai = new List<IndexPai>();

		/// <summary>
		/// The zimo pai.
		/// </summary>
		public sbyte[] zimoPai = new sbyte[4];

		/// <summary>
		/// The an gang pai.
		/// </summary>
		public List<sbyte>[] anGangPai = new List<sbyte>[4];

		/// <summary>
		/// Allocates every per-seat list, so callers can add to them without null checks.
		/// </summary>
		public leftPaiData()
		{
			for (int i = 0; i < 4; i++)
			{
				handsPai[i] = new List<sbyte>();
				anGangPai[i] = new List<sbyte>();
			}
		}

	}

	/// <summary>
	/// 带索引值的牌
	/// </summary>
	public class IndexPai
	{
		/// <summary>
		/// The paiindex.
		/// </summary>
		public short paiIndex = -1;

		/// <summary>
		/// The paival.
		/// </summary>
		public sbyte paiVal = -1;

		/// <summary>
		/// The playersite.
		/// </summary>
		public sbyte playerSite = -1;

		/// <summary>
		/// Every field defaults to -1.
		/// </summary>
		public IndexPai(sbyte playerSite = -1, sbyte paiVal = -1, short paiIndex = -1)
		{
			this.paiVal = paiVal;
			this.paiIndex = paiIndex;
			this.playerSite = playerSite;
		}
	}
}

/// <summary>
/// A MonoBehaviour used as the host for _EffectHelper's hide coroutines outside replay.
/// </summary>
public class GameIEn : MonoBehaviour {
    public GameIEn() { }
    static GameIEn self = null;
    public static GameIEn Self {
        get { return self; }
    }
    void Awake()
    {
        // Only the first instance to wake becomes Self. Later instances do not replace it, and
        // Self is null until one has woken.
        if (self == null) self = this;
    }
}
