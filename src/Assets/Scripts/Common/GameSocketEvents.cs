// MessageManage 的游戏连接事件
public delegate void Event_SocketClose_Game();
public delegate void Event_MessageArrivaled_Game(MessageDate msg);
public delegate void Event_Connected_Game(int state);   // 1 连接成功，2 失败
