// The start: builds the scene, then reads one command a line from standard input, echoes it and
// runs it, until quit, the end of the input or the game quitting itself.
using System;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		Scene.Build();
		string line;
		while (!Commands.Quit && !Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			Commands.Run(line);
		}
		Commands.Exit();
		return 0;
	}
}
