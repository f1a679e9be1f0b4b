// Stand-in for the Unity engine: Resources, assets loaded by path; the host registers them.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>Makes an asset loadable under the path (e.g. "MapAreas/Name"), as if it were in a Resources folder.</summary>
		public static void Register(string path, Object asset) { assets[path] = asset; }

		/// <summary>The asset registered under the path if it is a T, else null.</summary>
		public static T Load<T>(string path) where T : Object
		{
			Object asset;
			return assets.TryGetValue(path, out asset) ? asset as T : null;
		}
	}
}
