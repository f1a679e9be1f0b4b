/*
 * Freezes the action's targets after Delay and releases them Duration later: frozen monsters get
 * an outline, a blue tint and a paused animator, staggered by PerEnemyDelay per target. Update
 * drives both steps and disables the component after the release.
 */
using UnityEngine;

public class ActionFreeze : ActionModifier
{
    public float Strength = 2;
    public float PerEnemyDelay = 0.2f;
    public float PerEnemyBreakDelay = 0.2f;
	
	public float Delay;
    public float Duration;

    private float timer = 0;
    private bool isFrozen;

	// Use this for initialization
	void Start ()
	{
		// A zero delay freezes at once; Update then sees isFrozen and only waits for the release.
		if (Delay == 0)
			Freeze();
	}

    private void Freeze()
    {
        isFrozen = true;

        ExecuteOnTargets(FreezeMonster, PerEnemyDelay);
    }

    void FreezeMonster(Monster monster)
    {
        MonsterOutline outline = monster.GetComponent<MonsterOutline>();
        if (outline == null)
            outline = monster.gameObject.AddComponent<MonsterOutline>();

        outline.Init(new Color(0.6f, 1, 1, 0.6f), Strength, 1, true);
        monster.Sprite.color = new Color(0.2f, 0.4f, 0.8f, 1);
        monster.Animator.Pause();
        ColorTweenOverwriter.Add(monster.gameObject, false);
    }

    /// <summary>
    /// Relies on the outline added by FreezeMonster; releases are staggered by the freeze and break
    /// delays combined.
    /// </summary>
    void UnfreezeMonster(Monster monster)
    {
        MonsterOutline outline = monster.GetComponent<MonsterOutline>();
        outline.Shutdown();
        outline.enabled = false;
        monster.Sprite.color = Color.gray;
        monster.Animator.Resume();
        ColorTweenOverwriter.Disable(monster.gameObject, false);
    }


	// Update is called once per frame
	void Update ()
	{
        timer += Time.deltaTime;

        if (isFrozen == false && timer >= Delay)
            Freeze();
        else if (isFrozen && timer > Delay + Duration)
        {
            ExecuteOnTargets(UnfreezeMonster, PerEnemyDelay + PerEnemyBreakDelay);

            enabled = false;
        }
	}
}
