// Stand-in for 2D Toolkit: tk2dCamera, the pixel-perfect camera; the world rectangle it shows and its zoom.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	/// <summary>The shown rectangle in world units around the camera: the game's 480x270 pixel screen.</summary>
	public Rect ScreenExtents = new Rect(-240f, -135f, 480f, 270f);
	public float ZoomFactor = 1f;
}
