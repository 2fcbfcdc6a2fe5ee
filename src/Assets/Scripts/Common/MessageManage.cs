/*
 * Static hub for the single game connection. AsyncConnectServer starts a clientSocket connect
 * whose callbacks only store the socket and set flags. The public events fire later, when
 * OnConnected, OnClosed and pre_Decode are called, which MessageHelper does every frame. Outgoing
 * messages go straight through SendGameMessage, while incoming ones are pulled one per pre_Decode
 * call unless LockDecode has paused decoding. The uid and token given to the write-only properties
 * are stamped into every head built by InitMessageHead.
 */
using System;

public static class MessageManage
{
    /// <summary>
    /// Pending connect outcome: 0 means none, 1 connected, 2 failed. OnConnected passes it to
    /// event_Connected_Game and then clears it to 0.
    /// </summary>
    static int flgConnectGame = 0;
    /// <summary>
    /// Set by the socket close callback and consumed by OnClosed, so event_SocketClose_Game fires
    /// once per close, from the polling loop.
    /// </summary>
    static bool flgCloseGame = false;

    static public clientSocket Socket_Game = null;

    #region 发送接收登录逻辑
    /// <summary>
    /// While true, pre_Decode still checks the socket state but stops pulling messages; LockDecode
    /// and UnLockDecode toggle it.
    /// </summary>
    static bool IsInGameReConnect = false;



    public static void LockDecode()
    {
        IsInGameReConnect = true;
    }

    public static void UnLockDecode()
    {
        IsInGameReConnect = false;
    }
    
    #endregion

    #region 发送接收游戏逻辑

   
    static int messageUid = 0;

    static int messageToken = 0;


    /// <summary>
    /// Write-only; the value reaches the server only through InitMessageHead, so it has to be set
    /// before heads are built.
    /// </summary>
    public static int MessageUid
    {
        set { messageUid= value;}
    }
    public static int MessageToken
    {
        set { messageToken = value; }
    }

    public static bool IsGameConnected
    {
        get
        {
            // Both the wrapper and its Client are checked, so a stored socket without a client
            // reads as disconnected.
            if (Socket_Game == null || Socket_Game.Client == null)
            {
                return false;
            }
            else
            {
                return Socket_Game.Connected;
            }

        }
    }

    /// <summary>
    /// Disconnects first, then drops the reference, so IsGameConnected returns false and pre_Decode
    /// skips the socket entirely.
    /// </summary>
    public static void ClearGameSocket()
    {
        CloseGameSocket();
        Socket_Game = null;
    }

    public static void CloseGameSocket()
    {

        if (Socket_Game != null)
        {
            Socket_Game.DisConnect();
        }
    }

    public static void InitMessageHead(MessageDate Msg, UInt16 cmd, UInt16 scmd)
    {
        // cmd and scmd come from the caller; the 1024 and the stored uid and token are the same
        // for every head.
        Msg.InitMessageHead(cmd, scmd, 1024, messageUid, messageToken);

    }

    /// <summary>
    /// Returns -1 without sending when not connected, and 0 once the message is handed to the
    /// socket; 0 does not confirm delivery.
    /// </summary>
    public static int SendGameMessage(MessageDate msg)
    {
        if (!IsGameConnected)
        {
            return -1;
        }
        else
        {
            Socket_Game.SendMessage(msg);
            return 0;
        }
    }

    public static event Event_SocketClose_Game event_SocketClose_Game = null;
    public static event Event_MessageArrivaled_Game event_MessageArrivaled_Game = null;
    public static event Event_Connected_Game event_Connected_Game = null;


    
    /// <summary>
    /// Runs second in the connect chain, as ConnectCallBack, after Socket_ConnectFinish has stored
    /// the socket, so a listener that later sees 1 can use Socket_Game at once.
    /// </summary>
    static void Socket_ConnectResult(clientSocket socket, SByte connected)
    {
        if (connected == 1)
        {
            flgConnectGame = 1;

        }
        else
        {

            flgConnectGame = 2;
        }

    }

    /// <summary>
    /// Stores the socket for success and failure alike, since the connected value is ignored.
    /// </summary>
    static void Socket_ConnectFinish(clientSocket socket, SByte connected)
    {
        Socket_Game = socket;
    }

    static void Socket_SocketClose(clientSocket socket)
    {
        flgCloseGame = true;
    }

    public static void OnConnected()
    {
        // Any value above 0 counts, so listeners must check whether they got 1 or 2.
        if (flgConnectGame > 0)
        {
            if (event_Connected_Game != null)
            {
                event_Connected_Game(flgConnectGame);
            }
            flgConnectGame = 0;
        }
    }

    public static void OnClosed()
    {
        if (flgCloseGame)
        {
            if (event_SocketClose_Game != null)
            {
                event_SocketClose_Game();
            }
            flgCloseGame = false;
        }
    }
    public static void pre_Decode()
    {
        if (Socket_Game != null)
        {
            // Runs even when not connected or while decoding is locked, so the socket state keeps
            // being checked every call.
            Socket_Game.CheckSockState();
        }
       
        if (IsGameConnected && !IsInGameReConnect)
        {
            // Only one message is taken per call, so a backlog drains one message per frame when
            // driven from MessageHelper.Update.
            MessageDate msg = Socket_Game.pre_Decode();

            if (event_MessageArrivaled_Game != null && msg != null)
            {
                event_MessageArrivaled_Game(msg);
            }
        }
    }

    #region asyn connect server
    /// <summary>
    /// Each connect gets a fresh SocketAdds holding its two callbacks; on completion connectResult
    /// runs before callBack.
    /// </summary>
    static void ConnectServerAsync(string adds, int port, dgt_ConnectResult connectResult, dgt_ConnectResult callBack)
    {
        SocketAdds adr = new SocketAdds();
        adr.ConnectSecketAdds(adds, port, connectResult, callBack);
    }
    public delegate void dgt_ConnectResult(clientSocket socket, SByte isconnect);

    public class SocketAdds
    {
        dgt_ConnectResult ConnectResult;
        dgt_ConnectResult ConnectCallBack;
        private string ipAds;
        private int socketIndex;
        public SocketAdds()
        {

        }
        public void ConnectSecketAdds(string ipAds, int port, dgt_ConnectResult callResult, dgt_ConnectResult CallBack)
        {
            this.ipAds = ipAds;
            ConnectResult = callResult;
            ConnectCallBack = CallBack;
            Connect(ipAds, port, 0);
        }



        //socket串行异步连接服务器
        private void Connect(string adds, int port, int count)
        {
            clientSocket clientSocket = new clientSocket(adds, port);
            clientSocket.Count = count;


            // The finish handler is attached before the connect starts; if SockAsyncConnect
            // throws, the same handler reports failure, so both callbacks still run with 0.
            clientSocket.ConnectFinish += new clientSocket.ConnectedHandle(socket_ConnectFinish);
            try
            {
                clientSocket.SockAsyncConnect();
            }
            catch (Exception)
            {
                socket_ConnectFinish(clientSocket, false);
            }
            // The close handler is attached after the attempt even when it failed, and it routes
            // to MessageManage so flgCloseGame gets set.
            clientSocket.SocketClose += new clientSocket.CloseHandle(MessageManage.Socket_SocketClose);
        }


        //socket连接结果回调
        void socket_ConnectFinish(clientSocket socket, bool Connected)
        {
            // Maps the bool to SByte 1 or 0 and calls ConnectResult before ConnectCallBack in both
            // branches.
            if (Connected)
            {
                if (ConnectResult != null)
                {
                    ConnectResult(socket, 1);
                }

                if (ConnectCallBack != null)
                {
                    ConnectCallBack(socket, 1);
                }

            }
            else
            {
                if (ConnectResult != null)
                {
                    ConnectResult(socket, 0);
                }

                if (ConnectCallBack != null)
                {
                    ConnectCallBack(socket, 0);
                }
            }
        }
    }
    #endregion

    #region netOutChannel
    public static void AsyncConnectServer(string adds, int port)
    {
        // Clears any unconsumed outcome so OnConnected reports only this attempt; the timeout is
        // static on clientSocket, so it applies to every socket.
        flgConnectGame = 0;
        clientSocket.ConnectTimeOut = 5000;
        // Socket_ConnectFinish goes in as connectResult and Socket_ConnectResult as callBack,
        // which fixes the store-then-flag order.
        ConnectServerAsync(adds, port, Socket_ConnectFinish, Socket_ConnectResult);
    }
    #endregion
    #endregion

   
}
