// Stand-in for Rewired: InputManager, the scene component that runs Rewired each frame; here it gives InputMapper.Default its clock.
using UnityEngine;

namespace Rewired
{
	public class InputManager : MonoBehaviour
	{
		void Update()
		{
			InputMapper.Default.Tick(Time.deltaTime);
		}
	}
}
