// The start: does Unity's part for the game. Registers the scenes, loads the main menu, then runs frames and
// feeds input from standard input, one command a line:
//   frames N | click TEXT | slide LABEL VALUE | press NAME | hold NAME | release NAME | axis NAME VALUE | touch X Y PHASE
//   | screen | quit
// click and slide run the frame that takes them and the next, which draws their outcome; press and touch run theirs.
// The game's log lines go to standard output as they come; PlayerPrefs are kept in the file named by the first
// argument (player.prefs.txt by default) and saved at the end. The argument "arcade" starts the game in arcade mode
// instead of the story campaign.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Engine.Reset();
		string[] files = Array.FindAll(args, arg => arg != "arcade");
		PlayerPrefs.Load(files.Length > 0 ? files[0] : "player.prefs.txt");
		Scenes.Register(files.Length < args.Length);
		Engine.LoadScene(Scenes.first, false);
		Engine.RunFrames(1);
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null) Run(line.Trim());
		Engine.Shutdown();
		PlayerPrefs.Save();
		return 0;
	}

	public static void Run(string line)
	{
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
		switch (command)
		{
			case "frames": Engine.RunFrames(rest == "" ? 1 : int.Parse(rest)); break;
			case "click": GUI.Click(rest); Engine.RunFrames(2); break;
			case "press": Input.Press(rest); Engine.RunFrames(1); break;
			case "hold": Input.Hold(rest); break;
			case "release": Input.Release(rest); break;
			case "axis":
				int last = rest.LastIndexOf(' ');
				Input.SetAxis(rest.Substring(0, last), float.Parse(rest.Substring(last + 1), CultureInfo.InvariantCulture));
				break;
			case "touch":
				string[] touch = rest.Split(' ');
				Input.SetTouches(new Touch
				{
					position = new Vector2(float.Parse(touch[0], CultureInfo.InvariantCulture), float.Parse(touch[1], CultureInfo.InvariantCulture)),
					phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), touch[2], true),
					// A device counts at least one tap for a finger that is down.
					tapCount = 1
				});
				Engine.RunFrames(1);
				break;
			case "slide":
				int at = rest.LastIndexOf(' ');
				GUI.Slide(rest.Substring(0, at), float.Parse(rest.Substring(at + 1), CultureInfo.InvariantCulture));
				Engine.RunFrames(2);
				break;
			case "screen":
				Console.WriteLine("--- screen (" + Application.loadedLevelName + ") ---");
				foreach (string s in GUI.screen) Console.WriteLine(s);
				Console.WriteLine("---");
				break;
			case "quit": Application.Quit(); break;
			case "": break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
	}
}
