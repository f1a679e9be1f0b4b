// A weakness (Modifier > 0) or resistance (Modifier < 0) against an element or damage type.
public class PassiveElementModifier : PassiveSkill
{
	public EElement Element;
	public float Modifier;

	public override float GetElementalModifier(Monster monster, EElement element, EElement type, EElement ignoresResistance)
	{
		if (element != Element && type != Element)
		{
			return 0f;
		}
		if (Modifier < 0f && ignoresResistance == Element)
		{
			return 0f;
		}
		return Modifier;
	}
}
