/*
 * History panel listing the player's room records from GlobalData.Self.CurrRecordArr. Each Show
 * sorts the records and fills a pool of row objects cloned from a hidden template. The pool only
 * grows, and rows beyond the record count are hidden. Each row shows the time, the host and up to
 * four players' scores, and opens details either from cached data or by requesting them through
 * HallMsg.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ui_hall_Record : UIBase
{
    GameObject germObj;
    UIScrollView currScrollView;
    UIGrid currGrid;

    /// <summary>
    /// Row pool; each clone is named by the index it takes in this list.
    /// </summary>
    List<Ui_recordItem> ui_recordItemArr = new List<Ui_recordItem>();

    #region 单例
    private static Ui_hall_Record self = null;
    /// <summary>
    /// 仅仅隐藏面板，不卸载资源
    /// </summary>
    public static void StaticHide()
    {
        if (self != null)
        {
            self.Hide();
        }
    }
    public static Ui_hall_Record Self
    {
        get
        {
            if (self == null)
            {
                self = new Ui_hall_Record();
                self.LoadGame();
            }
            return self;
        }
    }
    #endregion

    protected override void LoadGame()
    {
        formName = "hall_Record";
        base.LoadGame();
        UIEventListener.Get(TranSelf.FindChild("root/btn_close").gameObject).onClick = delegate(GameObject go) {
            Hide();
        };

        currScrollView = TranSelf.FindChild("root/ScrollView").GetComponent<UIScrollView>();
        currGrid = TranSelf.FindChild("root/ScrollView/Grid").GetComponent<UIGrid>();
        germObj = TranSelf.FindChild("root/ScrollView/Item").gameObject;
        germObj.SetActive(false);
    }
    void SetRecord()
    {
        GlobalData.Self.CurrRecordArr.Sort();
        int count = GlobalData.Self.CurrRecordArr.arr.Count;
        if (ui_recordItemArr.Count < count)
        {
            // Only the shortfall is cloned: with 3 rows and 5 records, two clones named "3" and
            // "4" are added.
            for(int i = 0,e = count - ui_recordItemArr.Count;i<e;i++){
                GameObject item = GameObject.Instantiate(germObj);
                item.name = ui_recordItemArr.Count.ToString();
                item.transform.parent = currGrid.transform;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                item.SetActive(true);
                ui_recordItemArr.Add(new Ui_recordItem(item.transform));
            }
        }
        int j = 0;
        // Rows are filled in the order arr.Values enumerates, with j counting the rows used.
        foreach(var l in GlobalData.Self.CurrRecordArr.arr.Values){
            ui_recordItemArr[j].Set(j,l);
            j++;
        }
        // Leftover rows from a longer earlier list are hidden, not destroyed.
        for (int i = j; i < ui_recordItemArr.Count;i++){
            ui_recordItemArr[i].Set(-1, null);
        }
        // The scroll view and grid are reset after rows change visibility so the list is laid out
        // again from the top.
        currScrollView.ResetPosition();
        currGrid.Reposition();
    }

    public override void Show(){
        base.Show();
        SetRecord();
    }
    public override void Hide()
    {
        base.Hide();
    }

	class Ui_recordItem 
	{
		GameObject objSelf;
		UILabel lb_time;
		UILabel lb_roomOwner;
		UILabel[] lb_nickArr = new UILabel[4];
        UILabel[] lb_score = new UILabel[4];
		GameObject btn_details;
        GameObject btn_Share;
        /// <summary>
        /// Record id shown by this row; the details button uses it as the string key into
        /// CurrRecordArr.arr, and sharing passes it as is.
        /// </summary>
        int bf_id;
        public Ui_recordItem (Transform trs) {
			objSelf = trs.gameObject;
			lb_time = trs.FindChild ("RoomInfo/lb_time").GetComponent<UILabel> ();
			lb_roomOwner = trs.FindChild ("RoomInfo/lb_roomOwner").GetComponent<UILabel> ();
			btn_details = trs.FindChild("btn_Details").gameObject;
            UIEventListener.Get(btn_details).onClick = OnClick_btn_details;

            btn_Share = trs.FindChild("btn_Share").gameObject;
            UIEventListener.Get(btn_Share).onClick = OnClick_btn_Share;

            for (int i = 0; i < lb_nickArr.Length; i++) {
                lb_nickArr[i] = trs.FindChild("RecDetails/player"+i+"/name").GetComponent<UILabel>();
                lb_score[i] = trs.FindChild("RecDetails/player" + i + "/score").GetComponent<UILabel>();
            }
        }
        void OnClick_btn_details(GameObject go){
            // Non-empty per-round scores mean the details are already loaded and can be shown at
            // once; otherwise they are requested first.
            if(GlobalData.Self.CurrRecordArr.arr[bf_id.ToString()].jifen.Count > 0){
                Ui_hall_RecordDetails.Self.Show(bf_id);
            }else{
                HallMsg.Self.GetRecordDetails(bf_id);
            }
        }
        void OnClick_btn_Share(GameObject go) {
            ShareManage.OnClickShare(3, bf_id);
        }
        public void Set(int id, BF_Record bf_Record) {
			// An id of -1 hides the row; the record argument is not read in that case.
			if (id == -1) {
				objSelf.SetActive (false);
				return;
			}
            objSelf.SetActive(true);
            bf_id = bf_Record.bfid;
            lb_time.text = GlobalData.Self.ConvertIntToDateTime(bf_Record.btime).ToString("yyyy-MM-dd HH:mm:ss");
			lb_roomOwner.text = bf_Record.hostnick + "创建的房间";
			int index = 0;
			foreach (var l in bf_Record.uarr.Values) {
                // Only four name and score slots exist, so filling stops after the fourth player.
                if (index > 3)
                {
                    return;
                }
                lb_nickArr[index].text = l.nick;
                lb_score[index].text = l.jifen.ToString();
				index++;
			}

		}
	}
}
