/*
 * Checks the MySQL data layer and the CRemote remoting service against a MariaDB database.
 * UseMariaDb points the CMySQL Jenny source at the CysaniaTests.MariaDb connection string, and
 * each test calls it first so that no test depends on another having run. The first two tests call
 * CMySQL directly with SQL codes read from a code table. The third hosts CRemote on a TCP channel
 * and drives login, session-gated queries and logout through a proxy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using dorvevia.basic.Data.MySQL;
using dorvevia.remote;
using Xunit;

// Mono's loader has crashed when test classes load assemblies on parallel threads: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RemoteTests
{
    static void UseMariaDb()
    {
        // The dictionary holds only the Jenny entry, so the calls below go to the MariaDB
        // connection string.
        CMySQL.InitializeMember(new Dictionary<CMySQL.enDatas, string>
        {
            { CMySQL.enDatas.Jenny, CysaniaTests.MariaDb }
        });
    }

    [Fact]
    public void SqlCodeIsReadFromTheCodeTableAndRun()
    {
        UseMariaDb();
        // The code is given in lower case here and in upper case in the next test, and both are
        // expected to be found.
        var ret = CMySQL.GetData("usrinfinps", "sydevo");
        Assert.True(ret.IsSucceed);
        Assert.Equal("SydeVo", ((DataTable)ret.Value).Rows[0]["usrnm"]);

        // A code with no entry fails, and its first result item carries the code that was asked
        // for.
        var none = CMySQL.GetData("NOSUCHCODE");
        Assert.False(none.IsSucceed);
        Assert.Equal("NOSUCHCODE", none.GetItem(0).SqlCode);
    }

    // An argument holding a quote is a value like any other, for one row and for many.
    [Fact]
    public void ArgumentsHoldingAQuoteAreStoredAndFound()
    {
        UseMariaDb();
        var nobody = CMySQL.GetData("USRINFINPS", "o'brien");
        Assert.True(nobody.IsSucceed);
        Assert.Empty(((DataTable)nobody.Value).Rows);

        // Each value carries a fresh Guid, so rows left by earlier runs cannot match.
        string a = "it's " + Guid.NewGuid(), b = "it's " + Guid.NewGuid();
        // Value is the count of rows written, here 2 for two argument arrays.
        Assert.Equal(2, CMySQL.SetDataMany("USRSESINPI", 0, new List<string[]> { new[] { "1", a }, new[] { "1", b } }).Value);
        Assert.Equal(a, ((DataTable)CMySQL.GetData("USRSESCHKS", a).Value).Rows[0]["sescd"]);
        // The two rows are removed again, one through each method, each reporting 1 row affected.
        Assert.Equal(1, CMySQL.SetData("USRSESOUTD", a).Value);
        Assert.Equal(1, CMySQL.SetDataMany("USRSESOUTD", 0, new List<string[]> { new[] { b } }).Value);
    }

    [Fact]
    public void ClientLogsInQueriesAndLogsOutOverTcp()
    {
        UseMariaDb();
        // Port 0 lets the system choose a free port. The channel's own name keeps it from clashing
        // with another TCP channel in the process.
        var channel = new TcpChannel(new Hashtable { ["name"] = "remote-test", ["port"] = 0 }, null, null);
        ChannelServices.RegisterChannel(channel, false);
        try
        {
            // With Singleton, one CRemote instance serves every call made through the proxy.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(CRemote), "CRemote", WellKnownObjectMode.Singleton);
            // The chosen port is read back from the channel's URL for the service.
            int port = new Uri(channel.GetUrlsForUri("CRemote")[0]).Port;
            var remote = (CRemote)Activator.GetObject(typeof(CRemote), $"tcp://127.0.0.1:{port}/CRemote");

            Assert.True(Math.Abs((remote.GetDateTime() - DateTime.Now).TotalMinutes) < 1);
            var wrong = remote.SetSession("sydevo", "wrong");
            Assert.False(wrong.IsSucceed);
            Assert.Null(wrong.Value); // not the user's row with its password
            // The password check is case-sensitive: "SYDEVO" is refused where "sydevo" succeeds.
            Assert.False(remote.SetSession("sydevo", "SYDEVO").IsSucceed);

            var login = remote.SetSession("sydevo", "sydevo");
            Assert.True(login.IsSucceed);
            // The session key from the login result is passed to every later call.
            string key = ((NameValueCollection)login.Value)["Key"];

            // Direct SQL runs only for a session, as GetData does.
            Assert.False(remote.GetQuery("", "Select usrid From jtusrinfa").IsSucceed);
            Assert.False(remote.SetQuery("", "Update jtusrinfa Set chkdt = Now() Where usrno = 1").IsSucceed);
            Assert.Equal("sydevo", ((DataTable)remote.GetQuery(key, "Select usrid From jtusrinfa Where usrno = 1").Value).Rows[0]["usrid"]);
            Assert.True(remote.SetQuery(key, "Update jtusrinfa Set chkdt = Now() Where usrno = 1").IsSucceed);

            // USRSESCHKS with the key as its argument returns the row for that session's user.
            var data = remote.GetData(key, "USRSESCHKS", key);
            Assert.Equal("sydevo", ((DataTable)data.Value).Rows[0]["usrid"]);

            Assert.True(remote.SetLogout(key).IsSucceed);
            // After logout the same key no longer opens GetData.
            Assert.False(remote.GetData(key, "USRSESCHKS", key).IsSucceed);
        }
        finally
        {
            // Unregistering in finally frees the port and the channel name even when an assertion
            // fails.
            ChannelServices.UnregisterChannel(channel);
        }
    }
}
