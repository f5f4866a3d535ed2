// The host example: starts the game at scene "first" and reads one command a line from standard
// input (see Host.Execute); log lines and the screen go to standard output.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		Host.Start();
		Console.Write(Host.Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			bool goOn = Host.Execute(line);
			if (line.Trim() != "screen" && goOn) Console.Write(Host.Screen());
			if (!goOn) break;
		}
		PlayerPrefs.Save();
		return 0;
	}
}
