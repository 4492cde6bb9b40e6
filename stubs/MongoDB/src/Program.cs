// Stands in for the MongoDB server (see Server.cs): start it with [port] [JSON data file].
using System;
using System.IO;
using System.Threading;

namespace MongoServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 27017;
            string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hie.json");
            new Server(port, file).Start();
            Console.WriteLine("MongoDB stand-in on 127.0.0.1:{0}, data from {1}", port, file);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
