/// <summary>
/// Reports ToElement as ignored for damage actions whose element is ToElement or NoElement; for any
/// other element nothing is ignored.
/// </summary>
public class PassiveShiftNeutralElement : PassiveSkill
{
	public EElement ToElement;

	public override EElement GetIgnoreElement(ActionDamage action)
	{
		if (action.Element == this.ToElement || action.Element == EElement.NoElement)
		{
			return this.ToElement;
		}
		return EElement.NoElement;
	}
}
