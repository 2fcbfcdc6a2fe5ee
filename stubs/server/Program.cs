// Part of the stand-in for the game's servers: starts the HTTP hosts and the TCP game server,
// as a console program (`dotnet run --project stubs/server`) or inside a test (ServerMain.Start).
using System;
using System.Text;
using System.Threading;

public static class Program
{
    static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        ServerHost host = ServerMain.Start(Setting("XUELCH_HTTP_PORT", 18080), Setting("XUELCH_GAME_PORT", 18090), Setting("XUELCH_HTTPS_PORT", 18443));
        Console.WriteLine("server: http on 127.0.0.1:{0}, https (CONNECT) on 127.0.0.1:{2}, game on 127.0.0.1:{1}", host.HttpPort, host.GamePort, host.HttpsPort);
        Thread.Sleep(Timeout.Infinite);
    }

    // an integer setting from the environment, or the default
    public static int Setting(string name, int defaultValue)
    {
        int value;
        return int.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : defaultValue;
    }
}

public static class ServerMain
{
    // ports 0: free ones are picked (see ServerHost.HttpPort, GamePort, HttpsPort)
    public static ServerHost Start(int httpPort, int gamePort, int httpsPort)
    {
        ServerHost host = new ServerHost();
        host.NewestVersion = Program.Setting("XUELCH_NEWEST_VERSION", 1000);
        host.MinVersion = Program.Setting("XUELCH_MIN_VERSION", 0);
        host.Hall = new Hall();
        host.Hall.Notice = Environment.GetEnvironmentVariable("XUELCH_NOTICE");
        host.Voice = new VoiceChannel();
        host.Billing = new Billing(host.Hall);
        host.Game = new GameListener(host.Hall, gamePort);
        host.GamePort = host.Game.Port;
        host.Http = new HttpFront(host, httpPort);
        host.HttpPort = host.Http.Port;
        host.Https = new HttpsFront(httpsPort, host.HttpPort);
        host.HttpsPort = host.Https.Port;
        return host;
    }
}

public class ServerHost
{
    public int HttpPort;
    public int GamePort;
    public int HttpsPort;
    public int NewestVersion;   // the newest version code the update host knows
    public int MinVersion;      // a client below it must update
    public Hall Hall;
    public VoiceChannel Voice;
    public Billing Billing;
    public HttpFront Http;
    public HttpsFront Https;
    public GameListener Game;

    public void Stop()
    {
        Http.Stop();
        Https.Stop();
        Game.Stop();
    }
}
