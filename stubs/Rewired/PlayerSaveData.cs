// Stand-in for Rewired: PlayerSaveData, a player's controller maps as the game saves them.
using System.Collections.Generic;

namespace Rewired
{
	public class PlayerSaveData
	{
		public readonly ControllerMapSaveData[] keyboardMapSaveData;

		internal PlayerSaveData(ControllerMapSaveData[] keyboardMapSaveData) { this.keyboardMapSaveData = keyboardMapSaveData; }

		/// <summary>Every map of the player (only keyboard maps exist here).</summary>
		public IEnumerable<ControllerMapSaveData> AllControllerMapSaveData { get { return keyboardMapSaveData; } }
	}

	public class ControllerMapSaveData
	{
		public readonly ControllerType controllerType;
		public readonly ControllerMap map;

		internal ControllerMapSaveData(ControllerMap map)
		{
			controllerType = map.controllerType;
			this.map = map;
		}
	}
}
