/*
 * Tints the action's target monster once after Delay, using ColorTween. didStart is set even when
 * no target exists, so no retry happens.
 */
using UnityEngine;

public class AnimElementColorTarget : MonoBehaviour
{
	public float Delay;
	public Color StartColor = Color.gray;
	public Color EndColor = Color.white;
	public ColorTween.Type Type = ColorTween.Type.PulseOnce;
	public float Duration = 1f;
	private bool didStart = false;

	private void Update ()
	{
		Delay -= Time.deltaTime;
		if ( Delay <= 0 && !didStart)
		{
			StartTween();
		}
	}

	private void StartTween ()
	{
		Monster monster = GetComponent<AnimElement>().Target;
		if (monster != null)
		{
			ColorTween.StartTween(monster.gameObject, StartColor, EndColor, Duration, Type);
		}
		didStart = true;
	}
}
