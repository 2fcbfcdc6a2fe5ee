/*
 * Drives the hall shop window, a lazily created singleton with two tabs: a product list built from
 * GlobalData.Self.shopCoinfig and a payment-record list built from GlobalData.Self.payRecord. Both
 * config objects are filled by the HTTP callbacks here (AskConfig, the record request and the
 * background-text request) and then read by the nested Ui_shop and Ui_shopRecord views. Each of
 * those views keeps a pool of rows cloned from a template, one per entry. Show always selects the
 * shop tab and runs the tab handler, so the product list is rebuilt every time the window opens.
 * Buying from a row serializes a ChongzhiInfo to JSON and hands it to the SDK's platform API call.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
public class Ui_hall_Shop : UIBase
{

    UIToggle sp_shopTitle0;
    Ui_shop ui_shop;

    UIToggle sp_shopTitle1;

    Ui_shopRecord ui_shopRecord;

    static onHttpDownload ga;

    UILabel shopBack;
    #region init and show hide

    static Ui_hall_Shop self = null;
    /// <summary>
    /// Created and loaded on first access, and every later access returns the same instance, so the
    /// lookups in LoadGame run only once.
    /// </summary>
    public static Ui_hall_Shop Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Shop();
                self.LoadGame();
            }
            return self;
        }
    }
    protected override void LoadGame()
    {
        formName = "hall_Shop";
        base.LoadGame();

        // The close button only hides the window; the instance and its pooled rows are kept for
        // the next Show.
        UIEventListener.Get(TranSelf.FindChild("root/btn_close").gameObject).onClick =
            (_obj) =>
            {
                Hide();
            };

        // Only Toggle0 gets a change handler here, and that handler picks the tab from Toggle0's
        // value alone.
        sp_shopTitle0 = TranSelf.FindChild("root/Toggle0").GetComponent<UIToggle>();
        ui_shop = new Ui_shop(TranSelf.FindChild("root/shop"));
        sp_shopTitle0.onChange.Add(new EventDelegate(onChange_sp_shopTitle0));

        sp_shopTitle1 = TranSelf.FindChild("root/Toggle1").GetComponent<UIToggle>();

        ui_shopRecord = new Ui_shopRecord(TranSelf.FindChild("root/ShopRecord"));

        shopBack = TranSelf.FindChild("root/lb_contact").GetComponent<UILabel>();
    }

    /// <summary>
    /// Server time of the last successful record fetch. It starts at 0, so the first switch to the
    /// record tab sends a request whenever server time is above 300.
    /// </summary>
    public int lastflashTime;
    private void onChange_sp_shopTitle0()
    {
        if (sp_shopTitle0.value)
        {
            ui_shop.objSelf.SetActive(true);
            ui_shopRecord.objSelf.SetActive(false);
            ui_shop.SetShop();
        }
        else
        {
            // Records are fetched at most once per 300 seconds. Fetched at 1000, a switch at 1200
            // gives 200, which is not above 300, so the cached payRecord is shown; a switch at
            // 1301 requests again.
            if (GlobalData.Self.ServerTime - lastflashTime > 60 * 5)
            {
                Ui_hall_Wait.Self.Show("请求充值记录...");
                Dictionary<string, string> dict = HttpHelper.Self.GetCommonForm(10001, 5);

                HttpHelper.Self.GetHttpCmd("http://shop.game.example/", "getShopRecord", dict,
                    (_www, tag) =>
                    {
                        try
                        {

                            Ui_hall_Wait.Self.Hide();
                            HttpRetData dt = JsonMapper.ToObject<HttpRetData>(_www.text);
                            if (dt.status == 0)
                            {
                                
                                // The timestamp moves only on status 0, so after a failed or
                                // rejected request the next switch requests again.
                                lastflashTime = GlobalData.Self.ServerTime;
                                GlobalData.Self.payRecord = JsonMapper.ToObject<PayRecord>(dt.data.ToJson());
                                
                            }
                        }
                        catch (System.Exception _ex)
                        {
                            HallMsg.Self.httpSendBug(new BugData() { des = "GetShopRecord ex = " + _ex.Message, id = 9, url = string.Empty, ret = _www.text });
                        }

                        // This runs whether parsing succeeded or not, so on failure the record tab
                        // shows whatever payRecord already held.
                        ui_shop.objSelf.SetActive(false);
                        ui_shopRecord.objSelf.SetActive(true);
                        ui_shopRecord.SetShopRecord();
                    }, false, false);
            }
            else
            {
                ui_shop.objSelf.SetActive(false);
                ui_shopRecord.objSelf.SetActive(true);
                ui_shopRecord.SetShopRecord();
            }
        }

    }

    /// <summary>
    /// Opens the shop and fetches the background text for the contact label only while
    /// shopCoinfig.info is empty; once a fetch stores it, later calls skip the request.
    /// </summary>
    public void SetShow()
    {
        
        if (string.IsNullOrEmpty(GlobalData.Self.shopCoinfig.info))
        {
            // The shop is shown at once while the request is pending. The callback calls Show
            // again, which re-selects the shop tab and rebuilds the list.
            Show();
            //请求背景文字
            Dictionary<string, string> dict = HttpHelper.Self.GetCommonForm(10002, 5);
            HttpHelper.Self.GetHttpCmd("http://shop.game.example/", "getShopbackMsg", dict
                , (_www, tag) =>
                {
               try
               {

                   HttpRetData dt = JsonMapper.ToObject<HttpRetData>(_www.text);
                   if (dt.status == 0)
                   {
                       httpData_common _httpData_common = JsonMapper.ToObject<httpData_common>(dt.data.ToJson());
                       // Caching the text in the shared config is what turns later SetShow calls
                       // into plain Show calls.
                       GlobalData.Self.shopCoinfig.info = _httpData_common.info;

                       shopBack.text = _httpData_common.info;
                   }
                   else
                   {
                       Debug.LogError("getShopbackMsg ret err = " + _www.text);
                   }
               }
               catch (System.Exception _ex)
               {
                   HallMsg.Self.httpSendBug(new BugData() { des = "getShopbackMsg ex = " + _ex.Message, id = 22, url = string.Empty, ret = _www.text });
               }

                    Show();

                }, false, false);

        }
        else
        {
            Show();
        }

    }

    
    /// <summary>
    /// 必须要在 充值前就请求好
    /// </summary>
    public static void AskConfig()
    {
        Dictionary<string, string> dict = HttpHelper.Self.GetCommonForm(10000, 39);
        // A successful response replaces GlobalData.Self.shopCoinfig as a whole, including the
        // item list that SetShop reads. On a non-zero status the previous config stays.
        HttpHelper.Self.GetHttpCmd("http://api.game.example/", "AskConfig", dict, (_www, tag) =>
        {
            try
            {

                HttpRetData dt = JsonMapper.ToObject<HttpRetData>(_www.text);
                if (dt.status == 0)
                {
                    ShopCoinfig _httpData_ShopCoinfig = JsonMapper.ToObject<ShopCoinfig>(dt.data.ToJson());
                    GlobalData.Self.shopCoinfig = _httpData_ShopCoinfig;
                }
                else
                {
                    Debug.LogError("AskConfig ret err = " + _www.text);
                }
            }
            catch (System.Exception _ex)
            {
                HallMsg.Self.httpSendBug(new BugData() { des = "AskConfig ex = " + _ex.Message, id = 22, url = string.Empty, ret = _www.text });
            }

        }, false, false);

    }

    public override void Show()
    {
        base.Show();

        // Setting the toggle and then calling the handler directly makes every Show land on the
        // shop tab with a freshly built list.
        sp_shopTitle0.value = true;
        onChange_sp_shopTitle0();
    }

    public override void Hide()
    {
        base.Hide();
    }

    #endregion

    #region shop

    /// <summary>
    /// Product tab: keeps a pool of row objects cloned from a hidden template and binds them to
    /// shopCoinfig.list.
    /// </summary>
    class Ui_shop
    {
        public GameObject objSelf;
        UIScrollView currScrollView;
        UIGrid currGrid;
        GameObject germObj;

        UILabel lb_details;

        List<Ui_shopItem> ui_shopItemArr = new List<Ui_shopItem>();
        public Ui_shop(Transform trs)
        {
            objSelf = trs.gameObject;
            currScrollView = trs.FindChild("ScrollView").GetComponent<UIScrollView>();
            currGrid = trs.FindChild("ScrollView/Grid").GetComponent<UIGrid>();
            germObj = trs.FindChild("ScrollView/Item").gameObject;
            // The template stays inactive, so only its clones appear in the grid.
            germObj.SetActive(false);
            lb_details = trs.FindChild("lb_details").GetComponent<UILabel>();
        }

        public void SetShop()
        {
			// An agent code of 0 means none is bound, and the hint then depends on
			// inviteData.isExtend; otherwise the bound code is displayed.
			if(GlobalData.Self.AgentCode == 0){
                if(GlobalData.Self.inviteData.isExtend){
                    lb_details.text = "绑定邀请码充值更优惠！";
                }else{
                    lb_details.text = string.Empty;
                }
				
			}else{
				lb_details.text = string.Format("您绑定的邀请码：{0}",GlobalData.Self.AgentCode);
			}

            int mLen = GlobalData.Self.shopCoinfig.list.Count;
            // The pool only grows. With 4 rows pooled and 6 config items, 2 clones are added,
            // named "4" and "5" after the pool size at the moment each is created.
            if (ui_shopItemArr.Count < mLen)
            {
                int addNum = mLen - ui_shopItemArr.Count;
                for (int i = 0; i < addNum; i++)
                {
                    GameObject obj = Object.Instantiate(germObj);
                    obj.name = ui_shopItemArr.Count.ToString();
                    obj.transform.parent = currGrid.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    obj.SetActive(true);
                    ui_shopItemArr.Add(new Ui_shopItem(obj.transform));
                }
            }

            // Rows past the config length are hidden rather than destroyed: with 6 rows pooled and
            // 4 items, rows 4 and 5 get Set(-1, null).
            for (int i = 0; i < ui_shopItemArr.Count; i++)
            {
                if (i < mLen)
                {
                    ui_shopItemArr[i].Set(i, GlobalData.Self.shopCoinfig.list[i]);
                }
                else
                {
                    ui_shopItemArr[i].Set(-1, null);
                }
            }

            // Scroll position and grid layout are recomputed after the rows change.
            currScrollView.ResetPosition();
            currGrid.Reposition();
        }
    }

    /// <summary>
    /// One product row. It keeps the bound item's price and name so the buy button can build the
    /// payment request without going back to the config.
    /// </summary>
    class Ui_shopItem
    {
        public GameObject objSelf;
        UISprite sp_icon;
        UILabel lb_name;
        UILabel lb_Corner;

        GameObject btn_ok;
        UILabel lb_btn;

        /// <summary>
        /// Price copied from item.coin in Set; it is sent as the price string and shown on the
        /// button.
        /// </summary>
        int Coin;
        string Name = string.Empty;

        public Ui_shopItem(Transform trs)
        {
            objSelf = trs.gameObject;
            sp_icon = trs.FindChild("sp_icon").GetComponent<UISprite>();
            lb_name = trs.FindChild("lb_name").GetComponent<UILabel>();
            lb_Corner = trs.FindChild("lb_Corner").GetComponent<UILabel>();
            btn_ok = trs.FindChild("Button").gameObject;
            UIEventListener.Get(btn_ok).onClick = OnClick_btn_ok;
            lb_btn = trs.FindChild("Button/label").GetComponent<UILabel>();
        }
        void OnClick_btn_ok(GameObject go)
        {
            // The bind-agent tip appears once per device. The PlayerPrefs key is written before
            // the tip is shown, so when the tip's callback calls this method again the else branch
            // runs and the purchase proceeds.
            if (GlobalData.Self.AgentCode == 0 && !PlayerPrefs.HasKey("FirstTips") && GlobalData.Self.inviteData.isExtend)
            {
                PlayerPrefs.SetInt("FirstTips", 1);
                Ui_hall_Tip.Self.Show("绑定代理推荐码充值更优惠哦！", 1, (btn) =>
                {
                    Ui_hall_Tip.Self.Hide();
                    OnClick_btn_ok(objSelf);
                });
            }
            else
            {
                // Price and title come from the last Set call, and uid is the current player's id.
                ChongzhiInfo ci = new ChongzhiInfo
                {
                    status = 1,
                    data = new ChongzhiData
                    {
                        payt = "1",
                        price = Coin.ToString(),
                        text = Name,
                        title = Name,
                        uid = GlobalData.Self.MyUID.ToString(),
                        unlockid = "0"
                    }
                };

                string json = JsonMapper.ToJson(ci);
                // The JSON text of ChongzhiInfo, with field names as keys, is passed to the
                // platform API together with the argument 4.
                VelnetraSDK.CallPlatform_API(DataHelpher.Android_ClassName, 4, json);
            }
        }

        /// <summary>
        /// An id of -1 hides the row and ignores item, which is how surplus pooled rows are
        /// disabled.
        /// </summary>
        public void Set(int id, ShopCoinfigItem item)
        {
            if (id == -1)
            {
                objSelf.SetActive(false);
                return;
            }
            Name = item.name;
            Coin = item.coin;
            lb_name.text = item.name;
            sp_icon.spriteName = item.icon;

            lb_Corner.text = item.givCoin;
            // The corner text is shown only when an agent code is bound.
            lb_Corner.gameObject.SetActive(GlobalData.Self.AgentCode != 0);

            lb_btn.text = "¥" + item.coin;
            objSelf.SetActive(true);
        }
    }

    #endregion

    #region shopRecord

    /// <summary>
    /// Record tab: uses the same pooling scheme as Ui_shop, bound to
    /// GlobalData.Self.payRecord.list.
    /// </summary>
    class Ui_shopRecord
    {
        public GameObject objSelf;
        UIScrollView currScrollView;
        UIGrid currGrid;
        GameObject germObj;

        List<Ui_shopRecordItem> ui_shopRecordItem = new List<Ui_shopRecordItem>();
        public Ui_shopRecord(Transform trs)
        {
            objSelf = trs.gameObject;
            currScrollView = trs.FindChild("ScrollView").GetComponent<UIScrollView>();
            currGrid = trs.FindChild("ScrollView/Grid").GetComponent<UIGrid>();
            germObj = trs.FindChild("ScrollView/Item").gameObject;
            germObj.SetActive(false);

            GameObject menu_uid = trs.FindChild("menu/lb_uid").gameObject;
            // The account column header is chosen once, in the constructor, from the value of
            // inviteData.isExtend at that moment.
            if (!GlobalData.Self.inviteData.isExtend)
            {
                menu_uid.SetActive(false);
            }
            else
            {
                menu_uid.SetActive(true);
            }
        }
        public void SetShopRecord()
        {
            int mLen = GlobalData.Self.payRecord.list.Count;
            // Grows the pool to the record count. Extra rows are hidden later with Set(-1, null)
            // and are never destroyed.
            if (ui_shopRecordItem.Count < mLen)
            {
                int addNum = mLen - ui_shopRecordItem.Count;
                for (int i = 0; i < addNum; i++)
                {
                    GameObject obj = Object.Instantiate(germObj);
                    obj.name = ui_shopRecordItem.Count.ToString();
                    obj.transform.parent = currGrid.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    obj.SetActive(true);
                    ui_shopRecordItem.Add(new Ui_shopRecordItem(obj.transform));
                }
            }

            for (int i = 0; i < ui_shopRecordItem.Count; i++)
            {
                if (i < mLen)
                {
                    ui_shopRecordItem[i].Set(i, GlobalData.Self.payRecord.list[i]);
                }
                else
                {
                    ui_shopRecordItem[i].Set(-1, null);
                }
            }

            currScrollView.ResetPosition();
            currGrid.Reposition();
        }
    }
    class Ui_shopRecordItem
    {
        public GameObject objSelf;
        UILabel lb_idx;
        UILabel lb_coin;
        UILabel lb_uid;
        UILabel lb_state;
        UILabel lb_time;
        public Ui_shopRecordItem(Transform trs)
        {
            objSelf = trs.gameObject;
            lb_idx = trs.FindChild("lb_idx").GetComponent<UILabel>();
            lb_coin = trs.FindChild("lb_coin").GetComponent<UILabel>();
            lb_uid = trs.FindChild("lb_uid").GetComponent<UILabel>();
            lb_state = trs.FindChild("lb_state").GetComponent<UILabel>();
            lb_time = trs.FindChild("lb_time").GetComponent<UILabel>();
        }

        public void Set(int id, PayRecordItem payRecordItem)
        {
            if (id == -1)
            {
                objSelf.SetActive(false);
                return;
            }

            lb_idx.text = payRecordItem.ckey;
            lb_coin.text = payRecordItem.val.ToString();
            // Every row shows the same value, payRecord.code, not a field of its own record.
            lb_uid.text = GlobalData.Self.payRecord.code.ToString();
            // State 1 shows the paid text, and any other value shows the pending text.
            lb_state.text = payRecordItem.state == 1 ? "已支付" : "待支付";
            lb_time.text = payRecordItem.dtime.ToString();

            objSelf.SetActive(true);
        }
    }
    #endregion

    /// <summary>
    /// Serialized by LitJson into the payload for the platform payment call, with field names as
    /// JSON keys.
    /// </summary>
    public class ChongzhiInfo
    {
        public int status;
        public ChongzhiData data = new ChongzhiData();
    }
    /// <summary>
    /// All values are strings, so the numeric price and uid are converted with ToString before they
    /// are assigned.
    /// </summary>
    public class ChongzhiData
    {
        public string title = string.Empty;
        public string text = string.Empty;
        public string price = string.Empty;
        public string unlockid = string.Empty;
        public string uid = string.Empty;
        public string payt = string.Empty;
    }
}
