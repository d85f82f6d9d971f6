using UnityEngine;

// The start: registers the scene setups with the engine stand-in and runs the player loop on "Start".
public static class Program
{
	public static void Main(string[] args)
	{
		EngineHost.Run(System.Console.In, System.Console.Out, "Start");
	}
}
