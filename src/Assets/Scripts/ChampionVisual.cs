using UnityEngine;

// Pulsing outline around a champion; it fades out when the champion dies
public class ChampionVisual : MonoBehaviour
{
	private static readonly Color OutlineColor = new Color(1f, 0.8f, 0.2f, 1f);
	private const float PulseSpeed = 3f;
	private const float FadeOutTime = 0.3f;

	private MonsterOutline outline;
	private float alpha = 1f;
	private bool isDying;

	void Start()
	{
		outline = GetComponent<MonsterOutline>();
		if (outline == null)
		{
			outline = gameObject.AddComponent<MonsterOutline>();
		}
		outline.Init(OutlineColor, 1f);
	}

	void Update()
	{
		if (isDying)
		{
			alpha -= Time.deltaTime / FadeOutTime;
			if (alpha <= 0f)
			{
				outline.Shutdown();
				enabled = false;
				return;
			}
		}

		float pulse = 0.6f + 0.4f * Mathf.Sin(Time.time * PulseSpeed);
		outline.UpdateColor(OutlineColor.ColorChangeAlpha(pulse * alpha));
	}

	public void StartDying()
	{
		isDying = true;
	}
}
