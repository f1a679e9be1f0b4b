/*
 * Plays a floating text effect. After Delay, the text rises 10 units into place while fading from
 * transparent white to Color. It holds, then moves up another 10 units while fading out, and it
 * destroys itself 1.5 seconds after Delay.
 */
using UnityEngine;
public class LevelUpAnim : MonoBehaviour {

	public float Delay;
	public Color Color = Color.gray;

	void Start () {

		Timer.StartTimer( gameObject, Delay + 1.5f, OnAnimationFinished, false );
		// Starts fully transparent so nothing is visible during Delay.
		GetComponent<tk2dTextMesh>().color = new Color( 0.5f, 0.5f, 0.5f, 0 );

		Vector3 endPos = transform.localPosition + new Vector3( 0f, 0f, -1f );

		PositionTween.StartTween( gameObject, endPos + new Vector3( 0f, -10f, 0f ), endPos, 0.4f, PositionTween.Type.Linear, Delay );

		ColorTween.StartTween( gameObject, new Color( 1f, 1f, 1f, 0f ), new Color( 1, 1, 1, 1f ), 0.2f, ColorTween.Type.Linear, Delay, false, 0, false );
		ColorTween.QueueTween( gameObject, new Color( 1, 1, 1, 1 ), Color, 0.2f, ColorTween.Type.Linear );

		// The 0.9 delay holds the text in place before the exit rise and fade.
		PositionTween.QueueTween( gameObject, endPos, endPos + new Vector3( 0f, 10f, 0f ), 0.2f, PositionTween.Type.Linear, 0.9f );
		ColorTween.QueueTween( gameObject, Color, new Color( Color.r, Color.g, Color.b, 0 ), 0.2f, ColorTween.Type.Linear, 0.9f );
	}

	void OnAnimationFinished() {
		Destroy( gameObject );
	}
}
