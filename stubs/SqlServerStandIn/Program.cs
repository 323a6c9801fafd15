// Stand-in for SQL Server (not the real product): a small TDS 7.4 server on a loopback address
// that the unchanged System.Data.SqlClient talks to, doing the work in MariaDB.
// Usage: SqlServerStandIn <address> <port> <mariadb host> <mariadb port>
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

public static class Program
{
    public static async Task Main(string[] args)
    {
        var address = IPAddress.Parse(args.Length > 0 ? args[0] : "127.0.0.1");
        int port = args.Length > 1 ? int.Parse(args[1]) : 14330;
        string mariaHost = args.Length > 2 ? args[2] : "127.0.0.1";
        int mariaPort = args.Length > 3 ? int.Parse(args[3]) : 3306;

        var listener = new TcpListener(address, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on {address}:{port}, MariaDB at {mariaHost}:{mariaPort}");
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(async () =>
            {
                using (client)
                {
                    try { await new TdsSession(client.GetStream(), mariaHost, mariaPort).RunAsync(); }
                    catch (Exception ex) when (ex is IOException || ex is EndOfStreamException || ex is SocketException) { }
                    catch (Exception ex) { Console.Error.WriteLine(ex); }
                }
            });
        }
    }
}
