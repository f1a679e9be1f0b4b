/*
 * Floating combat text. InitText or InitDamage sets the string, colour and drift side and enters
 * the Float state. Each frame, Update advances the state machine and moves the object by a
 * velocity that FloatAcceleration bends over time. After FloatDuration the state switches to Fade,
 * which tweens the text and indicator to transparent, and when FadeDuration ends the object
 * destroys itself. Awake must run before the init calls because it creates the state machine they
 * use.
 */
using System;

using UnityEngine;

public class DamageNumber : MonoBehaviour
{
	public enum IndicatorType
	{
		Weak,
		Neutral,
		Resist
	}

	protected enum States
	{
		Float,
		Fade
	}

	[SerializeField]
	private tk2dSprite Indicator;

	[SerializeField]
	private float PulseDuration = 0.2f;

	[SerializeField]
	private float FloatDuration = 1f;

	[SerializeField]
	private float FadeDuration = 1f;

	[SerializeField]
	private Vector2 FloatSpeed = new Vector2(10f, 50f);

	[SerializeField]
	private Vector2 FloatAcceleration = new Vector2(0f, -30f);

	[SerializeField]
	private float PulseScale = 2f;

	private tk2dTextMesh text;

	public Vector2 CurrentSpeed { get; set; }

	private StateMachine<DamageNumber.States> state;

	/// <summary>
	/// Multiplies the horizontal speed and acceleration, so its sign picks which side the number
	/// drifts toward.
	/// </summary>
	private int direction;

	private void Awake()
	{
		this.text = base.GetComponent<tk2dTextMesh>();
		this.state = new StateMachine<DamageNumber.States>();
		// Float has no timeout handler of its own; when it expires it simply hands over to Fade.
		this.state.GetState(DamageNumber.States.Float).FollowUpState = DamageNumber.States.Fade;
		this.state.GetState(DamageNumber.States.Float).StateDefaultDuration = this.FloatDuration;
		this.state.GetState(DamageNumber.States.Fade).StateEnterFunction = new StateFunction(this.OnFadeStart);
		this.state.GetState(DamageNumber.States.Fade).TimeoutFunction = new StateFunction(this.OnFadeFinished);
		this.state.GetState(DamageNumber.States.Fade).StateDefaultDuration = this.FadeDuration;
	}

	public void InitText(string text, int direction, Color color, bool pulse, DamageNumber.IndicatorType indicatorType = DamageNumber.IndicatorType.Neutral)
	{
		this.text.text = text;
		this.direction = direction;
		this.text.color = color;
		this.state.SetState(DamageNumber.States.Float, 0f);
		if (pulse)
		{
			ScaleTween.StartTween(base.gameObject, Vector2.one, Vector2.one * this.PulseScale, this.PulseDuration, ScaleTween.Type.PulseOnce, 0f);
		}
		// With the default speed (10, 50) and direction -1, the number starts at (-10, 50), and
		// the acceleration (0, -30) then pulls it downward.
		this.CurrentSpeed = new Vector2(this.FloatSpeed.x * (float)direction, this.FloatSpeed.y);
		if (this.Indicator != null)
		{
			// Neutral hides the indicator. Its sprite and offset are still set, using the
			// resistance sprite for both Neutral and Resist.
			this.Indicator.gameObject.SetActive(indicatorType != DamageNumber.IndicatorType.Neutral);
			this.Indicator.SetSprite((indicatorType != DamageNumber.IndicatorType.Weak) ? "ResistanceSign" : "WeaknessSign");
			// Sits to the right of the text centre by half the estimated text width, rounded, plus
			// 5. The weakness sign sits one unit higher than the resistance sign.
			this.Indicator.transform.localPosition = new Vector3((float)Mathf.RoundToInt(this.text.GetEstimatedMeshBoundsForString(text).size.x / 2f) + 5f, (float)((indicatorType != DamageNumber.IndicatorType.Weak) ? -1 : 0), 0f);
		}
	}

	public void InitDamage(int number, int direction, float damageModifier = 1f, bool showMiss = true)
	{
		DamageNumber.IndicatorType indicatorType = DamageNumber.IndicatorType.Neutral;
		// Above 1.2 marks a weakness hit and below 0.8 a resisted one, the same 1.2 threshold
		// CombatResult counts.
		if (damageModifier > 1.2f)
		{
			indicatorType = DamageNumber.IndicatorType.Weak;
		}
		else if (damageModifier < 0.8f)
		{
			indicatorType = DamageNumber.IndicatorType.Resist;
		}
		// Zero shows the localized miss text unless showMiss is false. Both paths keep the current
		// text colour.
		if (number != 0 || !showMiss)
		{
			this.InitText(number.ToString(), direction, this.text.color, true, indicatorType);
		}
		else
		{
			this.InitText(Utils.LOCA("miss", ELoca.UI), direction, this.text.color, true, DamageNumber.IndicatorType.Neutral);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		this.state.Update();
		Vector2 acceleration = this.FloatAcceleration;
		acceleration.x *= (float)this.direction;
		this.CurrentSpeed += acceleration * Time.deltaTime;
		base.transform.position = base.transform.position + (Vector3)this.CurrentSpeed * Time.deltaTime;
	}

	public void OnFadeStart()
	{
		Color color = this.text.color;
		color.a = 0f;
		ColorTween.StartTween(base.gameObject, this.text.color, color, this.FadeDuration, ColorTween.Type.Linear, 0f, false, 0, false);
		if (this.Indicator != null)
		{
			ColorTween.StartTween(this.Indicator.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, this.FadeDuration, ColorTween.Type.Linear, 0f, false, 0, false);
		}
	}

	public void OnFadeFinished()
	{
		// Runs when the Fade timer expires and ends the number's lifetime.
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
