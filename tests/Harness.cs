// Test helper: one servers' stand-in in this process for all tests, and a fresh client per test
// (engine reset, the project's statics reset, a new data folder), driven through the player's commands.
extern alias server;
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using ServerHost = server::ServerHost;
using ServerMain = server::ServerMain;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    static ServerHost server;

    public static ServerHost Server
    {
        get
        {
            if (server == null)
            {
                server = ServerMain.Start(0, 0, 0);
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.HttpPort);
                Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + server.HttpsPort);   // 证书: tests.runsettings 的 SSL_CERT_FILE
            }
            return server;
        }
    }

    // 启动客户端 (新数据目录, 或沿用 dataDir), 跑 seconds 秒
    public static Player StartClient(string dataDir = null, float seconds = 3)
    {
        ServerHost s = Server;
        Engine.Reset();
        ResetStatics();
        Environment.SetEnvironmentVariable("XUELCH_DATA", dataDir ?? Path.Combine(Path.GetTempPath(), "xuelch-" + Guid.NewGuid().ToString("N")));
        Player player = new Player { RealTime = false, Out = new StringWriter() };
        player.Start();
        WaitFor(() => false, seconds);
        return player;
    }

    public const float Net = 60;   // 帧时间跑得比真实时间快: 等网络的上限放宽

    // 新客户端 (或沿用 dataDir 的) 以游客登录到大厅, 等到建房选项 (3_30)
    public static Player Visitor(string dataDir = null)
    {
        Player p = StartClient(dataDir);
        p.Until("btn_Visitors", "", Net);
        p.Do("tap UIRoot/hall_Login(Clone)/root/agreement/Toggle", "tap UIRoot/hall_Login(Clone)/root/btn_Visitors");
        p.Until("userInfo/nick", "", Net);
        WaitFor(() => GlobalData.Self.CurrBFConfig != null, Net);
        return p;
    }

    // 游客以建房界面的默认选项 (4局, 漂1) 或另外点了 options 建房, 进房到选座
    public static Player InRoom(string dataDir = null, params string[] options)
    {
        Player p = Visitor(dataDir);
        p.Do("tap UIRoot/hall_Main(Clone)/root/btnCreate", "wait 0.5");
        p.Do(options);
        p.Do("tap UIRoot/hall_CreateRoom(Clone)/root/btn_ok");
        p.Until("xuelch_Indesk(Clone)/root/sp_site0", "", Net);
        return p;
    }

    // 执行命令并返回输出
    public static string Do(this Player player, params string[] commands)
    {
        StringWriter sw = new StringWriter();
        player.Out = sw;
        foreach (string c in commands) player.Command(c);
        return sw.ToString();
    }

    // 跑帧直到 show 的输出含 text, 返回该输出
    public static string Until(this Player player, string text, string under = "", float seconds = 10)
    {
        string shown = null;
        WaitFor(() => (shown = player.Do("show " + under)).Contains(text), seconds);
        return shown;
    }

    // 命令的输出加上其间控制台的输出 (安卓替身的调用, 服务器替身的短信验证码, 引擎打印的异常); until: 等到它出现
    public static string Console(Func<string> action, string until = null)
    {
        TextWriter console = System.Console.Out, error = System.Console.Error;
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        System.Console.SetError(output);
        try
        {
            string shown = action();
            if (until != null) WaitFor(() => output.ToString().Contains(until), Net);
            return shown + output;
        }
        finally
        {
            System.Console.SetOut(console);
            System.Console.SetError(error);
        }
    }

    // 等到条件成立 (最多 seconds 秒); HTTP 请求在途时帧按真实时间跑 (HttpHelper 等 5 秒帧时间就放弃)
    public static bool WaitFor(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; t < seconds && !done(); t += 0.1f)
        {
            Engine.Step(0.1f);
            System.Threading.Thread.Sleep(HttpPending() ? 100 : 5);
        }
        return done();
    }

    static readonly FieldInfo httpTasks = typeof(HttpHelper).GetField("currTask", BindingFlags.NonPublic | BindingFlags.Instance);

    static bool HttpPending()
    {
        return HttpHelper.Self != null && ((System.Collections.IList)httpTasks.GetValue(HttpHelper.Self)).Count > 0;
    }

    static void ResetStatics()
    {
        foreach (Type t in typeof(GlobalData).Assembly.GetTypes())
        {
            if (t.ContainsGenericParameters) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
            }
            // 静态构造函数再跑一次 (TypeInitializer.Invoke 对已初始化的类型什么都不做)
            if (t.TypeInitializer != null) ((Action)Activator.CreateInstance(typeof(Action), null, t.TypeInitializer.MethodHandle.GetFunctionPointer()))();
        }
    }
}
