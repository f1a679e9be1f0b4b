// Stand-in for the Unity engine: Application, the data folder, the system language and quitting.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>The MONSTER_SANCTUARY_DATA environment variable, else "PersistentData" under the working directory; created on first use.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("MONSTER_SANCTUARY_DATA");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The language of the current UI culture (LANG/LC_ALL), Unknown if SystemLanguage has no member for it.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				string englishName = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
				return Enum.TryParse(englishName, out language) ? language : SystemLanguage.Unknown;
			}
		}

		/// <summary>Asks the host to stop (EngineLoop.QuitRequested).</summary>
		public static void Quit() { EngineLoop.QuitRequested = true; }
	}
}
