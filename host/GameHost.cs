using System;
using System.Collections.Generic;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	/// <summary>
	/// Plays the engine's part: registers the scenes, boots a path as Unity would (no path: "MainScene" opened directly, a test
	/// game in the test area; "MainMenu": the title scene first), runs the player loop at a fixed frame time, presses input,
	/// and reads the screen's text. Each change of the GameStateManager's state is written to the output.
	/// </summary>
	public sealed class GameHost
	{
		public const float FrameTime = 1f / 60f;

		readonly TextWriter output;
		readonly HashSet<string> released = new HashSet<string>();
		object hookedStates;

		GameHost(TextWriter output) { this.output = output ?? TextWriter.Null; }

		public Content Content { get; private set; }
		public bool QuitRequested { get { return EngineLoop.QuitRequested; } }
		public IList<Exception> Exceptions { get { return EngineLoop.Exceptions; } }

		/// <summary>Starts from a clean engine (and the game's static state: the scene it came from, the open menus),
		/// registers the scenes, loads the path's first scene and runs the first frame.</summary>
		public static GameHost Boot(string path, TextWriter output = null)
		{
			EngineLoop.Reset();
			ReInput.Feed.Clear();
			ReInput.players.GetPlayer(0).controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
			InputMapper.Default.Clear();
			// The project's script execution order: input and game state are read fresh before anything else updates.
			EngineLoop.ExecutionOrder[typeof(InputController)] = -2;
			EngineLoop.ExecutionOrder[typeof(GameStateManager)] = -1;
			GameController.CameFromScene = null;
			MenuList.MenuStack.Clear();
			var host = new GameHost(output);
			Art.Make();
			Content content = new Content();
			host.Content = content;
			EngineLoop.RegisterScene("MainScene", () => MainScene.Build(content));
			EngineLoop.RegisterScene("MainMenu", MainMenuScene.Build);
			EngineLoop.RegisterScene(Content.TestArea, () => TestAreaScene.Build(content));
			EngineLoop.RegisterScene(Content.IntroArea, () => IntroAreaScene.Build(content));
			SceneManager.sceneLoaded += host.OnSceneLoaded;
			SceneManager.LoadScene(string.IsNullOrEmpty(path) ? "MainScene" : path);
			host.RunFrames(1);
			return host;
		}

		public void RunFrames(int count)
		{
			for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
			{
				EngineLoop.RunFrame(FrameTime);
				released.Clear();
			}
		}

		/// <summary>A press right after a release of the same input waits a frame, so the game sees the release between.</summary>
		void Settle(string input)
		{
			if (released.Contains(input))
				RunFrames(1);
		}

		/// <summary>Holds a Rewired action for the frames (Up/Down/Left/Right push the Vertical/Horizontal axes), then lets go.</summary>
		public void Press(string action, int frames = 1)
		{
			float value = 1f;
			if (action == "Up" || action == "Down")
			{
				value = action == "Up" ? 1f : -1f;
				action = "Vertical";
			}
			else if (action == "Left" || action == "Right")
			{
				value = action == "Right" ? 1f : -1f;
				action = "Horizontal";
			}
			Settle(action);
			ReInput.Feed.Press(action, value);
			RunFrames(frames);
			ReInput.Feed.Release(action);
			released.Add(action);
		}

		/// <summary>Holds a keyboard key (by the name the options menu shows) for the frames, then lets go. As on a keyboard, a
		/// printable key types its character (a letter in lower case), Backspace '\b' and Return '\n'; a key the keyboard hasn't
		/// does nothing.</summary>
		public void PressKey(string key, int frames = 1)
		{
			Settle("key " + key);
			ReInput.Feed.PressKey(key);
			string typed = key.Length == 1 && char.IsLetterOrDigit(key, 0) ? key.ToLowerInvariant() : key == "Space" ? " " : key == "Backspace" ? "\b" : key == "Return" ? "\n" : "";
			Input.Type(typed);
			RunFrames(frames);
			ReInput.Feed.ReleaseKey(key);
			released.Add("key " + key);
		}

		/// <summary>The text of every active text mesh in the camera's view, top to bottom (by world y), then left to right; texts
		/// tweened out of sight (scaled flat, faded to nothing or moved off the screen) are left out.</summary>
		public List<string> ScreenText()
		{
			GameObject eye = GameObject.FindWithTag("MainCamera");
			tk2dCamera camera = eye != null ? eye.GetComponent<tk2dCamera>() : null;
			var shown = new List<KeyValuePair<Vector3, string>>();
			foreach (tk2dTextMesh t in UnityEngine.Object.FindObjectsOfType(typeof(tk2dTextMesh)))
				if (t.enabled && Visible(t.transform, t.text, t.color, camera))
					shown.Add(new KeyValuePair<Vector3, string>(t.transform.position, t.text));
			foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
				if (Visible(t.transform, t.text, t.color, camera))
					shown.Add(new KeyValuePair<Vector3, string>(t.transform.position, t.text));
			var order = new List<int>();
			for (int i = 0; i < shown.Count; i++)
				order.Add(i);
			order.Sort((a, b) => shown[a].Key.y != shown[b].Key.y ? shown[b].Key.y.CompareTo(shown[a].Key.y)
				: shown[a].Key.x != shown[b].Key.x ? shown[a].Key.x.CompareTo(shown[b].Key.x) : a.CompareTo(b));
			return order.ConvertAll(i => shown[i].Value);
		}

		/// <summary>A text shows unless empty, scaled flat, faded or out of the camera's view: the screen's rectangle (its
		/// tk2dCamera's extents, zoomed) around the camera, which the UI follows (the UI's origin is the screen's centre).</summary>
		static bool Visible(Transform t, string text, Color color, tk2dCamera camera)
		{
			Vector3 scale = t.lossyScale;
			return !string.IsNullOrEmpty(text) && scale.x != 0f && scale.y != 0f && color.a > 0f
				&& (camera == null || camera.ScreenExtents.Contains((t.position - camera.transform.position) * camera.ZoomFactor));
		}

		/// <summary>Once the GameStateManager is awake (scene loads come before Start), reports its state changes.</summary>
		void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (GameController.Instance == null || GameController.Instance.GameState == null)
				return;
			StateMachine<GameStateManager.GameStates> states = GameController.Instance.GameState.State;
			if (states == null || ReferenceEquals(states, hookedStates))
				return;
			hookedStates = states;
			StateMachine<GameStateManager.GameStates>.StateChangedFunction inner = states.OnStateChanged;
			states.OnStateChanged = (previous, next) =>
			{
				output.WriteLine("GameState: " + previous + " -> " + next);
				if (inner != null)
					inner(previous, next);
			};
		}
	}
}
