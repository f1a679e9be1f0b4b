// Stand-in for Rewired: ControllerMap, the element maps (key -> action) of one controller in one category and layout; saved as XML.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	public class ControllerMap
	{
		static int lastElementMapId;
		readonly List<ActionElementMap> maps = new List<ActionElementMap>();

		public readonly ControllerType controllerType;
		public int controllerId;
		public readonly int categoryId;
		public readonly int layoutId;
		public bool enabled = true;

		internal ControllerMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
		{
			this.controllerType = controllerType;
			this.controllerId = controllerId;
			this.categoryId = categoryId;
			this.layoutId = layoutId;
		}

		public IList<ActionElementMap> AllMaps { get { return maps.AsReadOnly(); } }

		public bool ContainsAction(string actionName) { return GetFirstElementMapWithAction(actionName) != null; }

		public List<ActionElementMap> ElementMapsWithAction(string actionName)
		{
			InputAction action = ReInput.mapping.GetAction(actionName);
			return maps.FindAll(m => action != null && m.actionId == action.id);
		}

		public ActionElementMap GetFirstElementMapWithAction(string actionName)
		{
			List<ActionElementMap> found = ElementMapsWithAction(actionName);
			return found.Count > 0 ? found[0] : null;
		}

		public ActionElementMap GetElementMap(int elementMapId) { return maps.Find(m => m.id == elementMapId); }

		public bool DeleteElementMap(int elementMapId) { return maps.RemoveAll(m => m.id == elementMapId) > 0; }

		/// <summary>True if another element map of this map already uses the element (key).</summary>
		public bool DoesElementAssignmentConflict(ActionElementMap elementMap)
		{
			return maps.Exists(m => m.elementIdentifierId == elementMap.elementIdentifierId && m.id != elementMap.id);
		}

		public ActionElementMap CreateElementMap(ElementAssignment assignment)
		{
			ActionElementMap map = new ActionElementMap(++lastElementMapId, assignment);
			maps.Add(map);
			return map;
		}

		public string ToXmlString()
		{
			XElement root = new XElement("ControllerMap", new XAttribute("categoryId", categoryId), new XAttribute("layoutId", layoutId));
			foreach (ActionElementMap m in maps)
			{
				root.Add(new XElement("ActionElementMap", new XAttribute("actionId", m.actionId), new XAttribute("elementType", m.elementType),
					new XAttribute("elementIdentifierId", m.elementIdentifierId), new XAttribute("axisRange", m.axisRange), new XAttribute("keyCode", (int)m.keyCode),
					new XAttribute("modifierKeyFlags", m.modifierKeyFlags), new XAttribute("axisContribution", m.axisContribution), new XAttribute("invert", m.invert)));
			}
			return root.ToString();
		}

		/// <summary>The map ToXmlString wrote, or null if the text is not XML.</summary>
		public static ControllerMap CreateFromXml(ControllerType controllerType, string xml)
		{
			XElement root;
			try { root = XElement.Parse(xml); }
			catch (XmlException) { return null; }
			ControllerMap map = new ControllerMap(controllerType, 0, (int)root.Attribute("categoryId"), (int)root.Attribute("layoutId"));
			foreach (XElement e in root.Elements("ActionElementMap"))
			{
				map.CreateElementMap(new ElementAssignment(controllerType, Parse<ControllerElementType>(e, "elementType"), (int)e.Attribute("elementIdentifierId"),
					Parse<AxisRange>(e, "axisRange"), (KeyCode)(int)e.Attribute("keyCode"), Parse<ModifierKeyFlags>(e, "modifierKeyFlags"),
					(int)e.Attribute("actionId"), Parse<Pole>(e, "axisContribution"), (bool)e.Attribute("invert")));
			}
			return map;
		}

		static T Parse<T>(XElement e, string attribute) { return (T)Enum.Parse(typeof(T), (string)e.Attribute(attribute)); }
	}
}
