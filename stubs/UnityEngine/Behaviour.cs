// Stand-in for the Unity engine: Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled)
					return;
				isEnabled = value;
				EngineLoop.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && owner.activeInHierarchy; } }
	}
}
