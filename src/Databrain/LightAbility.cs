/*
 * Holds light radius, falloff and color settings for an explore ability whose CanBeUsed always
 * returns false.
 */
using UnityEngine;

public class LightAbility : ExploreAbility
{
	public float TotalRadius = 10;
	public float FalloffRadius = 5;

	public Color Color = Color.white;

	public bool OnlyApplyOnDarkAreas = false;
	public bool ApplyForEnemies = true;

	public override bool CanBeUsed()
	{
		return false;
	}
}
