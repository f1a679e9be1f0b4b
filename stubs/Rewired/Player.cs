// Stand-in for Rewired: Player, one player's actions (answered from ReInput.Feed) and controller maps.
using System.Collections.Generic;

namespace Rewired
{
	public class Player
	{
		public readonly int id;
		public readonly ControllerHelper controllers = new ControllerHelper();

		internal Player(int id)
		{
			this.id = id;
			controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
		}

		public bool GetButton(string actionName) { return GetAxis(actionName) != 0f; }
		public bool GetButtonDown(string actionName) { return GetAxis(actionName) != 0f && GetAxisPrev(actionName) == 0f; }
		public bool GetButtonUp(string actionName) { return GetAxis(actionName) == 0f && GetAxisPrev(actionName) != 0f; }
		public float GetAxis(string actionName) { return ReInput.Feed.Value(this, actionName, false); }
		public float GetAxisPrev(string actionName) { return ReInput.Feed.Value(this, actionName, true); }

		/// <summary>The player's keyboard maps, for saving.</summary>
		public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
		{
			return new PlayerSaveData(controllers.maps.GetMaps(ControllerType.Keyboard, 0).ConvertAll(m => new ControllerMapSaveData(m)).ToArray());
		}

		public sealed class ControllerHelper
		{
			public readonly MapHelper maps = new MapHelper();

			public Controller Keyboard { get { return ReInput.controllers.Keyboard; } }

			public Controller GetController(ControllerType controllerType, int controllerId) { return ReInput.controllers.GetController(controllerType, controllerId); }

			/// <summary>The controller last fed input (the keyboard), or null before any.</summary>
			public Controller GetLastActiveController() { return ReInput.Feed.lastActive; }

			public sealed class MapHelper
			{
				// The one map category and the one layout are both named "Default", id 0.
				readonly List<ControllerMap> all = new List<ControllerMap>();

				public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
				{
					return GetMap(controllerType, controllerId, categoryName == "Default" ? 0 : -1, layoutName == "Default" ? 0 : -1);
				}

				public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
				{
					return all.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
				}

				public List<ControllerMap> GetMaps(ControllerType controllerType, int controllerId)
				{
					return all.FindAll(m => m.controllerType == controllerType && m.controllerId == controllerId);
				}

				public ActionElementMap GetFirstElementMapWithAction(Controller controller, string actionName, bool skipDisabledMaps)
				{
					foreach (ControllerMap map in GetMaps(controller.type, controller.id))
					{
						ActionElementMap element = skipDisabledMaps && !map.enabled ? null : map.GetFirstElementMapWithAction(actionName);
						if (element != null)
							return element;
					}
					return null;
				}

				public void ClearMaps(ControllerType controllerType, bool allMapsInCategory) { all.RemoveAll(m => m.controllerType == controllerType); }

				/// <summary>Adds a map read from ToXmlString's text, in place of the one of the same category and layout.</summary>
				public void AddMapFromXml(ControllerType controllerType, int controllerId, string xml)
				{
					ControllerMap map = ControllerMap.CreateFromXml(controllerType, xml);
					if (map == null)
						return;
					map.controllerId = controllerId;
					all.Remove(GetMap(controllerType, controllerId, map.categoryId, map.layoutId));
					all.Add(map);
				}

				public void AddMapsFromXml(ControllerType controllerType, int controllerId, IEnumerable<string> xmls)
				{
					foreach (string xml in xmls)
						AddMapFromXml(controllerType, controllerId, xml);
				}

				/// <summary>Puts the default maps back in place of the controller type's maps.</summary>
				public void LoadDefaultMaps(ControllerType controllerType)
				{
					ClearMaps(controllerType, true);
					ControllerMap map = ReInput.mapping.GetControllerMapInstance(ReInput.controllers.GetController(controllerType, 0), 0, 0);
					if (map != null)
						all.Add(map);
				}
			}
		}
	}
}
