using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// MessageDate + clientSocket over a real loopback connection
public class SocketTests
{
    // connects a clientSocket to a loopback listener; returns the client and the server's end
    static clientSocket Connect(out Socket server)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        clientSocket client = new clientSocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
        client.ConnectFinish += (sock, ok) => done.TrySetResult(ok);
        client.SockAsyncConnect();
        server = listener.AcceptSocket();
        listener.Stop();
        Assert.True(done.Task.Wait(5000) && done.Task.Result);
        Assert.True(client.Connected);
        return client;
    }

    // the next whole message, waiting up to 5 s
    static MessageDate Next(clientSocket client)
    {
        for (int i = 0; i < 500; i++)
        {
            MessageDate msg = client.pre_Decode();
            if (msg != null) return msg;
            Thread.Sleep(10);
        }
        throw new TimeoutException("no message");
    }

    static MessageDate Make(ushort scmd, int val)
    {
        MessageDate msg = new MessageDate();
        msg.InitMessageHead(4, scmd, 8, 1, 2);
        msg.WriteDate(val);
        return msg;
    }

    [Fact]
    public void EveryFieldComesBackWhole()
    {
        clientSocket client = Connect(out Socket server);
        MessageDate msg = new MessageDate();
        msg.InitMessageHead(2, 1, 4, 77, 99);   // capacity smaller than the body: grows
        msg.WriteDate((sbyte)-5);
        msg.WriteDate((byte)200);
        msg.WriteDate((short)-1234);
        msg.WriteDate(123456789);
        msg.WriteDate(-9876543210123L);
        msg.WriteDate(new byte[] { 1, 2, 3 });
        msg.WriteDate("昵称abc", 32);
        msg.WriteDate("toolong", 4);
        msg.WriteStringLen("héllo 世界");
        Assert.Equal(-5, msg.ReadSByte());      // the read cursor is its own: write, then read back
        client.SendMessage(msg);

        // the server's end parses it with the same class and echoes the bytes
        byte[] buf = new byte[1024];
        int len = 0, used;
        MessageDate got = null;
        while (got == null)
        {
            len += server.Receive(buf, len, buf.Length - len, SocketFlags.None);
            got = MessageDate.TryParse(buf, len, out used);
        }
        Assert.Equal(-5, got.ReadSByte());      // reading does not change what ToBytes sends
        server.Send(got.ToBytes());

        MessageDate back = Next(client);
        Assert.Equal(2, back.MessageCmd);
        Assert.Equal(1, back.MessageSCmd);
        Assert.Equal(msg.MessageSize, back.MessageSize);
        Assert.Equal(-5, back.ReadSByte());
        Assert.Equal(200, back.ReadByte());
        Assert.Equal(-1234, back.ReadInt16());
        Assert.Equal(123456789, back.ReadInt32());
        Assert.Equal(-9876543210123L, back.ReadInt64());
        byte[] three = new byte[3];
        back.ReadDate(ref three);
        Assert.Equal(new byte[] { 1, 2, 3 }, three);
        Assert.Equal("昵称abc", back.ReadUTf8String(32));
        Assert.Equal("tool", back.ReadString(4, System.Text.Encoding.UTF8));
        Assert.Equal("héllo 世界", back.ReadUTf8String(back.ReadInt16()));
        Assert.Null(client.pre_Decode());
        client.DisConnect();
    }

    [Fact]
    public void SplitAndJoinedReads()
    {
        clientSocket client = Connect(out Socket server);
        byte[] first = Make(20, 1).ToBytes();
        server.Send(first, 0, 5, SocketFlags.None);     // a head cut in two
        Thread.Sleep(50);
        Assert.Null(client.pre_Decode());
        server.Send(first, 5, first.Length - 5, SocketFlags.None);
        Assert.Equal(1, Next(client).ReadInt32());

        byte[] a = Make(21, 2).ToBytes(), b = Make(22, 3).ToBytes();
        byte[] both = new byte[a.Length + b.Length];
        a.CopyTo(both, 0);
        b.CopyTo(both, a.Length);
        server.Send(both);                              // two messages in one read
        MessageDate m1 = Next(client), m2 = Next(client);
        Assert.Equal(new[] { 21, 22 }, new[] { (int)m1.MessageSCmd, (int)m2.MessageSCmd });
        Assert.Equal(new[] { 2, 3 }, new[] { m1.ReadInt32(), m2.ReadInt32() });

        // the peer closes: SocketClose comes from CheckSockState, once
        int closed = 0;
        client.SocketClose += sock => closed++;
        server.Close();
        for (int i = 0; i < 500 && closed == 0; i++) { Thread.Sleep(10); client.CheckSockState(); }
        client.CheckSockState();
        Assert.Equal(1, closed);
        Assert.False(client.Connected);
    }
}
