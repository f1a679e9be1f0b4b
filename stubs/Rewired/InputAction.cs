// Stand-in for Rewired: InputAction (an action's id and name) and what InputMapper reports about an assignment and its conflicts.
namespace Rewired
{
	public class InputAction
	{
		public readonly int id;
		public readonly string name;

		internal InputAction(int id, string name)
		{
			this.id = id;
			this.name = name;
		}
	}

	public class ElementAssignmentInfo
	{
		public readonly InputAction action;

		internal ElementAssignmentInfo(InputAction action) { this.action = action; }
	}

	public class ElementAssignmentConflictInfo
	{
		public readonly InputAction action;
		public readonly ActionElementMap elementMap;

		internal ElementAssignmentConflictInfo(InputAction action, ActionElementMap elementMap)
		{
			this.action = action;
			this.elementMap = elementMap;
		}
	}
}
