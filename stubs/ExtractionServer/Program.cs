// Stand-in for the extraction server that 003_XUDataExtension reads from over HTTP; the real server is not on
// this machine. It answers what XuMetadataApi and RsConnection request, computed from the extraction
// definitions and row data in its folder extractions/. Usage: ExtractionServer PORT [USER PASSWORD]
using System;
using System.Threading;

namespace ExtractionServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			if ((args.Length != 1 && args.Length != 3) || !int.TryParse(args[0], out var port))
			{
				Console.Error.WriteLine("Usage: ExtractionServer PORT [USER PASSWORD]");
				return 2;
			}

			var server = new Server(Server.DefaultDataFolder, args.Length == 3 ? args[1] : null, args.Length == 3 ? args[2] : null);
			server.Start(port);
			Console.WriteLine("Extraction server stand-in listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
