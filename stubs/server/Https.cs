// Part of the stand-in for the game's servers: the https hosts (*.example), reached through https_proxy. It takes
// CONNECT on a port of its own, ends TLS there with the certificate shipped beside it (example.pem, which the client
// trusts through SSL_CERT_FILE), and hands the request inside on to the HTTP front, so that the same
// HttpFront.Answer answers it as it answers the http hosts.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

public class HttpsFront
{
    public int Port;
    TcpListener listener;
    int httpPort;
    static readonly X509Certificate2 certificate = X509Certificate2.CreateFromPemFile(Path.Combine(AppContext.BaseDirectory, "example.pem"));

    public HttpsFront(int port, int httpPort)
    {
        this.httpPort = httpPort;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(Accept);
    }

    public void Stop()
    {
        listener.Stop();
    }

    // a connection each on its own, until Stop ends the loop
    async Task Accept()
    {
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Tunnel(client));
        }
    }

    // CONNECT host:443 -> 200; TLS as that host; then the bytes both ways between it and the HTTP front, until one side closes
    async Task Tunnel(TcpClient client)
    {
        using (client)
        using (TcpClient http = new TcpClient())
        {
            NetworkStream stream = client.GetStream();
            string head = string.Empty;
            while (!head.EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return;
                }
                head += (char)b;
            }
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
            SslStream tls = new SslStream(stream);
            await tls.AuthenticateAsServerAsync(certificate);
            await http.ConnectAsync(IPAddress.Loopback, httpPort);
            NetworkStream inner = http.GetStream();
            await Task.WhenAny(tls.CopyToAsync(inner), inner.CopyToAsync(tls));
        }
    }
}
