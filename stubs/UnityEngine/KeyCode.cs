// Stand-in for the Unity engine: KeyCode, keyboard keys (the members the game and the InputField use, with Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Space = 32
	}
}
