using System;
using System.IO;
using LitJson;
using UnityEngine;
using Xunit;

// GlobalData's conversions, StreamHelper's saved user and JPGEncoder, as the client uses them
public class CoreTests
{
    static void NewDataFolder()
    {
        Environment.SetEnvironmentVariable("XUELCH_DATA", Path.Combine(Path.GetTempPath(), "xuelch-" + Guid.NewGuid().ToString("N")));
    }

    // ask_server_config: the server sends IpToInt(ip) as gip; the client reads it back (answer, and saved config at the next start)
    // (the last octet lands in the high byte: 200 makes the int negative)
    [Fact]
    public void GameServerAddressComesBackFromServerConfig()
    {
        string ip = "127.0.1.200";
        NewDataFolder();
        string answer = "{\"status\":0,\"msg\":\"\",\"data\":{\"gid\":3075,\"list\":[{\"machid\":1,\"gip\":" + GlobalData.Self.IpToInt(ip) + ",\"gport\":18090}]}}";
        HttpRetData ret = JsonMapper.ToObject<HttpRetData>(answer);
        httpServerConfig sc = JsonMapper.ToObject<httpServerConfig>(ret.data.ToJson());
        Assert.Equal(ip, GlobalData.Self.IntToIpServerOnly(sc.list[0].gip));
        StreamHelper.Self.SaveLocalServerConfig(sc);
        httpServerConfig saved = StreamHelper.Self.GetLocalServerConfig();
        Assert.Equal(ip, GlobalData.Self.IntToIpServerOnly(saved.list[0].gip));
        Assert.Equal(18090, saved.list[0].gport);
    }

    // getPlayBack: the hex replay (either case) turns back into the blob ReplayMessge reads field by field
    [Fact]
    public void ReplayHexComesBackAsTheBlob()
    {
        MessageDate m = new MessageDate();
        m.InitMessageHead(1, 1, 64, 0, 0);
        m.WriteDate(1700000000L);
        m.WriteDate((short)0);
        m.WriteDate((sbyte)1);
        m.WriteDate((sbyte)8);
        foreach (sbyte d in new sbyte[] { 3, 6, -1, 0 }) m.WriteDate(d);
        m.WriteDate(-123456);
        m.WriteDate((byte)0xFF);
        byte[] blob = new byte[m.MessageSize];
        m.ReadDate(ref blob);

        foreach (string hex in new[] { Convert.ToHexStringLower(blob), Convert.ToHexString(blob) })
        {
            byte[] bytes = GlobalData.Self.ConverString16ToBytes(hex);
            Assert.Equal(blob, bytes);
            MessageDate data = new MessageDate();
            data.InitMessageHead(1, 1, 4096, 0, 0);
            data.WriteDate(bytes);
            Assert.Equal(1700000000L, data.ReadInt64());
            Assert.Equal(0, data.ReadInt16());
            Assert.Equal(new sbyte[] { 1, 8, 3, 6, -1, 0 }, new[] { data.ReadSByte(), data.ReadSByte(), data.ReadSByte(), data.ReadSByte(), data.ReadSByte(), data.ReadSByte() });
            Assert.Equal(-123456, data.ReadInt32());
            Assert.Equal(255, data.ReadByte());
        }
    }

    // login saves the user, the next start's auto-login reads it, logout (and the Windows start) clears it
    [Fact]
    public void SavedUserIsReadForAutoLoginUntilCleared()
    {
        NewDataFolder();
        Assert.Null(StreamHelper.Self.GetLocalUserInfo());
        StreamHelper.Self.ClearUserInfo();      // nothing saved yet: no error
        StreamHelper.Self.SaveUserInfo(new LocalUserInfo { uid = 100023, nick = "玩家\"一\"", thead = "http://img.example/h.png", tsex = "1", type = 1, userid = "wx_abc", pwd = "p w", token = "987" });
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "userInfo.json")));

        LocalUserInfo info = StreamHelper.Self.GetLocalUserInfo();
        Assert.Equal(new object[] { 100023, "玩家\"一\"", "http://img.example/h.png", "1", 1, "wx_abc", "p w", "1", "987" },
            new object[] { info.uid, info.nick, info.thead, info.tsex, info.type, info.userid, info.pwd, info.sp, info.token });
        StreamHelper.Self.ClearUserInfo();
        Assert.Null(StreamHelper.Self.GetLocalUserInfo());
    }

    // ShareManage.saveJpg: the screenshot's pixels (quality 20) make a well-formed baseline JPEG of that size
    // (a size that does not fill whole 8x8 blocks)
    [Fact]
    public void ScreenshotEncodesToBaselineJpegOfItsSize()
    {
        int width = 37, height = 21;
        System.Random random = new System.Random(width);
        Color[] pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble(), 1f);
        JPGEncoder je = new JPGEncoder(pixels, width, height, 20);
        je.doEncoding();
        Assert.True(je.isDone);
        byte[] b = je.GetBytes();

        Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { b[0], b[1] });                       // SOI
        Assert.Equal(new byte[] { 0xFF, 0xD9 }, new[] { b[b.Length - 2], b[b.Length - 1] }); // EOI
        int pos = 2, sof = -1;
        while (b[pos + 1] != 0xDA)                                    // segments chain by their lengths up to SOS
        {
            Assert.Equal(0xFF, b[pos]);
            Assert.Contains(b[pos + 1], new byte[] { 0xE0, 0xDB, 0xC0, 0xC4 });
            if (b[pos + 1] == 0xC0) sof = pos;
            pos += 2 + (b[pos + 2] << 8 | b[pos + 3]);
        }
        Assert.True(sof > 0);
        Assert.Equal(new[] { 8, height, width, 3 }, new[] { b[sof + 4], b[sof + 5] << 8 | b[sof + 6], b[sof + 7] << 8 | b[sof + 8], b[sof + 9] });
        for (int i = pos + 2 + (b[pos + 2] << 8 | b[pos + 3]); i < b.Length - 2; i++)
        {
            if (b[i] == 0xFF) Assert.Equal(0, b[++i]);                // scan data: every 0xFF stuffed, no marker before EOI
        }
    }
}
