using System.Net;
using System.Net.Sockets;

// The engine stand-in is static: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Ports
{
	// A port on this machine that nothing listens on, for a server a test starts.
	public static int Free()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}
}
