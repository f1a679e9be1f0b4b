/*
 * Drives a full-screen colour overlay through ColorTween, which can fade to a colour, fade away
 * from it, or flash it. Instance is the overlay that UIController holds. Each method activates the
 * object before starting its tween.
 */
using UnityEngine;

public class OverlayController : MonoBehaviour
{
	public static OverlayController Instance
	{
		get
		{
			return UIController.Instance.Overlay;
		}
	}

	private void Update()
	{
	}

	public void StartFadeOut(Color color, float duration)
	{
		base.gameObject.SetActive(true);
		// Fading out runs from transparent to the given colour, which ends with the screen
		// covered.
		ColorTween.StartTween(base.gameObject, new Color(color.r, color.g, color.b, 0f), color, duration, ColorTween.Type.Linear, 0f, false, 0, false);
	}

	public void StartFadeIn(Color color, float duration)
	{
		base.gameObject.SetActive(true);
		ColorTween.StartTween(base.gameObject, color, new Color(color.r, color.g, color.b, 0f), duration, ColorTween.Type.Linear, 0.1f, false, 0, false);
	}

	/// <summary>
	/// With stayDuration, the flash is two tweens of duration/2 each: one up to the colour, then a
	/// queued one back to transparent that receives stayDuration. For example, a duration of 1
	/// gives 0.5 s each. Without it, one PulseOnce tween spans the full duration.
	/// </summary>
	public void StartFlash(Color color, float duration, float stayDuration = 0f)
	{
		base.gameObject.SetActive(true);
		if (stayDuration > 0f)
		{
			ColorTween.StartTween(base.gameObject, new Color(color.r, color.g, color.b, 0f), color, duration / 2f, ColorTween.Type.Linear, 0f, false, 0, false);
			ColorTween.QueueTween(base.gameObject, color, new Color(color.r, color.g, color.b, 0f), duration / 2f, ColorTween.Type.Linear, stayDuration, false, 0);
			return;
		}
		ColorTween.StartTween(base.gameObject, new Color(color.r, color.g, color.b, 0f), color, duration, ColorTween.Type.PulseOnce, 0f, false, 0, false);
	}
}
