using System;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// 游戏服务器的TCP连接：异步连接，收包线程把数据存入缓冲区，主线程 pre_Decode 逐条取出消息。
/// ConnectFinish 在连接线程回调；SocketClose（对方断开、出错或 Close()）在 CheckSockState 里回调，
/// DisConnect() 断开时不回调。
/// </summary>
public class clientSocket
{
    public delegate void ConnectedHandle(clientSocket socket, bool connected);
    public delegate void CloseHandle(clientSocket socket);

    public static int ConnectTimeOut = 5000;

    public event ConnectedHandle ConnectFinish;
    public event CloseHandle SocketClose;

    public int Count;

    TcpClient tcp = new TcpClient();
    string host;
    int port;

    readonly object recvLock = new object();
    byte[] recvBuf = new byte[8192];
    int recvLen = 0;

    volatile bool recvEnd = false;  //收包线程已结束
    bool closedBySelf = false;      //Close() 主动关闭
    bool quiet = false;             //DisConnect() 断开，不再回调
    bool closeRaised = false;

    public clientSocket(string host, int port)
    {
        this.host = host;
        this.port = port;
    }

    public Socket Client
    {
        get { return tcp.Client; }
    }

    public bool Connected
    {
        get { return tcp.Connected; }
    }

    //异步连接（连接线程），ConnectTimeOut 毫秒超时
    public void SockAsyncConnect()
    {
        new Thread(Connect) { IsBackground = true }.Start();
    }

    void Connect()
    {
        bool ok = false;
        if (!string.IsNullOrEmpty(host))
        {
            try
            {
                IAsyncResult ar = tcp.BeginConnect(host, port, null, null);
                if (ar.AsyncWaitHandle.WaitOne(ConnectTimeOut))
                {
                    tcp.EndConnect(ar);
                    ok = true;
                }
                else
                {
                    tcp.Close();
                }
            }
            catch (Exception)
            {
                tcp.Close();
            }
        }
        if (ok)
        {
            new Thread(ReceiveLoop) { IsBackground = true }.Start();
        }
        if (ConnectFinish != null)
        {
            ConnectFinish(this, ok);
        }
    }

    void ReceiveLoop()
    {
        byte[] tmp = new byte[4096];
        try
        {
            Socket sock = tcp.Client;
            int n;
            while ((n = sock.Receive(tmp)) > 0)
            {
                lock (recvLock)
                {
                    if (recvLen + n > recvBuf.Length)
                    {
                        Array.Resize(ref recvBuf, Math.Max(recvBuf.Length * 2, recvLen + n));
                    }
                    Buffer.BlockCopy(tmp, 0, recvBuf, recvLen, n);
                    recvLen += n;
                }
            }
        }
        catch (Exception)
        {
        }
        recvEnd = true;
    }

    public void SendMessage(MessageDate msg)
    {
        try
        {
            tcp.Client.Send(msg.ToBytes());
        }
        catch (Exception)
        {
            //断开由收包线程发现，CheckSockState 回调
        }
    }

    //取出一条完整消息，没有时返回null
    public MessageDate pre_Decode()
    {
        lock (recvLock)
        {
            int used;
            MessageDate msg = MessageDate.TryParse(recvBuf, recvLen, out used);
            if (msg != null)
            {
                recvLen -= used;
                Buffer.BlockCopy(recvBuf, used, recvBuf, 0, recvLen);
            }
            return msg;
        }
    }

    //连接已断开时回调 SocketClose（一次）；对方断开时先让已收到的消息取完
    public void CheckSockState()
    {
        if (!recvEnd || quiet || closeRaised)
        {
            return;
        }
        if (!closedBySelf)
        {
            lock (recvLock)
            {
                int used;
                if (MessageDate.TryParse(recvBuf, recvLen, out used) != null)
                {
                    return;
                }
            }
        }
        closeRaised = true;
        tcp.Close();
        if (SocketClose != null)
        {
            SocketClose(this);
        }
    }

    public void DisConnect()
    {
        quiet = true;
        tcp.Close();
    }

    public void Close()
    {
        closedBySelf = true;
        tcp.Close();
    }

    //退出程序：断开且不再回调
    public void ExitAPP()
    {
        DisConnect();
    }
}
