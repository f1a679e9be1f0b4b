// Stand-in for Rewired: ActionElementMap, one element (key) of a controller map bound to an action, pushing it one way.
using UnityEngine;

namespace Rewired
{
	public class ActionElementMap
	{
		public readonly int id;
		public readonly int actionId;
		public readonly ControllerElementType elementType;
		public readonly int elementIdentifierId;
		public readonly AxisRange axisRange;
		public readonly KeyCode keyCode;
		public readonly ModifierKeyFlags modifierKeyFlags;
		/// <summary>Which way the element pushes the action (a button of an axis action: positive or negative; else positive).</summary>
		public readonly Pole axisContribution;
		public readonly bool invert;

		internal ActionElementMap(int id, ElementAssignment a)
		{
			this.id = id;
			actionId = a.actionId;
			elementType = a.elementType;
			elementIdentifierId = a.elementIdentifierId;
			axisRange = a.axisRange;
			keyCode = a.keyCode;
			modifierKeyFlags = a.modifierKeyFlags;
			axisContribution = a.axisContribution;
			invert = a.invert;
		}

		/// <summary>The key's name, as the options menu shows it.</summary>
		public string elementIdentifierName { get { return KeyboardKeys.Name(elementIdentifierId); } }

		/// <summary>Whether the map belongs in an options field for that range: a Full field shows every map of the action,
		/// a Positive or Negative field those that push the action that way.</summary>
		public bool ShowInField(AxisRange fieldRange)
		{
			return fieldRange == AxisRange.Full || (fieldRange == AxisRange.Positive) == (axisContribution == Pole.Positive);
		}
	}
}
