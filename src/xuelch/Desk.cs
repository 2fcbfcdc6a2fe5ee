/*
 * Runs a game desk scene as a lazily created singleton. It finds its objects under
 * GameRunObj.Self.Tranself, sizes the cameras to the screen aspect, and exposes a two-digit
 * countdown, four seat lights, a fading middle glass and a dice throw animation. The countdown is
 * driven by VelnetraSDK's tick event, and the seat light change raises OnPlayerOper. Dice throws
 * run as coroutines hosted by VelnetraSDK or by ReplaySDK. UnloadGame must be called to detach the
 * tick handler before a new instance is loaded.
 */
using System.Collections;
using UnityEngine;

namespace xuelch
{
	public class Desk
	{
		public int time = -1;
		private TweenAlpha[] twColor;
		/// <summary>
		/// Texture offset for each digit, indexed by the digit itself; digit 0 uses the last strip
		/// position 0.88.
		/// </summary>
		private float[] offset = new float[]{0.88f,0,0.099f,0.194f,0.292f,0.389f,0.488f,0.587f,0.685f,0.783f};
		private MeshRenderer[] leftNum;
		/// <summary>
		/// Index into twColor of the light currently ping-ponging, or -1 when none is.
		/// </summary>
		private int CurrOperSite = -1;
		public Animation deskAni;
		private GameObject midGlass;
		private bool bShowLeft = true;


		private Transform[] tranSaizi;
		private Transform tranSaiziRoot = null;

		private bool isPlaySaizi = false;

		private GameObject glassMid;
        private Camera handspaiCamera = null;
        private Transform gameCamera3d = null;

		private static Desk self = null;
		public static event CommonEventsInt OnPlayerOper;
		public static Desk Self{
			get{
				return self;
			}
		}
		/// <summary>
		/// Builds and loads the desk only on the first call; later calls return the same instance
		/// until UnloadGame.
		/// </summary>
		public static Desk LoadGame(){
			if (self == null) {
				self = new Desk();
				self.loadGame();
			}
			return self;
		}
		public static void UnloadGame(){
			if(self != null){
				// Unsubscribe before dropping the instance so later ticks no longer update its
				// countdown.
				VelnetraSDK.Self.OnTimeTickCount -= self.Self_OnTimeTickCount;
			}
			self = null;
		}
		private void loadGame(){

			VelnetraSDK.Self.OnTimeTickCount += Self_OnTimeTickCount;
			twColor = new TweenAlpha[4];
			leftNum = new MeshRenderer[2];
			tranSaizi = new Transform[2];
			for(int i = 0;i<2;i++){
				// num0 shows the ones digit and num1 the tens digit, as used by Showtime.
				leftNum[i] = GameRunObj.Self.Tranself.Find("croot/daojishi/num"+i).GetComponent<MeshRenderer>();
			}
			deskAni = GameRunObj.Self.Tranself.Find("root/desk").GetComponent<Animation>();
			string[] lightPaths = new string[]{"root/desk/light/0","root/desk/light/1","root/desk/light/2","root/desk/light/3"};
			for(int i = 0;i<4;i++){
				twColor[i] = GameRunObj.Self.Tranself.Find(lightPaths[i]).GetComponent<TweenAlpha>();
			}

			glassMid = null;
			tranSaiziRoot = GameRunObj.Self.Tranself.Find ("root/desk/shaiziCtr").transform;
			for(int i = 0;i<2;i++){
				tranSaizi [i] = tranSaiziRoot.Find ("num" + i);
			}

			// Random.Range with ints excludes the top, giving a random face value from 1 to 6.
			tranSaizi [0].localRotation = getSaiziRotate (UnityEngine.Random.Range (1, 7));

			tranSaizi [1].localRotation = getSaiziRotate (UnityEngine.Random.Range (1, 7));
			// Only die 0 is animated and set; die 1 stays hidden.
			tranSaizi[1].gameObject.SetActive(false);

			midGlass = GameRunObj.Self.Tranself.Find("root/desk/desk_sjd").gameObject;

			handspaiCamera = GameRunObj.Self.Tranself.Find("croot/handsCamera").GetComponent<Camera>();
			gameCamera3d = GameRunObj.Self.Tranself.Find("croot/Main Camera");
			// Both calls rely on the objects found above, so they must come last.
			this.screenResize();
			Init();
		}
        void screenResize()
        {
            float ww = Screen.width;
            float hh = Screen.height;
            // t is 0 at 4:3 and 1 at 16:9, clamped outside that range; e.g. 16:10 gives t = 0.6
            // and handSize = 1.7 - 0.43 * 0.6 = 1.442.
            float t = Mathf.InverseLerp(1.3333334f, 1.7777778f, ww / hh);

            float handSize = Mathf.Lerp(1.7f, 1.27f, t);
            float handPosY = Mathf.Lerp(2.28f, 1.84f, t);
            handspaiCamera.orthographicSize = handSize;
			handspaiCamera.transform.localPosition = new Vector3(0.12f, handPosY,-7.0f);

			gameCamera3d.localPosition = Vector3.Lerp(new Vector3(0.0f, 13.23f, -13.65f), new Vector3(0.0f, 11.518f, -11.938f), t);
        }
		public void HideGlass(){
			TweenAlpha.Begin(midGlass,0.5f,0);
		}
		public void ShowGlass(){
			TweenAlpha.Begin(midGlass,0.5f,0.5f);
		}
		public void Init(){
			leftNum[0].gameObject.SetActive(false);
			leftNum[1].gameObject.SetActive(false);
			time = -1;
			// Any running light is switched to a single short forward play, which stops ping-pong
			// pulsing.
			foreach(TweenAlpha tw in twColor){
				if(tw.enabled){					
					tw.style = UITweener.Style.Once;
					tw.PlayForward();
					tw.duration = 0.1f;
					tw.tweenGroup = 1;
				}
			}
			CurrOperSite = -1;
		}
		public void HideTime(){
			leftNum[0].gameObject.SetActive(false);
			leftNum[1].gameObject.SetActive(false);
		}
		public void ShowOperLight(sbyte operSite){
			// Repeating the same site does nothing, so the event fires only when the active seat
			// changes; operSite must be 0 to 3.
			if(CurrOperSite != operSite){
				if(CurrOperSite > -1){
					twColor[CurrOperSite].style = UITweener.Style.Once;
					twColor[CurrOperSite].PlayForward();
					twColor[CurrOperSite].duration = 0.1f;
				}
				twColor[operSite].style = UITweener.Style.PingPong;
				twColor[operSite].PlayForward();
				twColor[operSite].duration = 0.5f;
				CurrOperSite = operSite;
				SetPlayerOper(CurrOperSite);
			}
		}
		public static void SetPlayerOper(int site){
			if(OnPlayerOper != null){
				OnPlayerOper(site);
			}
		}
		public void Showtime(){
			leftNum[0].gameObject.SetActive(true);
			leftNum[1].gameObject.SetActive(true);

			// A negative time is shown as 00.
			if(time < 0){
				time = 0;
			}
			// e.g. time 27 gives t1 = 7 (offset 0.587 on num0) and t2 = 2 (offset 0.099 on num1).
			int t1 = time % 10;
			int t2 = time / 10;

			leftNum[0].material.SetTextureOffset("_MainTex",new Vector2(offset[t1],0));
			leftNum[1].material.SetTextureOffset("_MainTex",new Vector2(offset[t2],0));
		}
		void Self_OnTimeTickCount ()
		{
				// Each tick shows the current value and then counts down; after 0 is shown time
				// becomes -1 and ticks stop updating, leaving the digits visible until HideTime or
				// Init.
				if(time >= 0){
					Showtime();
					time--;
				}
		}
		public void PlaySaizi(sbyte val0,sbyte val1,float time){
			tranSaiziRoot.gameObject.SetActive (true);

			VelnetraSDK.Self.StartCoroutine (playSaizi (val0, val1, time));

		}
		public void ReplayPlaySaizi(sbyte val0,sbyte val1,float time){
			tranSaiziRoot.gameObject.SetActive (true);
			
			ReplaySDK.Self.StartCoroutine (playSaizi (val0, val1, time));
		}
		public void HideSaizi(){
			tranSaiziRoot.gameObject.SetActive (false);
		}
		IEnumerator playSaizi(sbyte val0,sbyte val1,float time){
			// A throw requested while another is running ends immediately without animating.
			if(!isPlaySaizi){
				isPlaySaizi = true;

				float AllTime = time;//骰子动画总时间
				float midTime = time * 0.5f;//上升时间
				float passTime = 0;
				float rSpeed = 3000;//旋转速度
				float begTime = 0;
				float tmpval = 0;//插值变量

				Vector3 offsetMin = new Vector3(0,0,0.16f);
				Vector3 offsetMax = new Vector3(0,0,0.23f);

				Quaternion quatSaizi0 = getSaiziRotate (val0);

				// The throw starts 0.3 seconds late, so the whole animation takes time + 0.3
				// seconds.
				yield return new WaitForSeconds(0.3f);

				SoundHelper.Self.PlaySound ("saizi", 3, 1.0f, 1.5f);

				begTime = Time.time;
				// e.g. time 2: the root spin slows from 3000 degrees per second to 0 over 2
				// seconds, the die rises with random rotations for the first second, then falls
				// while slerping toward the target face.
				while(passTime < AllTime){
					passTime = Time.time - begTime;

					tmpval = passTime / AllTime;

					//自转
					tranSaiziRoot.Rotate (Vector3.up, Time.deltaTime * Mathf.Lerp (rSpeed, 0, tmpval));

					if (passTime < midTime) {
						tmpval = passTime / midTime;
						//上升
						tranSaizi [0].localPosition = Vector3.Lerp (offsetMin, offsetMax, tmpval);
						//旋转
						tranSaizi	 [0].localRotation = UnityEngine.Random.rotation;
					} else if (passTime < AllTime) {
						//下降
						tmpval = (passTime - midTime) / (AllTime - midTime);
						tranSaizi [0].localPosition = Vector3.Lerp (offsetMax, offsetMin, tmpval);
						//旋转到对的点数					
						tranSaizi [0].localRotation = Quaternion.Slerp (tranSaizi [0].localRotation, quatSaizi0, tmpval);
					}
					// Yielding a plain value resumes the coroutine on the next frame.
					yield return 3;
				}
								
				isPlaySaizi = false;
			}
		}
		public void SetSaiZhi(sbyte val){
			// Values of 0 or less leave the die unchanged.
			if (val > 0) {
				tranSaiziRoot.gameObject.SetActive (true);
				Quaternion q = getSaiziRotate (val);
				tranSaizi [0].localRotation = q;
			}
		}
		/// <summary>
		/// q0 picks a fixed orientation per value, and q1 adds a random angle about an axis so
		/// repeated results of one value look different; 1 and any value outside 2 to 6 use the
		/// identity base.
		/// </summary>
		Quaternion getSaiziRotate(int val){
			Quaternion q0,q1;
			switch (val) {
			case 2:
				q0 = Quaternion.identity * Quaternion.AngleAxis (-90, Vector3.right);
				q1	= Quaternion.AngleAxis (UnityEngine.Random.Range (0, 360), Vector3.forward);
				break;
			case 6:
				q0 = Quaternion.identity * Quaternion.AngleAxis (180, Vector3.right);
				q1	= Quaternion.AngleAxis (UnityEngine.Random.Range (0, 360), Vector3.up);
				break;
			case 3:
				q0 = Quaternion.identity * Quaternion.AngleAxis (90, Vector3.forward);
				q1	= Quaternion.AngleAxis (UnityEngine.Random.Range (0, 360), Vector3.left);
				break;
			case 4:
				q0 = Quaternion.identity * Quaternion.AngleAxis (-90, Vector3.forward);
				q1	= Quaternion.AngleAxis (UnityEngine.Random.Range (0, 360), Vector3.left);
				break;
			case 5:
				q0 = Quaternion.identity * Quaternion.AngleAxis (90, Vector3.right);
				q1	= Quaternion.AngleAxis (UnityEngine.Random.Range (0, 360), Vector3.forward);
				break;
			default:
				q1 = Quaternion.AngleAxis (UnityEngine.Random.Range (0, 360), Vector3.up);
				q0 = Quaternion.identity;
				break;
			}
			return q0 * q1;
		}
	}
}
