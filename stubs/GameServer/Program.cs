// Start of the game server's stand-in (outside service): `dotnet run --project stubs/GameServer [-- port]`, default port 8090.
using System;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
			Server server = new Server();
			server.Log = System.Console.Out;
			server.Start(port);
			System.Console.WriteLine("GameServer listening on " + server.BaseUrl + "/ (REST under /api, AMF at /gateway.php); Ctrl+C stops it");
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
	}
}
