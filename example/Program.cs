// Starts the game and reads the player's commands, one a line, from standard input.
using System;

public static class Program
{
	public static void Main()
	{
		Host.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!Host.Run(line)) return;
		Host.Run("quit");
	}
}
