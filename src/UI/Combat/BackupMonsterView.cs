/*
 * Shows one monster's portrait and a health bar scaled to its remaining health.
 */
using UnityEngine;

public class BackupMonsterView : MonoBehaviour {
    public MonsterPortrait MonsterPortrait;
    public tk2dSlicedSprite HealthBar;


    private Monster monster;

    public void UpdateView(Monster monster)
    {
        // Rebinds only when a different monster arrives, so the dead look is set at binding time.
        if(this.monster != monster)
        {
            this.monster = monster;
            gameObject.SetActive(true);

            MonsterPortrait.SetMonster(monster);
            MonsterPortrait.SetSelected(!monster.IsDead());
            HealthBar.color = monster.IsDead() ? new Color(.25f, .25f, .25f) : new Color(.5f, .5f, .5f);
        }
    }

    public void Clear()
    {
        gameObject.SetActive(false);
        monster = null;
    }

    // Update is called once per frame
    void Update()
    {
        if(monster != null)
        {
            // The float cast keeps the ratio fractional: 30 of 120 health gives an x scale of
            // 0.25.
            HealthBar.scale = new Vector3((float)monster.CurrentHealth / monster.MaxHealth, HealthBar.scale.y, 1);
        }
    }
}
