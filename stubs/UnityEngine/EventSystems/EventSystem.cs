// Stand-in for the Unity engine: EventSystem, which keeps the selected UI object; selecting an InputField focuses it,
// deselecting ends its edit.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

		/// <summary>The first enabled event system (setting one moves it to the front).</summary>
		public static EventSystem current
		{
			get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
			set
			{
				int index = enabledSystems.IndexOf(value);
				if (index > 0)
				{
					enabledSystems.RemoveAt(index);
					enabledSystems.Insert(0, value);
				}
			}
		}

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			if (selected == currentSelectedGameObject)
				return;
			GameObject previous = currentSelectedGameObject;
			currentSelectedGameObject = selected;
			if (previous != null)
				foreach (InputField field in previous.GetComponents<InputField>())
					field.DeactivateInputField();
			if (selected != null)
				foreach (InputField field in selected.GetComponents<InputField>())
					field.ActivateInputField();
		}

		void OnEnable() { enabledSystems.Add(this); }
		void OnDisable() { enabledSystems.Remove(this); }
	}
}
