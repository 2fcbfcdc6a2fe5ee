/*
 * Fills share templates with room and player data and passes the result as JSON to the platform
 * bridge with code 6. Most share kinds are sent at once. Kind 3 first shows the game's share view,
 * captures the screen and encodes it as a JPEG at imgPath. The payload is sent only once that file
 * is written. CurrShareData carries the payload across these coroutine steps, and lockShare blocks
 * a new capture until the previous file is saved.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class ShareManage
{

    private bool lockShare = false;

    private string imgPath = string.Empty;

    #region
    private static ShareManage self=null;
    public static ShareData ShareData = new ShareData();
    static ShareDataItem CurrShareData = null;
    public IGameShare CurrGameShare = null;
    public static ShareManage Self { get { if (self == null) { self = new ShareManage(); } return self; } }

    /// <summary>
    /// The screenshot path sits in the app's persistent data folder and stays fixed for the
    /// instance's lifetime.
    /// </summary>
    private ShareManage() {
        imgPath = Application.persistentDataPath + "/shareImg.png";
       
    }

    /// <summary>
    /// idx selects the template in GlobalData.Self.shareData.list, and bfid selects the room whose
    /// details fill the placeholders; a bfid of 0 or an idx of 3 leaves those details as empty
    /// strings.
    /// </summary>
    public static void OnClickShare(int idx, int bfid)
    {
        string gameName = "约战血流成河";
        string roomPwd = string.Empty;
        string maxJu = string.Empty;
        string diJin = string.Empty;
        string payType = string.Empty;
        string rule = string.Empty;
        if (bfid != 0 && idx != 3)
        {
           
            string key = bfid.ToString();
            roomPwd = GlobalData.Self.CurrRoomArr.Bf_RoomDic[key].bfpwd.ToString();
            maxJu = GlobalData.Self.CurrRoomArr.Bf_RoomDic[key].maxju.ToString();
            diJin = GlobalData.Self.CurrRoomArr.Bf_RoomDic[key].dijin.ToString();
            // paytype 0 picks the first fixed label, and any other value picks the second.
            payType= GlobalData.Self.CurrRoomArr.Bf_RoomDic[key].paytype==0?"4人" :"房主";
            rule = string.Format("{0}", GlobalData.Self.CurrRoomArr.Bf_RoomDic[key].rule2);
        }
        CurrShareData = new ShareDataItem();

        CurrShareData.status = 1;

        ShareDataItemData tempdata = new ShareDataItemData();

        // Title placeholders are {0} game name, {1} room password and {2} max rounds. Text,
        // imageUrl and url take ten arguments in a fixed order with 0 at {8}, and text adds the
        // rule at {10}.
        tempdata.title = string.Format(GlobalData.Self.shareData.list[idx].data.title, gameName, roomPwd, maxJu);
        tempdata.text = string.Format(GlobalData.Self.shareData.list[idx].data.text,gameName, roomPwd, maxJu, diJin, payType, GlobalData.Self.MyUID,GlobalData.Self.GameSP,GlobalData.Self.GameQD, 0, GlobalData.Self.ApkID,rule);

        tempdata.imageUrl = string.Format(GlobalData.Self.shareData.list[idx].data.imageUrl, gameName, roomPwd, maxJu, diJin, payType, GlobalData.Self.MyUID,GlobalData.Self.GameSP,GlobalData.Self.GameQD, 0, GlobalData.Self.ApkID);
        
        // For idx 3 the url is the local screenshot path instead of a formatted link; this reads
        // self directly, so Self must have been accessed before.
        tempdata.url = idx==3? self.imgPath :string.Format(GlobalData.Self.shareData.list[idx].data.url, gameName, roomPwd, maxJu, diJin, payType,GlobalData.Self.MyUID,GlobalData.Self.GameSP,GlobalData.Self.GameQD, 0, GlobalData.Self.ApkID);
        tempdata.showtype = GlobalData.Self.shareData.list[idx].data.showtype;
        tempdata.sharetype = GlobalData.Self.shareData.list[idx].data.sharetype;
        CurrShareData.data = tempdata;
        if (idx != 3)
        {
            string json = JsonMapper.ToJson(CurrShareData);
            VelnetraSDK.CallPlatform_API(DataHelpher.Android_ClassName, 6, json);
        }
        else
        {
            self.Share(bfid);
        }
    }

    public void Share(int bfid)
    {
        VelnetraSDK.Self.StartCoroutine(ieShare(bfid));
    }
    /// <summary>
    /// The copy happens after WaitForEndOfFrame so the frame with the share view drawn is complete
    /// before ReadPixels copies the screen; CurrGameShare must be set before this runs.
    /// </summary>
    IEnumerator ieShare(int bfid)
    {
        if (lockShare)
            yield break;
        //打开分享内容
        CurrGameShare.ShowShare(bfid);

        // Set before yielding, so a second call in the same frame returns early.
        lockShare = true;

        yield return new WaitForEndOfFrame();// 本帧结束
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);

        CurrGameShare.HideShare(bfid);

        VelnetraSDK.Self.StartCoroutine(saveJpg(tex, width, height));

    }

    IEnumerator saveJpg(Texture2D tex, int width, int height)
    {
        // The encoder receives a copy of the pixels at quality 20, which is why the texture can be
        // destroyed before encoding finishes.
        JPGEncoder je = new JPGEncoder(tex.GetPixels(), width, height, 20);
        Object.Destroy(tex);
        je.doEncoding();
        // Polls once per frame until the encoder reports done.
        while (!je.isDone)
        {
            yield return 1;
        }
        byte[] imagebytes = je.GetBytes();
        System.IO.File.WriteAllBytes(imgPath, imagebytes);

        // Unlocks only after the file exists, then sends the payload that points at it.
        lockShare = false;
        string json = JsonMapper.ToJson(CurrShareData);

        VelnetraSDK.CallPlatform_API(DataHelpher.Android_ClassName, 6, json);
    }
    #endregion
}
