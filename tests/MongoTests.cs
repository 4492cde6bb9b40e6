using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using dorvevia.basic;
using dorvevia.basic.Data.MongoDB;
using dorvevia.remote;
using dorvevia.resource;
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using Xunit;

// The MongoDB jobs against the stand-in in stubs/MongoDB, loaded with its sample file hie.json.
public class MongoTests
{
    static MongoServer.Server StartMongo()
    {
        var server = new MongoServer.Server(0, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hie.json"));
        server.Start();
        return server;
    }

    // DoRadnet through the CRemote host, run as its own program with its config's MongoDbConnString on the
    // stand-in's port: one facility id gives success, the other branches the code's own warnings.
    [Fact]
    public void DoRadnetGetsServiceIdAndFacilityIdThroughTheHost()
    {
        var mongo = StartMongo();
        string sDir = AppDomain.CurrentDomain.BaseDirectory, sExe = Path.Combine(sDir, "RemoteHostMongo.exe");
        File.Copy(Path.Combine(sDir, "RemoteHost.exe"), sExe, true);
        File.WriteAllText(sExe + ".config", File.ReadAllText(Path.Combine(sDir, "RemoteHost.exe.config")).Replace("127.0.0.1:27017", "127.0.0.1:" + mongo.Port));
        int nPort = DicomJobsTests.FreePort();
        var channel = new TcpClientChannel("mongo-test", null);
        ChannelServices.RegisterChannel(channel, false);
        ProcessStartInfo start = new ProcessStartInfo("mono", sExe + " " + nPort) { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process host = Process.Start(start))
        {
            try
            {
                host.StandardOutput.ReadLine(); // written once CRemote is registered
                var remote = (CRemote)Activator.GetObject(typeof(CRemote), $"tcp://127.0.0.1:{nPort}/CRemote");
                Func<string, JObject> ask = sUser => JObject.Parse(remote.DoRadnet(CRad.GetCmd(CRad.Name.CmdGetServiceIdAndFacilityId, CRad.Name.UserId, sUser)));

                JObject found = ask("hospital");
                Assert.True((bool)found["Succeed"]);
                Assert.Empty(found["Items"]);
                foreach (var (sUser, sBranch) in new[] { ("twofacilities", "#1"), ("nofacility", "#2"), ("nosuchuser", "#4"), ("gone", "#5") })
                {
                    JObject warned = ask(sUser);
                    Assert.False((bool)warned["Succeed"]);
                    Assert.Equal("GetServiceIdFacilityId" + sBranch, (string)warned["Items"].Single()["Location"]);
                }
            }
            finally
            {
                host.Kill();
                ChannelServices.UnregisterChannel(channel);
                mongo.Stop();
            }
        }
    }

    // GetData with a filter and a sort, in both return styles; a filter that does not parse is an error.
    [Fact]
    public void GetDataFindsWithAFilterAndASort()
    {
        var server = StartMongo();
        try
        {
            var mongo = new CMongoDB("mongodb://127.0.0.1:" + server.Port);
            CResult json = mongo.GetData("hie", "c_facility", CMongoDB.enReturnStyle.Json, "{serviceId: 'S01'}", "{name: 1}");
            Assert.Equal(CResult.enValueStyle.ListJson, json.ValueStyle);
            var lstJson = (List<JObject>)json.Value;
            Assert.Equal(new[] { "Busan Clinic", "Seoul Clinic" }, lstJson.Select(x => (string)x["name"]));
            Assert.Equal("65f000000000000000000002", (string)lstJson[0]["_id"]["$oid"]);

            CResult bson = mongo.GetData("hie", "c_facility", CMongoDB.enReturnStyle.Bson, "{serviceId: 'S01'}", "{name: -1}");
            Assert.Equal(new[] { "Seoul Clinic", "Busan Clinic" }, ((List<BsonDocument>)bson.Value).Select(x => x["name"].AsString));

            Assert.False(mongo.GetData("hie", "c_facility", CMongoDB.enReturnStyle.Json, "{serviceId:").IsSucceed);

            // Made without a connection string, it reaches the server once one is set.
            var later = new CMongoDB { ConnectionString = "mongodb://127.0.0.1:" + server.Port };
            Assert.Equal(2, ((List<JObject>)later.GetData("hie", "c_facility", CMongoDB.enReturnStyle.Json, "{serviceId: 'S01'}").Value).Count);
        }
        finally
        {
            server.Stop();
        }
    }
}
