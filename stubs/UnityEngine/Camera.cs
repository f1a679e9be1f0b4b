// Stand-in for the Unity engine: Camera, an orthographic view over the whole screen, centred on its transform's position.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>Half the view's height in world units.</summary>
		public float orthographicSize { get; set; } = 5f;

		/// <summary>Screen pixels of a world point (origin bottom left); z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float pixelsPerUnit = Screen.height / (2f * orthographicSize);
			return new Vector3(
				Screen.width / 2f + (position.x - eye.x) * pixelsPerUnit,
				Screen.height / 2f + (position.y - eye.y) * pixelsPerUnit,
				position.z - eye.z);
		}
	}
}
