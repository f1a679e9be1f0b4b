// Stand-in for Rewired: the keyboard's elements, by id (Unity's KeyCode value) and the name the options menu shows.
using System.Collections.Generic;

namespace Rewired
{
	internal static class KeyboardKeys
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string> {
			{ 8, "Backspace" }, { 9, "Tab" }, { 13, "Return" }, { 27, "Escape" }, { 32, "Space" },
			{ 273, "Up Arrow" }, { 274, "Down Arrow" }, { 275, "Right Arrow" }, { 276, "Left Arrow" },
			{ 303, "Right Shift" }, { 304, "Left Shift" }, { 305, "Right Control" }, { 306, "Left Control" } };

		static KeyboardKeys()
		{
			for (char c = '0'; c <= '9'; c++)
				names[c] = c.ToString();
			for (char c = 'a'; c <= 'z'; c++)
				names[c] = char.ToUpperInvariant(c).ToString();
		}

		public static string Name(int id) { return names[id]; }

		public static int Id(string name)
		{
			foreach (KeyValuePair<int, string> pair in names)
			{
				if (pair.Value == name)
					return pair.Key;
			}
			return -1;   // no key of this keyboard: no map binds it, so pressing it is passed over
		}
	}
}
