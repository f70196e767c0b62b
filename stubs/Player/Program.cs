// The start: stands in for the Unity player (runs about 60 frames a second) and reads one command
// a line from stdin, taken between frames; see Host for the commands.
using System;
using System.Collections.Concurrent;
using System.Threading;

public static class Program
{
	public static void Main()
	{
		var commands = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
			commands.Add("quit");
		}) { IsBackground = true };
		reader.Start();

		Host.Start();
		while (true)
		{
			string command;
			while (commands.TryTake(out command))
			{
				try
				{
					if (!Host.Run(command)) return;
				}
				catch (Exception e)
				{
					Console.WriteLine("[error] " + e.Message);
				}
			}
			Host.Step();
			Thread.Sleep(16);
		}
	}
}
