using System;
using Host;

/// <summary>
/// dotnet run --project host [MainMenu] &lt; commands
/// No argument opens "MainScene" directly (a test game in the test area); "MainMenu" starts at the title.
/// Commands, one a line: a Rewired action (Confirm, Cancel, Up, Down, Left, Right, Menu, Interact, Jump, Map, LeftMonster,
/// RightMonster, BuffInfo, ...) pressed for one frame, or for N frames with "Right 30"; "key NAME" presses a keyboard key
/// (and types its character); "wait N" runs N frames; "screen" prints the text on screen. The game's log and its state changes go to standard output.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Console.SetError(Console.Out);
		GameHost host = GameHost.Boot(args.Length > 0 ? args[0] : null, Console.Out);
		string line;
		while (!host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
				continue;
			int count;
			if (words[0] == "wait")
				host.RunFrames(words.Length > 1 && int.TryParse(words[1], out count) ? count : 1);
			else if (words[0] == "screen")
			{
				Console.WriteLine("--- screen ---");
				foreach (string text in host.ScreenText())
					Console.WriteLine(text);
				Console.WriteLine("--------------");
			}
			else if (words[0] == "key" && words.Length > 1)
			{
				string key = string.Join(" ", words, 1, words.Length - 1);
				host.PressKey(key);
			}
			else
				host.Press(words[0], words.Length > 1 && int.TryParse(words[1], out count) ? Math.Max(1, count) : 1);
		}
		host.RunFrames(1);
		return host.Exceptions.Count == 0 ? 0 : 1;
	}
}
