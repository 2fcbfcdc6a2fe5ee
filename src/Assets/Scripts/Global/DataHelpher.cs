/// <summary>
/// 平台与游戏服务器地址
/// </summary>
public static class DataHelpher
{
    // 安卓壳的类名（PacketInfo.android_ClassName）
    public static string Android_ClassName = string.Empty;
    // 游戏服务器：开始为空，第一次连接失败后由 ask_server_config 取得
    public static string GameIp = string.Empty;
    public static int GamePort = 0;
}
