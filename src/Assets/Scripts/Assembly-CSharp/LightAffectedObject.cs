/*
 * Makes a sprite take on light colours. On Awake the object saves the sprite's starting tint and
 * adds itself to the GameController's LightAffectedObjects list; OnDestroy removes it again. Each
 * UpdateColor call raises the stored light colour and tints the sprite with that colour times the
 * saved tint.
 */
using UnityEngine;

public class LightAffectedObject : MonoBehaviour
{
	public Color AffectedColor { get; set; }

	public bool ApplyToChildren;

	public bool PauseDuringCombat;

	protected Color originalColor;

	private void Awake()
	{
		// With no GameController present, the object never registers, and originalColor stays at
		// its default value.
		if (!(GameController.Instance == null))
		{
			tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
			if (sprite != null)
			{
				originalColor = sprite.color;
			}
			GameController.Instance.LightAffectedObjects.Add(this);
			// Only direct children get a component here, since each new one has ApplyToChildren
			// false.
			if (ApplyToChildren)
			{
				foreach (Transform item in base.transform)
				{
					item.gameObject.AddComponent<LightAffectedObject>();
				}
			}
		}
	}

	public void UpdateColor(Color color)
	{
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		// Each channel keeps the larger of the stored and the incoming value, so repeated calls
		// can only brighten. For example, stored (0.2, 0.5, 0) and incoming (0.4, 0.1, 0) give
		// (0.4, 0.5, 0).
		AffectedColor = new Color(Mathf.Max(AffectedColor.r, color.r), Mathf.Max(AffectedColor.g, color.g), Mathf.Max(AffectedColor.b, color.b));
		if (sprite != null)
		{
			// Alpha keeps the sprite's current value, so fades done elsewhere are not undone by
			// lighting.
			sprite.color = new Color(AffectedColor.r * originalColor.r, AffectedColor.g * originalColor.g, AffectedColor.b * originalColor.b, sprite.color.a);
		}
	}

	private void OnDestroy()
	{
		if (GameController.Instance != null)
		{
			GameController.Instance.LightAffectedObjects.Remove(this);
		}
	}
}
