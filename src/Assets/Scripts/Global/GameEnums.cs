// 大厅的状态与选项
public enum ClientState
{
    UnConnect,
    ConnectUnLogin,
    ConnectLogin
}

// httpSendBug 的 id（其它 id 在代码里直接写数字）
public enum hallMsgInfo
{
    HallMsg_SendBug_checkUpdate = 2,
    HallMsg_SendBug_httperror = 3,
    HallMsg_SendBug_httpouttime = 4
}

public enum ReadyState
{
    normal,
    ready,
    begin,
    over,
    waitting
}

// 服务器的网络状态字节：0 正常
public enum PlayerNetState
{
    normal,
    drop,
    quit
}

// 房费：One 每人付（分享里 paytype 0 = "4人"），All 房主付全部（4 倍）
public enum BF_PayType
{
    One,
    All
}

// 防作弊（同 IP 不能同桌）：房间的 fangzb == 1 为开
public enum BF_Fangzb
{
    Close = 0,
    Open = 1
}

public enum GPS_Fangzb
{
    Close = 0,
    Open = 1
}
