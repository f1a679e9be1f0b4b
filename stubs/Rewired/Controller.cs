// Stand-in for Rewired: Controller (the keyboard and the mouse here) and the gamepad templates the game looks glyphs up in.
using System;
using System.Collections.Generic;

namespace Rewired
{
	public class Controller
	{
		public readonly ControllerType type;
		public readonly int id;
		public readonly Guid hardwareTypeGuid;
		/// <summary>Gamepad layouts the controller fits; the keyboard and the mouse fit none.</summary>
		public readonly ControllerTemplate[] Templates = new ControllerTemplate[0];

		internal Controller(ControllerType type, int id)
		{
			this.type = type;
			this.id = id;
		}

		public int templateCount { get { return Templates.Length; } }
	}

	public class ControllerTemplate
	{
		/// <summary>The template's elements by the id of the controller element each stands for.</summary>
		public readonly Dictionary<int, ControllerTemplateElement> elements = new Dictionary<int, ControllerTemplateElement>();

		/// <summary>Fills results with the template elements the element map's element stands for; returns their number.</summary>
		public int GetElementTargets(ActionElementMap actionElementMap, IList<ControllerTemplateElementTarget> results)
		{
			results.Clear();
			ControllerTemplateElement element;
			if (elements.TryGetValue(actionElementMap.elementIdentifierId, out element))
				results.Add(new ControllerTemplateElementTarget(element));
			return results.Count;
		}
	}

	public class ControllerTemplateElement
	{
		public string descriptiveName;
	}

	public class ControllerTemplateElementTarget
	{
		public readonly ControllerTemplateElement element;

		public ControllerTemplateElementTarget(ControllerTemplateElement element) { this.element = element; }
	}
}
