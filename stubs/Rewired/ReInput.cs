// Stand-in for Rewired: ReInput, the entry to players, actions, controllers and (for the host) the input feed.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();
		public static readonly MappingHelper mapping = new MappingHelper();
		public static readonly ControllerHelper controllers = new ControllerHelper();
		/// <summary>Where the host presses and releases actions and keys (see InputFeed).</summary>
		public static readonly InputFeed Feed = new InputFeed();

		public sealed class PlayerHelper
		{
			readonly Dictionary<int, Player> all = new Dictionary<int, Player>();

			/// <summary>The player with this id; each starts with the default keyboard map.</summary>
			public Player GetPlayer(int playerId)
			{
				Player player;
				if (!all.TryGetValue(playerId, out player))
					all[playerId] = player = new Player(playerId);
				return player;
			}
		}

		public sealed class MappingHelper
		{
			// The actions the game reads (InputController), with ids in this order.
			static readonly string[] actionNames = { "Confirm", "Cancel", "Jump", "Interact", "Menu", "Vertical", "Horizontal", "RightMonster", "LeftMonster",
				"BuffInfo", "Map", "ToggleDirectKeyboardInput", "MouseLeftButton", "MouseHorizontal", "MouseVertical" };

			// The default keyboard map, "action:key", with "-" before a key that pushes its axis negative.
			static readonly string[] defaultKeyboard = { "Confirm:Return", "Cancel:Escape", "Jump:Space", "Interact:E", "Menu:Tab",
				"Vertical:Up Arrow", "Vertical:-Down Arrow", "Horizontal:-Left Arrow", "Horizontal:Right Arrow", "RightMonster:W",
				"LeftMonster:Q", "BuffInfo:B", "Map:M", "ToggleDirectKeyboardInput:K" };

			readonly List<InputAction> actions = new List<InputAction>();

			internal MappingHelper()
			{
				for (int i = 0; i < actionNames.Length; i++)
					actions.Add(new InputAction(i, actionNames[i]));
			}

			public IList<InputAction> Actions { get { return actions.AsReadOnly(); } }

			internal InputAction GetAction(string name) { return actions.Find(a => a.name == name); }
			internal InputAction GetAction(int id) { return actions[id]; }

			/// <summary>A fresh copy of the default map for the controller; only the keyboard has one, in category 0, layout 0 (both "Default").</summary>
			public ControllerMap GetControllerMapInstance(Controller controller, int categoryId, int layoutId)
			{
				if (controller.type != ControllerType.Keyboard || categoryId != 0 || layoutId != 0)
					return null;
				ControllerMap map = new ControllerMap(ControllerType.Keyboard, controller.id, 0, 0);
				foreach (string entry in defaultKeyboard)
				{
					string[] parts = entry.Split(':');
					int key = KeyboardKeys.Id(parts[1].TrimStart('-'));
					map.CreateElementMap(new ElementAssignment(ControllerType.Keyboard, ControllerElementType.Button, key, AxisRange.Full, (KeyCode)key,
						ModifierKeyFlags.None, GetAction(parts[0]).id, parts[1][0] == '-' ? Pole.Negative : Pole.Positive, false));
				}
				return map;
			}
		}

		public sealed class ControllerHelper
		{
			internal readonly Controller Keyboard = new Controller(ControllerType.Keyboard, 0);
			internal readonly Controller Mouse = new Controller(ControllerType.Mouse, 0);

			/// <summary>The keyboard or the mouse (id 0); there are no joysticks.</summary>
			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				if (controllerId != 0)
					return null;
				return controllerType == ControllerType.Keyboard ? Keyboard : controllerType == ControllerType.Mouse ? Mouse : null;
			}
		}
	}
}
