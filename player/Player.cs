// The Unity player's part (what the engine's player does for a built game): it adds the scene's
// start object to a new object, runs frames, and reads typed commands (README: show, tap, type,
// drag, press, move, release, wait, native, quit), printing what the running code shows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public class Player
{
    public bool RealTime = true;
    public TextWriter Out = Console.Out;
    List<GameObject> listed = new List<GameObject>();

    public void Start()
    {
        new GameObject("SceneRoot").AddComponent<SceneRoot>();
    }

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Player player = new Player();
        player.Start();
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!Engine.QuitRequested)
        {
            string cmd;
            if (lines.TryTake(out cmd))
            {
                if (!player.Command(cmd)) break;
            }
            else if (lines.IsCompleted) break;
            else Engine.Run(1f / Math.Max(1, Application.targetFrameRate));
        }
        Engine.Quit();
        return 0;
    }

    // 执行一条命令; quit 时返回 false
    public bool Command(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        string rest = parts.Length > 1 ? parts[1] : string.Empty;
        try
        {
            switch (parts[0])
            {
                case "show": Show(rest); break;
                case "tap": UICamera.Tap(Resolve(rest)); break;
                case "type":
                    {
                        string[] a = rest.Split(new[] { ' ' }, 2);
                        TypeValue(Resolve(a[0]), a.Length > 1 ? a[1] : string.Empty);
                        break;
                    }
                case "drag":
                    {
                        string[] a = rest.Split(' ');
                        UICamera.Drag(Resolve(a[0]), new Vector2(float.Parse(a[1]), float.Parse(a[2])));
                        break;
                    }
                case "press": UICamera.Press(Resolve(rest)); break;
                case "move":
                    {
                        string[] a = rest.Split(' ');
                        UICamera.Move(Resolve(a[0]), new Vector2(float.Parse(a[1]), float.Parse(a[2])));
                        break;
                    }
                case "release": UICamera.Release(Resolve(rest)); break;
                case "wait": Wait(float.Parse(rest)); break;
                case "native": VelnetraSDK.Self.PlatCallUnity3d_API(rest); break;
                case "quit": return false;
                default: Out.WriteLine("unknown command: " + parts[0]); break;
            }
        }
        catch (Exception ex)
        {
            Out.WriteLine("error: " + ex.Message);
        }
        return true;
    }

    // 滑动条: 值 (0–1) 如拖动滑块到那里; 否则输入框的文字
    static void TypeValue(GameObject go, string text)
    {
        UIProgressBar bar = go.GetComponents<UIProgressBar>().FirstOrDefault();
        if (bar != null) bar.value = float.Parse(text);
        else go.GetComponent<UIInput>().value = text;
    }

    public void Wait(float seconds)
    {
        if (RealTime) Engine.Run(seconds); else Engine.Step(seconds);
    }

    // 列出有控件, 点击处理或网格的活动对象
    public void Show(string under)
    {
        listed.Clear();
        foreach (GameObject root in GameObject.AllRoots.ToList())
        {
            Walk(root.transform, root.name, under);
        }
    }

    void Walk(Transform t, string path, string under)
    {
        if (!t.gameObject.activeSelf) return;
        string value = Describe(t.gameObject);
        if (value != null && (under.Length == 0 || path.StartsWith(under)))
        {
            listed.Add(t.gameObject);
            Out.WriteLine(string.Format("{0} {1} {2}", listed.Count, path, value));
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            Walk(c, path + "/" + c.name, under);
        }
    }

    public static string Describe(GameObject go)
    {
        List<string> vals = new List<string>();
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            if (mb is UILabel) vals.Add("label \"" + ((UILabel)mb).text + "\"");
            else if (mb is UISprite) vals.Add("sprite " + ((UISprite)mb).spriteName);
            else if (mb is UITexture) vals.Add("texture");
            else if (mb is UIToggle) vals.Add("toggle " + (((UIToggle)mb).value ? "on" : "off"));
            else if (mb is UIInput) vals.Add("input \"" + ((UIInput)mb).value + "\"");
            else if (mb is UIProgressBar) vals.Add("slider " + ((UIProgressBar)mb).value);
            else if (mb is UIEventListener || mb.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null) vals.Add("[tap]");
        }
        MeshFilter mf = go.GetComponents<MeshFilter>().FirstOrDefault();
        if (mf != null) vals.Add("mesh " + mf.mesh.name);
        return vals.Count == 0 ? null : string.Join(" ", vals.Distinct());
    }

    // N (上次 show 的编号) 或路径
    public GameObject Resolve(string key)
    {
        int n;
        if (int.TryParse(key, out n)) return listed[n - 1];
        foreach (GameObject root in GameObject.AllRoots.ToList())
        {
            GameObject found = Find(root.transform, root.name, key);
            if (found != null) return found;
        }
        throw new ArgumentException("no object " + key);
    }

    static GameObject Find(Transform t, string path, string key)
    {
        if (!t.gameObject.activeSelf) return null;
        if (path == key) return t.gameObject;
        if (!key.StartsWith(path + "/")) return null;
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject found = Find(t.GetChild(i), path + "/" + t.GetChild(i).name, key);
            if (found != null) return found;
        }
        return null;
    }
}
