// Part of the stand-in for the game's servers: the HTTP API hosts (*.example), reached through http_proxy (and the
// https ones through HttpsFront).
// Requests come in absolute form; a command is told by host plus the com/task form fields. Replies are
// JSON as the client's classes read them: HttpRetData {status, data, msg} (the update host answers
// HttpUpdateRet bare). The voice channel's host (yunva.example) is VoiceChannel's.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;

public class HttpFront
{
    public int Port;
    HttpListener listener;
    ServerHost host;
    Hall hall;
    static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public HttpFront(ServerHost host, int port)
    {
        this.host = host;
        hall = host.Hall;
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        try
        {
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://+:{0}/", port));
            listener.Start();
        }
        catch (HttpListenerException)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
            listener.Start();
        }
        new Thread(Loop) { IsBackground = true, Name = "http" }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    void Loop()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (HttpListenerException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (InvalidOperationException)
            {
                return;
            }
            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                Console.WriteLine("server: http {0} failed: {1}", context.Request.Url, e);
                context.Response.Abort();
            }
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        NameValueCollection form = HttpUtility.ParseQueryString(body);
        object reply;
        if (request.Url.Host == VoiceChannel.Host)
        {
            reply = host.Voice.Answer(request.Url.AbsolutePath, form);
        }
        else
        {
            lock (hall.Sync)
            {
                reply = Answer(request.Url.Host, form, request.RemoteEndPoint.Address.MapToIPv4().ToString());
            }
        }
        HttpListenerResponse response = context.Response;
        byte[] bytes;
        if (reply == null)
        {
            Console.WriteLine("server: http no answer for {0} com={1} task={2}", request.Url, form["com"], form["task"]);
            response.StatusCode = 404;
            bytes = Encoding.UTF8.GetBytes("not found");
        }
        else if (reply is byte[])
        {
            bytes = (byte[])reply;      // a file of the voice channel
        }
        else
        {
            response.ContentType = "application/json; charset=utf-8";
            bytes = JsonSerializer.SerializeToUtf8Bytes(reply, jsonOptions);
        }
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    static int ToInt(string text)
    {
        int value;
        int.TryParse(text, out value);
        return value;
    }

    static object Ok(object data)
    {
        return new { status = 0, data = data, msg = string.Empty };
    }

    static object Error(string msg)
    {
        return new { status = 1, msg = msg };
    }

    object Answer(string hostName, NameValueCollection form, string callerIp)
    {
        if (hostName == "up2016.jalrevex.example")
        {
            return Update(form);
        }
        User u = hall.FindUser(ToInt(form["uid"]));
        if (hostName == "iospay.jalrevex.example")
        {
            return host.Billing.Check(u, form);
        }
        switch (hostName + " " + form["com"] + "/" + form["task"])
        {
            case "api.gamehall.example 10000/2":
            case "api.gamehall.example 10000/3":   // WeChat (the Android shell's call): uname the WeChat nick, uuid the openid
                return Visitor(form);
            case "api.example 10000/38":
                return Ok(new { gid = ToInt(form["gid"]), list = new[] { new { machid = 1, gip = GlobalData.Self.IpToInt("127.0.0.1"), gport = host.GamePort } } });
            case "api.game.example 10000/39":
                return Ok(new
                {
                    info = string.Empty,   // empty: the shop then asks 10002/5 for its contact text
                    list = new[]
                    {
                        new { coin = 10, name = "10张房卡", givCoin = "0", icon = "fk_1" },
                        new { coin = 30, name = "30张房卡", givCoin = "3", icon = "fk_2" },
                        new { coin = 60, name = "60张房卡", givCoin = "8", icon = "fk_3" }
                    }
                });
            case "shop.game.example 10002/5":
                return Ok(new { info = "购买房卡请联系客服" });
            case "shop.game.example 10001/5":
                return u == null ? Error("用户不存在") : Ok(new { code = 0, list = u.Purchases });    // PayRecord: what the billing saw paid
            case "games.example 10002/1":
                return Ok(new { list = new[] { new { id = 1, apkid = ToInt(form["apkid"]), cont = "欢迎来到约战血流成河！", time = Hall.Now } } });
            case "bug.example 10001/1":
                Console.WriteLine("server: bug {0}", form["bug"]);
                return Ok(new { });
            case "bug.example 10001/2":
                return Ok(new { ip = callerIp });
            case "bf.example 10001/2":
                return SetAgent(u, form);
            case "bf.example 10001/3":
                return Records(u);
            case "bf.example 10001/4":
                return RecordDetails(ToInt(form["bfid"]));
            case "bf.example 10001/8":
                return PlayBack(ToInt(form["bfid"]), ToInt(form["zjid"]));
            case "bf.example 10001/10":
                return u == null ? Error("用户不存在") : Ok(new { tel = u.Tel });
            case "bf.example 10001/6":
                return SendSms(u, form["tel"]);
            case "bf.example 10001/7":
                return VerifySms(u, form["tel"], form["code"]);
            case "bf.example 10002/2":
                Console.WriteLine("server: feedback from {0}: tel {1}: {2}", form["uid"], form["tel"], form["cont"]);
                return Ok(new { });
            case "bf.example 10002/6":
                return Ok(new { list = new Dictionary<string, object> { { "1", new { url = "http://img.example/invite.png" } }, { "2", new { url = "http://img.example/phone.png" } } } });
            case "bf.example 10002/8":
                return Ok(new { extend = 1, mobile = 1 });
        }
        return null;
    }

    // update check: 0 up to date, 1 below the minimum (must update), 2 a newer version that may be skipped
    object Update(NameValueCollection form)
    {
        int vercode = ToInt(form["vercode"]);
        return new
        {
            upstate = vercode < host.MinVersion ? 1 : vercode >= host.NewestVersion ? 0 : 2,
            url = "http://up2016.jalrevex.example/xuelch.apk",
            md5code = string.Empty,
            des = "发现新版本|修正了一些问题",
            title = "新版本"
        };
    }

    // visitor or WeChat registration: uname, pwd, lqd, uuid, thead, tsex -> LocalUserInfo
    object Visitor(NameValueCollection form)
    {
        User u = hall.Register(form["uuid"] ?? string.Empty, form["pwd"] ?? string.Empty, form["uname"], form["thead"] ?? string.Empty, form["tsex"]);
        return Ok(new
        {
            uid = u.Uid,
            nick = u.Nick,
            thead = u.Thead,
            tsex = u.Sex.ToString(),
            type = 0,
            userid = u.UserId,
            pwd = u.Pwd,
            sp = "1",
            token = u.Token.ToString()
        });
    }

    object SetAgent(User u, NameValueCollection form)
    {
        int code = ToInt(form["code"]);
        if (u == null || code == u.Uid || hall.FindUser(code) == null)     // a code is another user's id (the agent's)
        {
            return Error("邀请码不存在");
        }
        u.AgentCode = code;
        return Ok(new { code = code });
    }

    // BF_Record_list: the finished rooms where the user had a seat
    object Records(User u)
    {
        if (u == null)
        {
            return Error("用户不存在");
        }
        Dictionary<string, object> arr = new Dictionary<string, object>();
        foreach (Room room in hall.Rooms)
        {
            if (!room.Closed || room.Hands.Count == 0 || !room.IsSeated(u.Uid))
            {
                continue;
            }
            Dictionary<string, object> uarr = new Dictionary<string, object>();
            foreach (Player p in room.Seats)
            {
                uarr.Add(p.Uid.ToString(), new { uid = p.Uid, nick = p.Nick, thead = p.Thead, tsex = p.Sex.ToString(), site = p.Site, jifen = p.Score });
            }
            arr.Add(room.Id.ToString(), new
            {
                bfid = room.Id,
                bfidx = room.Index,
                bfpwd = room.Password,
                dijin = room.Dijin,
                paytype = room.PayType,
                rule1 = room.Rule1,
                rule2 = room.Rule2,
                host = room.HostUid,
                hostnick = room.HostNick,
                btime = room.CreateTime,
                currju = room.Hands.Count,
                uarr = uarr
            });
        }
        return Ok(new { arr = arr });
    }

    // Http_BF_RecordDetails: every hand's score of every seat
    object RecordDetails(int bfid)
    {
        Room room = hall.FindRoom(bfid);
        if (room == null || !room.Closed)
        {
            return Error("没有这个战绩");
        }
        List<object> darr = new List<object>();
        for (int h = 0; h < room.Hands.Count; h++)
        {
            HandResult hand = room.Hands[h];
            for (int i = 0; i < 4; i++)
            {
                darr.Add(new { uid = room.Seats[i].Uid, jifen = hand.Scores[i], currju = h + 1, deskt1 = hand.Time, zjid = hand.Zjid });
            }
        }
        return Ok(new { bfid = bfid, darr = darr });
    }

    // httpReplayInfo: the hand's replay blob, hex
    object PlayBack(int bfid, int zjid)
    {
        int currju;
        byte[] blob = Replays.Get(bfid, zjid, out currju);
        if (blob == null)
        {
            return Error("没有这一局的回放");
        }
        return Ok(new { bfid = bfid, currju = currju, replay = Convert.ToHexStringLower(blob) });
    }

    // a code for the phone: printed where an SMS would go
    object SendSms(User u, string tel)
    {
        if (u == null || string.IsNullOrEmpty(tel))
        {
            return Error("请输入手机号");
        }
        u.SmsTel = tel;
        u.SmsCode = Random.Shared.Next(1000, 10000).ToString();
        Console.WriteLine("sms {0} {1}", tel, u.SmsCode);
        return Ok(new { });
    }

    object VerifySms(User u, string tel, string code)
    {
        if (u == null || u.SmsCode == null || tel != u.SmsTel || code != u.SmsCode)
        {
            return Error("验证码错误");
        }
        u.Tel = tel;
        u.SmsCode = null;
        return Ok(new { tel = tel });
    }
}
