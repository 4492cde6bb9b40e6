// Stands in for the MongoDB server that CCysania (005) and CMongoDB (004) reach through MongoDB.Driver.
// A TCP listener on 127.0.0.1 that answers the driver's handshake (isMaster as a legacy OP_QUERY on
// admin.$cmd, then hello or isMaster as OP_MSG) and find with equality filters and a sort, computed from
// the databases, collections and documents loaded at start from a JSON file shaped
// {"database": {"collection": [documents]}} (MongoDB extended JSON, e.g. {"$oid": "..."}). Nothing else.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoServer
{
    public class Server
    {
        const int OpReply = 1, OpQuery = 2004, OpMsg = 2013;
        readonly BsonDocument data;
        readonly TcpListener listener;
        int nextId, connections;

        public Server(int port, string file)
        {
            data = BsonDocument.Parse(File.ReadAllText(file));
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { } // stopped
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Stop();

        // One message after another: header (length, request id, response to, op code), then the body.
        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                BinaryReader reader = new BinaryReader(stream);
                int nConnection = Interlocked.Increment(ref connections);
                try
                {
                    while (true)
                    {
                        int nLength = reader.ReadInt32(), nRequestId = reader.ReadInt32();
                        reader.ReadInt32();
                        int nOpCode = reader.ReadInt32();
                        byte[] body = reader.ReadBytes(nLength - 16);
                        if (body.Length < nLength - 16) return;
                        string sDatabase;
                        BsonDocument command;
                        if (nOpCode == OpQuery)
                        {
                            // flags, full collection name ("db.$cmd"), skip, return count, the command
                            int nEnd = Array.IndexOf(body, (byte)0, 4);
                            sDatabase = System.Text.Encoding.UTF8.GetString(body, 4, nEnd - 4).Split('.')[0];
                            command = Read(body, nEnd + 9);
                        }
                        else if (nOpCode == OpMsg && body[4] == 0)
                        {
                            // flags, then the command as a section of kind 0
                            command = Read(body, 5);
                            sDatabase = command.GetValue("$db", "admin").AsString;
                        }
                        else return;
                        Write(stream, nRequestId, nOpCode == OpQuery ? OpReply : OpMsg, Answer(sDatabase, command, nConnection));
                    }
                }
                catch (IOException) { }
            }
        }

        static BsonDocument Read(byte[] body, int nOffset) =>
            BsonSerializer.Deserialize<BsonDocument>(new MemoryStream(body, nOffset, BitConverter.ToInt32(body, nOffset)));

        void Write(Stream stream, int nResponseTo, int nOpCode, BsonDocument reply)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(0);
            writer.Write(Interlocked.Increment(ref nextId));
            writer.Write(nResponseTo);
            writer.Write(nOpCode);
            if (nOpCode == OpReply) { writer.Write(0); writer.Write(0L); writer.Write(0); writer.Write(1); } // flags, cursor, from, count
            else { writer.Write(0); writer.Write((byte)0); } // flags, section of kind 0
            writer.Write(reply.ToBson());
            writer.Seek(0, SeekOrigin.Begin);
            writer.Write((int)ms.Length);
            ms.WriteTo(stream);
        }

        BsonDocument Answer(string sDatabase, BsonDocument command, int nConnection)
        {
            string sName = command.GetElement(0).Name;
            switch (sName)
            {
                case "isMaster":
                case "ismaster":
                case "hello":
                    return new BsonDocument
                    {
                        { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true },
                        { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48000000 }, { "maxWriteBatchSize", 100000 },
                        { "localTime", DateTime.UtcNow }, { "minWireVersion", 0 }, { "maxWireVersion", 17 }, { "connectionId", nConnection }, { "ok", 1.0 }
                    };
                case "find":
                    return Find(sDatabase, command);
                default:
                    return new BsonDocument { { "ok", 0.0 }, { "errmsg", "no such command: '" + sName + "'" }, { "code", 59 }, { "codeName", "CommandNotFound" } };
            }
        }

        // Documents of the collection whose fields equal each of the filter's values, ordered by the sort's
        // fields (1 ascending, -1 descending; a missing field sorts as null), all in the first batch.
        BsonDocument Find(string sDatabase, BsonDocument command)
        {
            string sCollection = command["find"].AsString;
            BsonValue docs = data.GetValue(sDatabase, new BsonDocument()).AsBsonDocument.GetValue(sCollection, new BsonArray());
            BsonDocument filter = command.GetValue("filter", new BsonDocument()).AsBsonDocument;
            IOrderedEnumerable<BsonDocument> found = docs.AsBsonArray.Select(x => x.AsBsonDocument)
                .Where(x => filter.All(f => x.Contains(f.Name) && x[f.Name].CompareTo(f.Value) == 0))
                .OrderBy(x => 0);
            foreach (BsonElement key in command.GetValue("sort", new BsonDocument()).AsBsonDocument)
            {
                string sKey = key.Name;
                int nOrder = key.Value.ToInt32();
                found = found.ThenBy(x => x.GetValue(sKey, BsonNull.Value), Comparer<BsonValue>.Create((a, b) => nOrder * a.CompareTo(b)));
            }
            return new BsonDocument
            {
                { "cursor", new BsonDocument { { "firstBatch", new BsonArray(found) }, { "id", 0L }, { "ns", sDatabase + "." + sCollection } } },
                { "ok", 1.0 }
            };
        }
    }
}
