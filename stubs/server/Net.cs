// Part of the stand-in for the game's servers: the TCP game server's connections. Messages are framed
// with the client's own MessageDate (ToBytes / TryParse); each one is handled under Hall.Sync.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class GameListener
{
    public int Port;
    TcpListener listener;
    Hall hall;
    List<Conn> conns = new List<Conn>();

    public GameListener(Hall hall, int port)
    {
        this.hall = hall;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(AcceptLoop) { IsBackground = true, Name = "game accept" }.Start();
    }

    void AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            client.NoDelay = true;
            Conn conn = new Conn(client, hall, this);
            lock (conns)
            {
                conns.Add(conn);
            }
            conn.Start();
        }
    }

    public void Remove(Conn conn)
    {
        lock (conns)
        {
            conns.Remove(conn);
        }
    }

    public void Stop()
    {
        listener.Stop();
        lock (conns)
        {
            foreach (Conn conn in conns.ToArray())
            {
                conn.Close();
            }
        }
    }
}

public class Conn
{
    public User User;   // null until 2_1 succeeds
    public int Ip;      // the peer's address (GlobalData.IpToInt)
    TcpClient client;
    NetworkStream stream;
    Hall hall;
    GameListener owner;
    object sendLock = new object();

    public Conn(TcpClient client, Hall hall, GameListener owner)
    {
        this.client = client;
        this.hall = hall;
        this.owner = owner;
        stream = client.GetStream();
        Ip = GlobalData.Self.IpToInt(((IPEndPoint)client.Client.RemoteEndPoint).Address.MapToIPv4().ToString());
    }

    public void Start()
    {
        new Thread(ReadLoop) { IsBackground = true, Name = "game conn" }.Start();
    }

    void ReadLoop()
    {
        byte[] buffer = new byte[8192];
        int count = 0;
        try
        {
            while (true)
            {
                if (count == buffer.Length)
                {
                    Array.Resize(ref buffer, buffer.Length * 2);
                }
                int n = stream.Read(buffer, count, buffer.Length - count);
                if (n <= 0)
                {
                    break;
                }
                count += n;
                int used;
                MessageDate msg;
                while ((msg = MessageDate.TryParse(buffer, count, out used)) != null)
                {
                    Buffer.BlockCopy(buffer, used, buffer, 0, count - used);
                    count -= used;
                    lock (hall.Sync)
                    {
                        try
                        {
                            hall.OnMessage(this, msg);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("server: message {0}_{1} failed: {2}", msg.MessageCmd, msg.MessageSCmd, e);
                        }
                    }
                }
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        Close();
        owner.Remove(this);
        lock (hall.Sync)
        {
            hall.OnClosed(this);
        }
    }

    public void Send(MessageDate msg)
    {
        byte[] bytes = msg.ToBytes();
        lock (sendLock)
        {
            try
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }

    public void Close()
    {
        client.Close();
    }

    // a message to send: head (cmd, scmd), the body is written after
    public static MessageDate NewMessage(int cmd, int scmd)
    {
        MessageDate msg = new MessageDate();
        msg.InitMessageHead((ushort)cmd, (ushort)scmd, 256, 0, 0);
        return msg;
    }
}
