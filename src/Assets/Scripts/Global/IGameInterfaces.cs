// 大厅与具体游戏之间的接口
public interface IGameSDK
{
    void LoadGame();
    void shownotice(string str);
    sbyte GetSiteByIndex(sbyte index);
    void DeskRotate(int toSite, bool isAni);
    void ShowSpeaker(int uid);
    void HideSpeaker();
}

public interface IGameMsg
{
    void DealMsg_4_x(MessageDate msg);
    void SendMsg_4_110(chatData chat);
}

public interface IGameReplay
{
    void Replayer(string bfid, int ju);
}

public interface IGameShare
{
    void ShowShare(int bfid);
    void HideShare(int bfid);
}
