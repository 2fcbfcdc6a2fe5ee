/*
 * Keeps payment-success data from the platform plugin in a persisted dictionary and resends each
 * entry to a verification endpoint until the server's answer lets it be dropped. InitDicPayInfo
 * loads the saved entries, subscribes to VelnetraSDK's plugin event and starts the resend
 * coroutine. Each new success message adds an entry keyed by its hash, saves the dictionary and
 * starts the loop again. IOSPayCallBack runs on VelnetraSDK as a single loop guarded by IsRun,
 * posting one entry per pass and waiting 5 s between passes until the dictionary is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class IosPay
{
	//IOS 支付验证url
	static private string IosPayURL = "https://iospay.jalrevex.example/ios/callback.html";
	//是否正在跑数据
	static private bool IsRun = false;
	//当前支付信息
	static private dataIosPay currIosPay = null;
	//初始化 伊斯支付信息
	static public void InitDicPayInfo()
	{
		// Only the first call initializes, so the handler is subscribed once.
		if (currIosPay == null)
		{
			currIosPay = StreamHelper.Self.GetIosPayConfig();
			// Requires VelnetraSDK.Self and StreamHelper.Self to exist already.
			VelnetraSDK.Self.EventCallUnity3d+=new CommonEventsPlatData(EventCallUnity3d);
			StartPayCallBack();
			StartPayCallBack();
		}
	}
	//插件返回unity3d 数据
	static private void EventCallUnity3d(PlatRetData data)
	{
		if(data.type.Equals("1002"))//支付成功
		{
			DoPlatMsg_1002(data.jsonstr);
		}
	}
	//添加数据
	static private void AddPayInfo(string info)
	{
    string tmpmd5 = MessageDate.JalrevexPwdMd5(info);
		// Identical payloads hash to the same key, so a repeated message neither duplicates the
		// entry nor restarts the loop.
		if (!currIosPay.arr.ContainsKey(tmpmd5))
		{
			currIosPay.arr.Add(tmpmd5, new dataIosPayItem
				{
        info = info,
				count = 0
			});
			StreamHelper.Self.SaveIosPayConfig(currIosPay);
			StartPayCallBack();
		}
	}
	//移除Key
	static private void RemovePayInfo(string key)
	{
		if (currIosPay.arr.ContainsKey(key))
		{
			currIosPay.arr.Remove(key);
			StreamHelper.Self.SaveIosPayConfig(currIosPay);
		}
	}
	//开始回调
	static private void StartPayCallBack()
	{
		// Runs on VelnetraSDK's MonoBehaviour because this static class can't host coroutines
		// itself.
		VelnetraSDK.Self.StartCoroutine(IOSPayCallBack());
	}
	//验证
	static private IEnumerator IOSPayCallBack()
	{
		string uid = "0";
		// A start while the loop is running exits at once; the running loop still sees entries
		// added meanwhile, because it rereads the dictionary on each pass.
		if (IsRun)
		{
			yield break;
		}
		IsRun = true;
	    while(currIosPay.arr.Count>0)
		{
			List<string> tlist = new List<string> ();
			tlist.AddRange (currIosPay.arr.Keys);
			// Posts whichever key comes first in the dictionary's enumeration order.
			string tmpkey = tlist [0];
			dataIosPayItem tmpitem = currIosPay.arr [tmpkey];
			WWWForm form = new WWWForm ();
			if(GlobalData.Self.LoginUserInfo!=null)
			{
				uid = GlobalData.Self.LoginUserInfo.uid.ToString();
			}
			form.AddField("uid", uid);
			form.AddField("mach", GlobalData.Self.Mach.ToString());
			form.AddField("area", GlobalData.Self.GameArea.ToString());
			form.AddField("gid", GlobalData.Self.GameID);
			form.AddField("sp", GlobalData.Self.GameSP);
			form.AddField("qd", GlobalData.Self.GameQD);
			form.AddField("apkid", GlobalData.Self.ApkID);
			form.AddField ("payinfo",tmpitem.info);
			form.AddField ("ver","nbf");
			// The hash covers the same values as the form, in the same order, except ver.
			string md5 = uid+GlobalData.Self.Mach.ToString()+GlobalData.Self.GameArea.ToString()+GlobalData.Self.GameID+GlobalData.Self.GameSP+GlobalData.Self.GameQD+GlobalData.Self.ApkID+tmpitem.info;
			form.AddField("chk", MessageDate.JalrevexPwdMd5(md5));
			WWW www = new WWW(IosPayURL, form);
	        yield return www;
			// On a network error the entry stays and is retried after the wait.
			if(string.IsNullOrEmpty(www.error))
			{
				try
				{
					httpIosPayRet tmp = JsonMapper.ToObject<httpIosPayRet>(www.text);
					// An empty ret or "3" keeps the entry for retry; "1" and any unlisted value
					// drop it.
					if(string.IsNullOrEmpty(tmp.ret))
					{}
					else if(tmp.ret.Equals("1"))
					{
						RemovePayInfo(tmpkey);
					}
					else if(tmp.ret.Equals("2"))
					{
						// count changes only in memory and reaches storage when a later add or
						// remove saves the whole config; the sixth "2" makes it 6 and drops the
						// entry.
						tmpitem.count+=1;
						if(tmpitem.count>5)
						{
							RemovePayInfo(tmpkey);
						}
					}
					else if(tmp.ret.Equals("3"))
					{
						
					}
					else
					{
						RemovePayInfo(tmpkey);
					}
				}
				catch
				{
					Debug.LogError("IOSPayCallBack text is err"+www.text);
				}
			}
			yield return new WaitForSeconds(5.0f);
	    }
		IsRun = false;
	}
	//收到支付消息
	static private void DoPlatMsg_1002(string json)
	{
    AddPayInfo(json);
	}
}

public class dataIosPay
{
	public Dictionary<string,dataIosPayItem> arr = new Dictionary<string, dataIosPayItem> ();
}
public class dataIosPayItem
{
  public string info = string.Empty;
	public int count = 0;
  
}
public class httpIosPayRet
{
	public string ret = string.Empty;

}
