/// <summary>
/// When the owner applies a debuff to an enemy outside a preview, it rolls Chance times intensity
/// to gain a random buff itself. A null action skips the preview check.
/// </summary>
public class PassiveMystify : PassiveSkill
{
	public float Chance = 0.5f;

    public override void OnApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType, float intensity)
    {
		if (action != null && IsPreview(action))
            return;
        if (UnityEngine.Random.Range(0.0f, 1f) < Chance * intensity)
            applier.BuffManager.AddRandomBuff(new BuffSourceChain(this, applier));
	}
}
