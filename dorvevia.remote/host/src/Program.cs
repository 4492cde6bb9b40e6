/*
 * Starts the remote service. It sets the MySQL connection and the upgrade folder, then registers
 * CRemote as a singleton TCP remoting object on the given or default port. Finally it blocks
 * forever, so the process keeps serving.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

using dorvevia.basic.Data.MySQL;
using dorvevia.basic.SharedData;

namespace dorvevia.remote
{
	/// <summary>Hosts CRemote where SydeVo's RemoteUrl/RemotePort/RemoteUri settings reach it.</summary>
	static class Program
	{
		public const int RemotePort = 8091;
		public const string RemoteUri = "CRemote";

		static void Main(string[] args)
		{
			CMySQL.InitializeMember(new Dictionary<CMySQL.enDatas, string>
			{
				{ CMySQL.enDatas.Jenny, "Server=127.0.0.1;Database=sydevo;Uid=sydevo;Pwd=sydevo;SslMode=None" }
			});

			CServerSharedData.UpgradeFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upgrade"); // GetUpgradeFile reads its files here

			// A first argument that is not a number makes int.Parse throw, which ends start-up
			// before any channel is registered.
			int nPort = args.Length > 0 ? int.Parse(args[0]) : RemotePort; // a free port for the tests
			ChannelServices.RegisterChannel(new TcpChannel(nPort), false);
			// Singleton mode serves all clients from one CRemote instance.
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(CRemote), RemoteUri, WellKnownObjectMode.Singleton);

			Console.WriteLine("CRemote at tcp://127.0.0.1:{0}/{1}", nPort, RemoteUri);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
