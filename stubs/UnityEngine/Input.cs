// Stand-in for the Unity engine: Input, the mouse and keyboard as the host sets them. A change the host makes between frames
// counts as "down"/"up" during the next frame (EngineLoop.RunFrame).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		sealed class State { public bool held; public int changeFrame = -1; }
		static readonly Dictionary<int, State> mouseButtons = new Dictionary<int, State>();
		static readonly Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
		static string typed = "";
		static int typedFrame = -1;

		/// <summary>Pointer position in screen pixels, origin at the bottom left (the host sets it).</summary>
		public static Vector3 mousePosition { get; set; }

		/// <summary>Characters typed during this frame ('\b' is backspace, '\n' return).</summary>
		public static string inputString { get { return typedFrame == EngineLoop.FrameCount ? typed : ""; } }

		public static bool GetMouseButtonUp(int button) { State s = Get(mouseButtons, button); return !s.held && s.changeFrame == EngineLoop.FrameCount; }

		public static bool GetKeyDown(KeyCode key) { State s = Get(keys, key); return s.held && s.changeFrame == EngineLoop.FrameCount; }

		// ---- host side ----

		/// <summary>Presses (true) or releases (false) a mouse button (0 left, 1 right, 2 middle) from the next frame on.</summary>
		public static void SetMouseButton(int button, bool held) { Set(Get(mouseButtons, button), held); }

		/// <summary>Presses or releases a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool held) { Set(Get(keys, key), held); }

		/// <summary>Types the characters during the next frame.</summary>
		public static void Type(string characters)
		{
			typed = typedFrame == EngineLoop.FrameCount + 1 ? typed + characters : characters;
			typedFrame = EngineLoop.FrameCount + 1;
		}

		static void Set(State s, bool held)
		{
			if (s.held == held)
				return;
			s.held = held;
			s.changeFrame = EngineLoop.FrameCount + 1;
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
