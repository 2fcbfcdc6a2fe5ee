/*
 * Runs queued HTTP requests through Unity's WWW, starting at most one per frame and tracking up to
 * five at a time. Callers queue work with GetHttpRes (plain GET) or GetHttpCmd (form POST), each
 * wrapped in a downTask. Update turns a queued task into an HttpDownRun, which starts the request,
 * then polls it every frame. On completion it invokes the callback, and it reports callback
 * exceptions or 5-second stalls through HallMsg. GetCommonForm builds the shared signed field set
 * that callers pass to GetHttpCmd. Self is assigned in Awake, so it is null before this component
 * wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void onHttpDownload(WWW www, string tag);
public class HttpHelper : MonoBehaviour
{
  /// <summary>
  /// Cap on tracked requests; tasks flagged isbug are never tracked and so never count toward it.
  /// </summary>
  private int cnMaxTask = 5;
  private Queue<downTask> waitTask = new Queue<downTask>();
  private List<HttpDownRun> currTask = new List<HttpDownRun>();

  private static HttpHelper self = null;
  public static HttpHelper Self
  {
    get { return self; }
  }

  public void GetHttpRes(string url, string tag, onHttpDownload onload)
  {
    waitTask.Enqueue(new downTask(url, tag, onload));
  }

  /// <summary>
  /// Nothing starts here; Update dequeues the task on a later frame. isbug makes it
  /// fire-and-forget, and nRemove makes a timed-out request call back with a null WWW and be
  /// dropped.
  /// </summary>
  public void GetHttpCmd(string url, string tag, Dictionary<string, string> form, onHttpDownload onload, bool isbug = false, bool nRemove = false)
  {
    waitTask.Enqueue(new downTask(url, tag, form, onload, isbug, nRemove));
  }
  void Awake()
  {
    self = this;
  }

  // Update is called once per frame
  void Update()
  {
    if (currTask.Count < cnMaxTask)
    {
      if (waitTask.Count > 0)
      {
        downTask tmpTask = waitTask.Dequeue();
        // Fire-and-forget: it is never added to currTask, so its onload never runs and it gets
        // neither timeout nor error reporting.
        if (tmpTask.isbug)
        {
          new HttpDownRun(tmpTask);
        }
        else
        {
          currTask.Insert(0, new HttpDownRun(tmpTask));
        }

      }
    }
    // Walks backwards so RemoveAt(i) only shifts entries that were already visited.
    for (var i = currTask.Count - 1; i > -1; i--)
    {
      if (currTask[i].www.isDone)
      {
        // A callback exception is reported with the GET-style url and the response text; the task
        // is removed either way.
        try
        {
          currTask[i].task.onload(currTask[i].www, currTask[i].task.tag);
        }
        catch
        {
          HallMsg.Self.httpSendBug(new BugData
          {
            des = "deal http cmd err",
            id = (int)hallMsgInfo.HallMsg_SendBug_httperror,
            url = currTask[i].task.url_get,
            ret = currTask[i].www.text
          });
        }
        currTask.RemoveAt(i);
      }
      else
      {
        if (!(currTask[i].task.outtime))
        {
          // Timeout is frame time summed from the first frame the task is polled; at 30 fps that
          // is about 150 polls before the 5 s mark.
          currTask[i].task.starttime += Time.deltaTime;
          if (currTask[i].task.starttime > 5.0f)
          {
            currTask[i].task.outtime = true;
            HallMsg.Self.httpSendBug(new BugData
            {
              des = "http cmd out time 5s no return",
              id = (int)hallMsgInfo.HallMsg_SendBug_httpouttime,
              url = currTask[i].task.url_get,
              ret = string.Empty
            });
            // Without needRemove the task stays tracked, and its onload still runs with the real
            // response if one arrives; outtime keeps the report from repeating.
            if (currTask[i].task.needRemove)
            {
              try
              {
                // The callback has to cope with a null WWW here; anything it throws is swallowed.
                currTask[i].task.onload(null, currTask[i].task.tag);
              }
              catch
              {

              }
              currTask.RemoveAt(i);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// chk hashes com, task, mach, area, gid, sp, qd, apkid and tnow, concatenated in that order, so
  /// uid and VersionCode are sent but not covered by it. tnow and the hashed time come from one
  /// ServerTime read, so they match.
  /// </summary>
  public Dictionary<string, string> GetCommonForm(int com, int task)
  {
    Dictionary<string, string> form = new Dictionary<string, string>();
    string tmp_time = GlobalData.Self.ServerTime.ToString();
    form.Add("com", com.ToString());
    form.Add("task", task.ToString());
    if (GlobalData.Self.MyUID != 0)
    {
      form.Add("uid", GlobalData.Self.MyUID.ToString());
    }
    form.Add("mach", GlobalData.Self.Mach.ToString());
    form.Add("area", GlobalData.Self.GameArea.ToString());
    form.Add("gid", GlobalData.Self.GameID);
    form.Add("sp", GlobalData.Self.GameSP);
    form.Add("qd", GlobalData.Self.GameQD);
    form.Add("apkid", GlobalData.Self.ApkID);
    form.Add("tnow", tmp_time);
    form.Add("VersionCode", GlobalData.Self.VersionCode);
    string tmp = com.ToString() + task.ToString() + GlobalData.Self.Mach.ToString() + GlobalData.Self.GameArea.ToString() + GlobalData.Self.GameID + GlobalData.Self.GameSP + GlobalData.Self.GameQD + GlobalData.Self.ApkID + tmp_time.ToString();
    form.Add("chk", MessageDate.JalrevexPwdMd5(tmp));
    return form;
  }
}
/// <summary>
/// Constructing it starts the request: a GET when task.form is null, otherwise a POST of the form.
/// </summary>
public class HttpDownRun
{
  public WWW www;
  public downTask task;
  public HttpDownRun(downTask task)
  {
    this.task = task;
    if (task.form == null)
    {
      www = new WWW(task.url);
    }
    else
    {
      www = new WWW(task.url, task.form);
    }
  }
}
public class downTask
{
  public float starttime;
  public bool outtime;
  public WWWForm form;
  public string url;
  public string tag;
  /// <summary>
  /// Stays empty for the plain constructor; the form constructor fills it with a readable GET-style
  /// copy used only in bug reports.
  /// </summary>
  public string url_get = string.Empty;
  public onHttpDownload onload;
  public bool isbug;
  public bool needRemove;
  public downTask(string url, string tag, onHttpDownload onload)
  {
    this.url = url;
    this.tag = tag;
    this.onload = onload;
  }
  public downTask(string url, string tag, Dictionary<string, string> dic, onHttpDownload onload, bool bug = false, bool nRemove = false)
  {
    isbug = bug;
    needRemove = nRemove;
    this.url = url;
    this.tag = tag;
    this.onload = onload;
    this.form = new WWWForm();
    string query = string.Empty;
    foreach (KeyValuePair<string, string> field in dic)
    {
      this.form.AddField(field.Key, field.Value);
      // Values aren't URL-escaped and a trailing & remains: {a=1, b=2} gives url?a=1&b=2&.
      query += field.Key + "=" + field.Value + "&";
    }
    url_get = url + "?" + query;
  }
}
