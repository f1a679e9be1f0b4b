/*
 * While its AnimElement lives, repeatedly spawns lightning rays that end at the element's
 * TargetPosition. One ray is made at Start and another whenever Timer passes Frequency × the rays
 * made so far. Example: Frequency 0.05 gives rays near 0, 0.05 and 0.10 s, at most one per frame.
 */
using UnityEngine;

public class AnimElementLightning : MonoBehaviour
{
	public enum LightningType
	{
		CasterTargetArc,
		TargetLinear
	}

	public LightningType Type;
	public EOrientation CasterOrientation;
	public Vector3 StartOffset;
	public GameObject LightningRayPrefab;
	public float Frequency = .05f;
	public FloatRange Arc = new FloatRange(50, 100);

	protected AnimElement animElement;
	protected int counter;
	protected float timer;

	private void Start ()
	{
		animElement = GetComponent<AnimElement>();
		CreateLightning();
	}

	private void CreateLightning ()
	{
		LightningRay lightning = ((GameObject)Instantiate(LightningRayPrefab)).GetComponent<LightningRay>();
		Vector3 startOffset = StartOffset;
		// The horizontal offset follows the caster's Direction so the start point mirrors with the
		// caster.
		startOffset.x *= animElement.Caster.Direction;
		Vector3 start;
		if (Type == LightningType.CasterTargetArc)
		{
			start = Utils.GetOrientationPosition(animElement.Caster, CasterOrientation) + startOffset;
		}
		else
		{
			start = animElement.TargetPosition + startOffset;
		}
		// Each ray takes a fresh random arc value from the Arc range.
		lightning.Init(start, animElement.TargetPosition, Arc.Random());
		counter++;
	}

	private void Update ()
	{
		timer += Time.deltaTime;
		if (timer > Frequency * counter)
		{
			CreateLightning();
		}
	}
}
