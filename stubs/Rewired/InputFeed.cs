// Stand-in for Rewired: InputFeed (ReInput.Feed), the one entry through which the host gives the game its input.
//
//   ReInput.Feed.Press("Confirm");          hold an action (buttons) ...
//   ReInput.Feed.Press("Vertical", -1f);    ... or set an axis action to a value in -1..1 (Vertical -1 is down, Horizontal -1 left)
//   ReInput.Feed.Release("Confirm");        let it go (an axis back to 0)
//   ReInput.Feed.PressKey("Return");        hold a keyboard key: it drives the actions the player's keyboard map gives it;
//   ReInput.Feed.ReleaseKey("Return");      while InputMapper.Default listens, a pressed key is assigned instead (see InputMapper)
// Action names are InputController's: Confirm, Cancel, Jump, Interact, Menu, Vertical, Horizontal, RightMonster, LeftMonster,
// BuffInfo, Map, ToggleDirectKeyboardInput, MouseLeftButton, MouseHorizontal, MouseVertical. Key names are those the options menu
// shows: "A".."Z", "0".."9", "Return", "Escape", "Space", "Tab", "Backspace", "Up Arrow", "Down Arrow", "Left Arrow", "Right Arrow",
// "Left Shift", "Right Shift", "Left Control", "Right Control"; any other name is a key this keyboard hasn't, and drives nothing.
// Like UnityEngine.Input: a change made between frames shows as GetButtonDown/GetButtonUp (and in GetAxisPrev) during the next
// EngineLoop frame only; GetButton and GetAxis follow the held state.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public sealed class InputFeed
	{
		sealed class State { public float value, before; public int changeFrame = -1; }

		readonly Dictionary<string, State> actions = new Dictionary<string, State>();
		readonly Dictionary<int, State> keys = new Dictionary<int, State>();
		internal Controller lastActive;

		internal InputFeed() { }

		public void Press(string actionName, float value = 1f)
		{
			lastActive = ReInput.controllers.Keyboard;
			Set(Get(actions, actionName), value);
		}

		/// <summary>Lets go of every action and key at once, with no release to read (for a host that boots again).</summary>
		public void Clear()
		{
			actions.Clear();
			keys.Clear();
		}

		public void Release(string actionName) { Set(Get(actions, actionName), 0f); }

		public void PressKey(string keyName)
		{
			int key = KeyboardKeys.Id(keyName);
			lastActive = ReInput.controllers.Keyboard;
			if (InputMapper.Default.Listening && key >= 0)
				InputMapper.Default.Assign(key);
			else
				Set(Get(keys, key), 1f);
		}

		public void ReleaseKey(string keyName) { Set(Get(keys, KeyboardKeys.Id(keyName)), 0f); }

		/// <summary>The action's value for the player now (or in the previous frame): fed directly plus pushed by held keys, in -1..1.</summary>
		internal float Value(Player player, string actionName, bool previous)
		{
			State s;
			float value = actions.TryGetValue(actionName, out s) ? Read(s, previous) : 0f;
			foreach (KeyValuePair<int, State> key in keys)
			{
				float held = Read(key.Value, previous);
				if (held == 0f)
					continue;
				foreach (ControllerMap map in player.controllers.maps.GetMaps(ControllerType.Keyboard, 0))
				{
					if (!map.enabled)
						continue;
					foreach (ActionElementMap element in map.ElementMapsWithAction(actionName))
					{
						if (element.elementIdentifierId == key.Key)
							value += element.axisContribution == Pole.Positive ? held : -held;
					}
				}
			}
			return Mathf.Clamp(value, -1f, 1f);
		}

		static float Read(State s, bool previous) { return previous && s.changeFrame == EngineLoop.FrameCount ? s.before : s.value; }

		static void Set(State s, float value)
		{
			int next = EngineLoop.FrameCount + 1;
			if (s.changeFrame != next)
				s.before = s.value;
			s.value = value;
			s.changeFrame = next;
		}

		static State Get<TKey>(Dictionary<TKey, State> states, TKey id)
		{
			State s;
			if (!states.TryGetValue(id, out s))
				states[id] = s = new State();
			return s;
		}
	}
}
