/*
 * Panel for the piao choice, built lazily as a singleton. On load it finds the button bar, four
 * per-seat result sprites and a clock, subscribes to a global tick and hides itself. ShowBtn
 * resets a ten-tick countdown and shows the buttons, and each tick while visible counts down and
 * starts the clock animation at zero. A button press, or AutoOperJiaPiao while the buttons still
 * show, sends the choice through G_SendJiaPiao and hides the buttons. playJiaPiaoAni and
 * SetPiaoState map a seat to a display index, show the jiapiao or bupiao sprite there and clear
 * all four once every one is visible; Hide resets buttons, sprites and clock.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace xuelch
{
    public class Ui_xuelch_JiaPiao : UIBase
    {
        GameObject btnRoot;
        UISprite jiapiaoBtn;
        UISprite bupiaoBtn;

        GameObject piaoaniRoot;
        /// <summary>
        /// Indexed by the value GetIndexBySite returns for a seat; only indexes 0 to 3 exist,
        /// anything else throws.
        /// </summary>
        UISprite[] piaoaniSprArr;
        /// <summary>
        /// One tween sequence per display index, replaced each time playJiaPiaoAni runs for that
        /// index.
        /// </summary>
        Sequence[] mySequenceArr;

        UILabel lb_time;
        /// <summary>
        /// Counts down once per tick while visible; only ShowBtn resets it to 10.
        /// </summary>
        int timeLimit = 10;     //倒计时限制

        /// <summary>
        /// Private constructor, so instances come only from Self.
        /// </summary>
        private Ui_xuelch_JiaPiao() { }
        private static Ui_xuelch_JiaPiao self = null;
        public static void StaticHide()
        {
            if (self != null)
                self.Hide();
        }
        public static Ui_xuelch_JiaPiao Self
        {
            get
            {
                if (self == null)
                {
                    self = new Ui_xuelch_JiaPiao();
                    // LoadGame ends with Hide, so the first access leaves the panel hidden.
                    self.LoadGame();
                }
                return self;
            }
        }
        protected override void LoadGame()
        {
            this.formName = "ui_xuelch_jiaopiao";
            base.LoadGame();

            Transform tra = this.TranSelf;
            btnRoot = tra.Find("BtnArr").gameObject;
            // bt0 is wired below to the handler that sends false and bt1 to the one that sends
            // true; AutoOperJiaPiao clicks bupiaoBtn.
            bupiaoBtn = tra.Find("BtnArr/bt0").gameObject.GetComponent<UISprite>();
            jiapiaoBtn = tra.Find("BtnArr/bt1").gameObject.GetComponent<UISprite>();

            piaoaniSprArr = new UISprite[4];
            mySequenceArr = new Sequence[4];
            piaoaniRoot = tra.Find("Anispr").gameObject;

            for (sbyte _i = 0; _i < 4; _i++)
            {
                piaoaniSprArr[_i] = tra.Find("Anispr/" + _i).gameObject.GetComponent<UISprite>();
                piaoaniSprArr[_i].gameObject.SetActive(false);
            }

            lb_time = btnRoot.transform.Find("clock/Label").GetComponent<UILabel>();

            UIEventListener.Get(this.bupiaoBtn.gameObject).onClick += OnBuPiaoBtnClick;
            UIEventListener.Get(this.jiapiaoBtn.gameObject).onClick += OnJiaPiaoBtnClick;

            // Uses the static self field, which Self sets before calling LoadGame; the handler is
            // never removed.
            VelnetraSDK.Self.OnTimeTickCount += self.OnTimeTickCount;//添加倒计时Tick事件

            // sp_clock and ani_clock must be assigned before the Hide call below, which writes to
            // both and would throw on null.
            sp_clock = btnRoot.transform.Find("clock").gameObject.GetComponent<UISprite>();
            ani_clock = sp_clock.gameObject.AddComponent<UISpriteAnimation>();
            ani_clock.framesPerSecond = 4;
            ani_clock.namePrefix = "zhong_";
            // Frames are picked by the "zhong_" prefix; Hide stops the animation and puts the
            // sprite back on "zhong_1".
            ani_clock.enabled = false;

            Hide();
        }
        //定时器
        UISprite sp_clock;
        UISpriteAnimation ani_clock;
        void OnTimeTickCount()
        {
            // Ticks are ignored while hidden. From 10 the label reads 9, 8 and so on down to 0
            // over ten ticks; at 0 the guard still passes, so each later tick rewrites "0" and
            // keeps enabling the animation.
            if (this.Visible && timeLimit >= 0)
            {
                if (timeLimit > 0)
                    timeLimit--;
                lb_time.text = "" + timeLimit;
                if (timeLimit == 0)
                {
                    ani_clock.enabled = true;
                }
            }
        }

        //界面初始化
        public void Init()
        {
            this.Hide();
        }
       
        public override void Show()
        {
            base.Show();
        }
        //点击显示按钮 
        public void ShowBtn()
        {
            // Reset before Show so the label never displays the previous count.
            timeLimit = 10;
            lb_time.text = "" + timeLimit;
            this.Show();
            this.btnRoot.SetActive(true);
        }
        //显示漂动画
        public void ShowAniRoot()
        {
            // Does not touch btnRoot, so buttons shown earlier stay visible.
            this.piaoaniRoot.SetActive(true);
            this.Show();
        }

        public override void Hide()
        {
            base.Hide();
            this.HideBtn();
            this.HideAniRoot();
            // Also deactivates the form root itself after base.Hide.
            this.TranSelf.gameObject.SetActive(false);
            sp_clock.spriteName = "zhong_1";
            ani_clock.enabled = false;
        }
        //隐藏按钮
        public void HideBtn()
        {
            this.btnRoot.SetActive(false);
        }
        //隐藏动画
        public void HideAniRoot()
        {
            this.piaoaniRoot.SetActive(false);
            for (sbyte _i = 0; _i < 4; _i++)
            {
                this.piaoaniSprArr[_i].gameObject.SetActive(false);
            }
        }
        public void OnBuPiaoBtnClick(UnityEngine.GameObject o)
        {
            GameSDK.Self.G_SendJiaPiao(false);
            this.HideBtn();
        }
        void OnJiaPiaoBtnClick(UnityEngine.GameObject o)
        {
            GameSDK.Self.G_SendJiaPiao(true);
            this.HideBtn();
        }
        //漂倒计时结束自动发送不漂
        public void AutoOperJiaPiao()
        {
            // Sends only if the player has not answered yet: both click handlers hide btnRoot, so
            // later calls send nothing.
            if (this.btnRoot.activeSelf)
            {
                OnBuPiaoBtnClick(this.bupiaoBtn.gameObject);
            }
        }
        /// <summary>
        /// A coroutine; the two-second wait only runs when it is started through StartCoroutine.
        /// </summary>
        public IEnumerator playJiaPiaoAni(sbyte playsite, sbyte isPiao)
        {
            sbyte idx = GameSDK.Self.GetIndexBySite(playsite);
            this.piaoaniSprArr[idx].gameObject.SetActive(true);
            // isPiao 1 gives the jiapiao sprite and 0 the bupiao sprite; any other value keeps the
            // sprite name already set at that index.
            if (isPiao == 1)
            {
                this.piaoaniSprArr[idx].spriteName = "g_jiapiao";
            }
            else if (isPiao == 0)
            {
                this.piaoaniSprArr[idx].spriteName = "g_bupiao";
            }
            this.piaoaniSprArr[idx].MakePixelPerfect();
            this.piaoaniSprArr[idx].transform.localScale = UnityEngine.Vector3.one;
            this.ShowAniRoot();
            mySequenceArr[idx] = DOTween.Sequence();
            mySequenceArr[idx].Append(this.piaoaniSprArr[idx].transform.DOScale(new UnityEngine.Vector3(1, 1, 1), 0.2f).SetEase(Ease.Linear));
            //漂的个数(漂的时候播动画判断)
            sbyte shownCount = 0;
            for (sbyte _i = 0; _i < 4; _i++)
            {
                if (this.piaoaniSprArr[_i].gameObject.activeSelf)
                {
                    shownCount++;
                }
            }
            if (shownCount == 4)
            {
                yield return new UnityEngine.WaitForSeconds(2f);
                this.HideAniRoot();
            }
        }
        public void SetPiaoState(sbyte psite, sbyte ispiao)
        {
            // Same display as playJiaPiaoAni but with no tween or delay, and the sprite is
            // activated after its name is set.
            sbyte idx = GameSDK.Self.GetIndexBySite(psite);
            this.ShowAniRoot();
            if (ispiao == 1)
            {
                this.piaoaniSprArr[idx].spriteName = "g_jiapiao";
            }
            else if (ispiao == 0)
            {
                this.piaoaniSprArr[idx].spriteName = "g_bupiao";
            }
            this.piaoaniSprArr[idx].MakePixelPerfect();
            this.piaoaniSprArr[idx].transform.localScale = UnityEngine.Vector3.one;
            this.piaoaniSprArr[idx].gameObject.SetActive(true);
            //漂的个数(漂的时候播动画判断)
            sbyte shownCount = 0;
            for (sbyte _i = 0; _i < 4; _i++)
            {
                if (this.piaoaniSprArr[_i].gameObject.activeSelf)
                {
                    shownCount++;
                }
            }
            // Clears in the same call, so the fourth result is never seen through this path.
            if (shownCount == 4)
            {
                this.HideAniRoot();
            }
        }
    }
}
