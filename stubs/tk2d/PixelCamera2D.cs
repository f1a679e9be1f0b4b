// Stand-in for 2D Toolkit: PixelCamera2D, the pixel camera that blurs the picture (the combat start) and renders through a second camera.
using UnityEngine;

public class PixelCamera2D : MonoBehaviour
{
	/// <summary>Blurs the picture by an amount 0..1; nothing is drawn here, so there is nothing to blur.</summary>
	public void SetBlur(float blur) { }

	/// <summary>Fits the second camera to a new screen size; nothing is drawn here, so there is nothing to fit.</summary>
	public void UpdateSecondCam() { }
}
