// Stand-in for Rewired: InputMapper, which listens for a key and assigns it to an action of a controller map (the options menu's rebinding).
// While it listens (Start .. Stop), ReInput.Feed.PressKey gives it the key. A key already used in the map raises ConflictFoundEvent;
// the response (Add: keep both, Replace: drop the others, Cancel: assign nothing) goes to the event's responseCallback, or is
// options.defaultActionWhenConflictFound when no one listens. An assignment raises InputMappedEvent; every stop, including after an
// assignment and after options.timeout seconds of game time without a key (counted by InputManager), raises StoppedEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class InputMapper
	{
		public static readonly InputMapper Default = new InputMapper();

		public readonly Options options = new Options();
		public event Action<InputMappedEventData> InputMappedEvent;
		public event Action<StoppedEventData> StoppedEvent;
		public event Action<ConflictFoundEventData> ConflictFoundEvent;

		Context context;
		float listenedFor;

		public enum ConflictResponse { Cancel, Replace, Add }

		public class Options
		{
			public float timeout;
			public bool allowKeyboardKeysWithModifiers;
			public bool allowKeyboardModifierKeyAsPrimary;
			public ConflictResponse defaultActionWhenConflictFound = ConflictResponse.Replace;
			public bool ignoreMouseXAxis;
			public bool ignoreMouseYAxis;
		}

		/// <summary>What to map: the action, the map to put it in, which way the key pushes the action, and an element map it replaces.</summary>
		public class Context
		{
			public string actionName;
			public ControllerMap controllerMap;
			public AxisRange actionRange;
			public ActionElementMap actionElementMapToReplace;
		}

		public class InputMappedEventData
		{
			public ActionElementMap actionElementMap;
		}

		public class StoppedEventData
		{
		}

		public class ConflictFoundEventData
		{
			public ElementAssignmentInfo assignment;
			public IList<ElementAssignmentConflictInfo> conflicts;
			public Action<ConflictResponse> responseCallback;
		}

		internal bool Listening { get { return context != null; } }

		/// <summary>Stops listening and forgets every listener (for a host that boots again: the menus that listened are gone).</summary>
		public void Clear()
		{
			context = null;
			InputMappedEvent = null;
			StoppedEvent = null;
			ConflictFoundEvent = null;
		}

		public void Start(Context mappingContext)
		{
			context = mappingContext;
			listenedFor = 0f;
		}

		public void Stop()
		{
			if (context == null)
				return;
			context = null;
			if (StoppedEvent != null)
				StoppedEvent(new StoppedEventData());
		}

		internal void Tick(float deltaTime)
		{
			if (context != null && options.timeout > 0f && (listenedFor += deltaTime) >= options.timeout)
				Stop();
		}

		internal void Assign(int key)
		{
			Context c = context;
			InputAction action = ReInput.mapping.GetAction(c.actionName);
			ElementAssignment assignment = new ElementAssignment(ControllerType.Keyboard, ControllerElementType.Button, key, AxisRange.Full, (KeyCode)key,
				ModifierKeyFlags.None, action.id, c.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive, false);
			List<ElementAssignmentConflictInfo> conflicts = new List<ElementAssignmentConflictInfo>();
			foreach (ActionElementMap m in c.controllerMap.AllMaps)
			{
				if (m.elementIdentifierId == key && m != c.actionElementMapToReplace)
					conflicts.Add(new ElementAssignmentConflictInfo(ReInput.mapping.GetAction(m.actionId), m));
			}
			Action<ConflictResponse> respond = response =>
			{
				if (response == ConflictResponse.Cancel)
				{
					Stop();
					return;
				}
				if (response == ConflictResponse.Replace)
				{
					foreach (ElementAssignmentConflictInfo conflict in conflicts)
						c.controllerMap.DeleteElementMap(conflict.elementMap.id);
				}
				Finish(c, assignment);
			};
			if (conflicts.Count == 0)
				Finish(c, assignment);
			else if (ConflictFoundEvent != null)
				ConflictFoundEvent(new ConflictFoundEventData { assignment = new ElementAssignmentInfo(action), conflicts = conflicts, responseCallback = respond });
			else
				respond(options.defaultActionWhenConflictFound);
		}

		void Finish(Context c, ElementAssignment assignment)
		{
			if (c.actionElementMapToReplace != null)
				c.controllerMap.DeleteElementMap(c.actionElementMapToReplace.id);
			ActionElementMap map = c.controllerMap.CreateElementMap(assignment);
			if (InputMappedEvent != null)
				InputMappedEvent(new InputMappedEventData { actionElementMap = map });
			Stop();
		}
	}
}
