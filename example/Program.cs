// The Unity player's part: builds the scenes, runs the frames and turns typed commands into input.
// Commands, one a line, from standard input or from the file named as the argument:
//   key <KeyCode>   the key pressed for one frame, then released
//   click <name>    the mouse pressed and released over the active object of that name
//   wait <seconds>  frames for that much game time
//   look            prints the scene's name, the text on screen and, in the dungeon, the grid
//   quit
// With --dev the title offers the developer's starts (GlobalManager.devMode).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		TextReader commands = Console.In;
		foreach (string arg in args)
		{
			if (arg == "--dev") GlobalManager.devMode = true;
			else commands = new StreamReader(arg);
		}
		Player.start();
		string line;
		while (!Engine.quitRequested && (line = commands.ReadLine()) != null)
		{
			string reply = Player.command(line.Trim());
			if (reply != null) Console.WriteLine(reply);
		}
	}
}
