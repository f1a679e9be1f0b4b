// Stand-in for the Unity engine: MeshRenderer, the renderer of meshes such as text and sprites.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
