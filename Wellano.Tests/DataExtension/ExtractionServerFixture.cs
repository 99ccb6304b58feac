using System;
using System.Net;
using System.Net.Sockets;
using ExtractionServer;
using XUDataExtension;

namespace Wellano.Tests.DataExtension
{
	/// <summary>Runs the extraction-server stand-in with its own data on a free port of 127.0.0.1.</summary>
	public sealed class ExtractionServerFixture : IDisposable
	{
		public const string User = "reporter";
		public const string Password = "s3cret";

		readonly Server server;

		public ExtractionServerFixture()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = new Server(Server.DefaultDataFolder, User, Password);
			server.Start(port);
		}

		public string Url => server.Url;

		/// <summary>As the report server sets up a data source: connection string, credentials, timeout.</summary>
		public RsConnection Connection(string password = Password) =>
			new RsConnection { ConnectionString = "Url=" + Url, UserName = User, Password = password, ConnectionTimeout = 30 };

		public void Dispose() => server.Dispose();
	}
}
