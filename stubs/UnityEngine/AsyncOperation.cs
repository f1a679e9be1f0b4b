// Stand-in for the Unity engine: AsyncOperation, what UnloadSceneAsync returns (the game does not inspect it).
namespace UnityEngine
{
	public class AsyncOperation
	{
	}
}
