// Stand-in for Rewired: ElementAssignment, what a new element map is made from, and the enums that describe it.
using UnityEngine;

namespace Rewired
{
	public struct ElementAssignment
	{
		public ControllerType type;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public AxisRange axisRange;
		public KeyCode keyCode;
		public ModifierKeyFlags modifierKeyFlags;
		public int actionId;
		public Pole axisContribution;
		public bool invert;

		public ElementAssignment(ControllerType type, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyCode,
			ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert)
		{
			this.type = type;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.axisRange = axisRange;
			this.keyCode = keyCode;
			this.modifierKeyFlags = modifierKeyFlags;
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			this.invert = invert;
		}
	}

	public enum ControllerType { Keyboard, Mouse, Joystick }

	public enum ControllerElementType { Axis, Button }

	public enum AxisRange { Full, Positive, Negative }

	public enum Pole { Positive, Negative }

	public enum ModifierKeyFlags { None }
}
