// Starts the portal replacement on 127.0.0.1: port from PORTAL_PORT (default 8808), data from PORTAL_DATA
// (default the data folder beside it).
using System;
using System.IO;
using System.Threading;

namespace Portal
{
	static class Program
	{
		static void Main()
		{
			int port = int.Parse(Environment.GetEnvironmentVariable("PORTAL_PORT") ?? "8808");
			string data = Environment.GetEnvironmentVariable("PORTAL_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
			PortalServer.Start(port, data);
			Console.WriteLine("portal on http://127.0.0.1:" + port + " from " + data);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
