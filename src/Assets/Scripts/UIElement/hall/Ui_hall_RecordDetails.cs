/*
 * Per-round details for one room record, shown by Show(roomId), which stores the id in baofangId
 * and rebuilds the list. Seat labels take each player's nick by seat index, and a pool of rows
 * cloned from a hidden template grows to the record's round count. Rows are listed newest first,
 * each with its four seat scores, time and round number. Each row also has a playback button that
 * replays cached data or requests it through HallMsg.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ui_hall_RecordDetails : UIBase {
    /// <summary>
    /// Current record id; rows read it through the singleton when their playback button is clicked.
    /// </summary>
    public int baofangId;

    GameObject germObj;
    UIScrollView currScrollView;
    UIGrid currGrid;
    public UILabel[] playerName;

     List<Ui_RecordDetailsItem> ui_RecordDetailsItemArr = new List<Ui_RecordDetailsItem>();
    #region 单例
    private static Ui_hall_RecordDetails self = null;
    /// <summary>
    /// 仅仅隐藏面板，不卸载资源
    /// </summary>
    public static void StaticHide() {
        if (self != null) {
            self.Hide();
        }
    }
    public static Ui_hall_RecordDetails Self {
        get {
            if (self == null) {
                self = new Ui_hall_RecordDetails();
                self.LoadGame();
            }
            return self;
        }
    }
    #endregion

    protected override void LoadGame() {
        formName = "hall_RecordDetails";
        base.LoadGame();
        UIEventListener.Get(TranSelf.FindChild("root/btn_close").gameObject).onClick = delegate (GameObject go) {
            Hide();
        };

        currScrollView = TranSelf.FindChild("root/ScrollView").GetComponent<UIScrollView>();
        currGrid = TranSelf.FindChild("root/ScrollView/Grid").GetComponent<UIGrid>();
        germObj = TranSelf.FindChild("root/ScrollView/Item").gameObject;
        germObj.SetActive(false);

        playerName = new UILabel[4];
        for (int i = 0; i < 4; i++) {
            playerName[i] = TranSelf.FindChild("root/menu/scoreRoot/lb_player" + i).GetComponent<UILabel>();
        }
    }
    void SetRecordDetails() {
        foreach (var l in GlobalData.Self.CurrRecordArr.arr[baofangId.ToString()].uarr.Values) {
            // site indexes the four seat labels, so it must lie in 0 to 3.
            playerName[l.site].text = l.nick;
        }
        
        // currju is the number of rows to show.
        int count = GlobalData.Self.CurrRecordArr.arr[baofangId.ToString()].currju;//局数
        if (ui_RecordDetailsItemArr.Count < count) {
            for (int i = 0, e = count - ui_RecordDetailsItemArr.Count; i < e; i++) {
                GameObject item = GameObject.Instantiate(germObj);
                item.name = ui_RecordDetailsItemArr.Count.ToString();
                item.transform.parent = currGrid.transform;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                item.SetActive(true);
                ui_RecordDetailsItemArr.Add(new Ui_RecordDetailsItem(item.transform));
            }
        }

        // Row i shows round data at index i of the record; rows at or past count are hidden.
        for(int i = 0;i<ui_RecordDetailsItemArr.Count;i++) {
            if (i < count){
                ui_RecordDetailsItemArr[i].Set(i, GlobalData.Self.CurrRecordArr.arr[baofangId.ToString()]);
            }
            else {
                ui_RecordDetailsItemArr[i].Set(-1 , null);
            }
        }
        currScrollView.ResetPosition();
        currGrid.Reposition();
    }
    public void Show(int roomId) {
        base.Show();
        baofangId = roomId;
        SetRecordDetails();
    }

    public override void Hide() {
        base.Hide();
    }

    class Ui_RecordDetailsItem {
        GameObject objSelf;
        UILabel lb_number;
        UILabel lb_time;
        UILabel[] lb_scoreArr;
        GameObject btn_playback;
        GameObject obj_bg;
        /// <summary>
        /// Index into the record's per-round arrays; -1 until Set is first called with a real id.
        /// </summary>
        int Currid = -1;
        /// <summary>
        /// Round number shown on this row, used as the replay key.
        /// </summary>
        int junumber = -1;
        public Ui_RecordDetailsItem (Transform trs) {
            objSelf = trs.gameObject;
            lb_number = trs.FindChild("lb_number").GetComponent<UILabel>();
            lb_time = trs.FindChild("lb_time").GetComponent<UILabel>();
            obj_bg = trs.FindChild("bg").gameObject;
            lb_scoreArr = new UILabel[4];

            for(int i = 0;i<4;i++){
                lb_scoreArr[i] = trs.FindChild("scoreRoot/lb_player"+i).GetComponent<UILabel>();
            }
            btn_playback = trs.FindChild("btn_playback").gameObject;
            UIEventListener.Get(btn_playback).onClick = OnClick_btn_playback;
        }
        void OnClick_btn_playback(GameObject go) {
            string bf = Ui_hall_RecordDetails.self.baofangId.ToString();
            // The playback id is read here but only the server request below uses it.
            int zhanjiId = GlobalData.Self.CurrRecordArr.arr[bf].zhanjiId[Currid];
            // Cached rounds replay locally; otherwise the server is asked for this round's
            // playback.
            if (GlobalData.Self.CurrRecordArr.arr[bf].replayData.ContainsKey(junumber)) {
                VelnetraSDK.Self.CurrGameReplay.Replayer(bf, junumber);
            }else {
                HallMsg.Self.GetPlayBack(bf, zhanjiId, junumber);
            }
        }
        public void Set(int id, BF_Record record) {
            if (id == -1) {
                objSelf.SetActive(false);
                return;
            }
            for (int i = 0; i < 4; i++) {
                lb_scoreArr[i].text = record.jifen[id][i].ToString();
            }
            Currid = id;
            // Rows count rounds down from the latest: with currju 5, ids 0 to 4 show rounds 5, 4,
            // 3, 2 and 1.
            junumber = record.currju - id;
            lb_time.text = GlobalData.Self.ConvertIntToDateTime(record.jutime[id]).ToString("HH:mm");
            lb_number.text = string.Format("第{0}局", record.currju - id);
            // Odd rows show the background and even rows hide it, striping the list.
            if (id % 2 == 0) {
                obj_bg.SetActive(false);
            }
            else {
                obj_bg.SetActive(true);
            }
            objSelf.SetActive(true);
        }
    }
}
