// Stands in for the reading server that SydeVo reaches at its ServerURL setting (and the exchange
// service that DORVEVIA.Cysania.Net.RestFull reaches): start it with [port] [users file].
using System;
using System.IO;

namespace ReadingServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string users = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.txt");
            Server server = new Server(port, users);
            Console.WriteLine("Reading server on http://127.0.0.1:{0}/, users from {1}", port, users);
            server.Run();
        }
    }
}
