/// <summary>
/// 复兴
/// </summary>
public class PassiveRestoration : PassiveSkill
{
	public float Chance = 0.5f;

    /// <summary>
    /// Each time an ally's regeneration triggers, a roll against Chance × intensity removes one
    /// random debuff from the monster passed in.
    /// </summary>
    public override void OnAllyRegenerationTrigger(Monster monster, float intensity)
    {
		if (UnityEngine.Random.Range(0.0f, 1f) >= this.Chance * intensity)
			return;
		monster.BuffManager.RemoveRandomDebuff();
	}
}
