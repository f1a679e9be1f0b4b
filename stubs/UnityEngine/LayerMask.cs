// Stand-in for the Unity engine: LayerMask, a bit set of layers, and the project's fixed layer table.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		// The project's layers: Unity's built-in ones plus the game's own (only the ones the game names).
		static readonly string[] layerNames = new string[32];

		static LayerMask()
		{
			layerNames[0] = "Default";
			layerNames[1] = "TransparentFX";
			layerNames[2] = "Ignore Raycast";
			layerNames[4] = "Water";
			layerNames[5] = "UI";
			layerNames[8] = "MonsterFarm";
		}

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		/// <summary>The layer index of the named layer, or -1.</summary>
		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layerNames, layerName);
		}
	}
}
