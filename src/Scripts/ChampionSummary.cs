/*
 * Fills one menu row with a monster's name, level, animated sprite, score points and a row of
 * stars, and animates those stars each frame. SetMonster does the filling and hides the row when
 * given null. Awake prepares the visuals component and the base sprite position that SetMonster
 * relies on.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChampionSummary : MonoBehaviour
{
    public Monster Monster { get; protected set; }
    public int LevelValue { get; protected set; }
    public MonsterVisuals MonsterVisuals { get; protected set; }

    public tk2dTextMesh Level;
    public tk2dTextMesh Name;

    public tk2dSprite MonsterSprite;
    public tk2dSpriteAnimator MonsterAnimator;

    public GameObject Root;
    public MenuListItem MenuItem;

    public tk2dSlicedSprite Background;

    public List<tk2dSprite> Stars;
    public tk2dTextMesh ScorePoints;
    protected int score;

    protected Vector3 originalMonsterPos;

    public void SetMonster(Monster monster)
    {
        Root.gameObject.SetActive(monster != null);
        Monster = monster;
        if (monster != null)
        {
            MonsterSprite.gameObject.SetActive(true);
            Level.gameObject.SetActive(true);

            // Never below the player's current spawn level: an encounter level of 10 with a spawn
            // level of 14 gives 14.
            LevelValue = Mathf.Max(monster.GetComponent<SkillManager>().GetChampionPassive().EncounterLevel, PlayerController.Instance.CurrentSpawnLevel);
            Level.text = "Lvl " + LevelValue;

            Name.text = monster.GetName();
            MonsterSprite.SetSprite(monster.GetComponent<tk2dBaseSprite>().spriteId);
            MonsterAnimator.Library = monster.GetComponent<tk2dSpriteAnimator>().Library;
            MonsterAnimator.Play("idle");
            // Offset from the position captured in Awake, so repeated calls don't stack offsets.
            MonsterSprite.transform.localPosition = Utils.GetUIMonsterPosition(originalMonsterPos, monster, 3);

            MonsterVisuals.Init(monster, MonsterAnimator, true);
            // Stored for Update, which lights this many stars.
            score = ProgressManager.Instance.GetChampionScore(monster);

            ScorePoints.text = Utils.LOCA("Score:", ELoca.UI) + GameDefines.GetSpaceChar() + ProgressManager.Instance.GetChampionPoints(monster);
        }
    }

    private void Awake()
    {
        MonsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();                        // needs to be awake or else it gets called before Init
        originalMonsterPos = MonsterSprite.transform.localPosition;
    }

    private void Update()
    {
        // With a score of 3, stars 0 to 2 pulse in orange at their own speeds and the rest are
        // gray; the star at index 5 uses its own color and pulse, both when lit and unlit.
        for (int i = 0; i < Stars.Count; ++i)
        {
            if (i < score)
            {
                float sinLight = i == 5 ? Mathf.Sin(Time.timeSinceLevelLoad * 7) : Mathf.Sin(Time.timeSinceLevelLoad * (3 + i) + i);
                Stars[i].color = i == 5 ?
                    new Color(0.15f, 0.45f + 0.05f * sinLight, 0.40f + 0.1f * sinLight) :
                    new Color(0.5f, 0.3f + 0.1f * sinLight, 0);
            }
            else
            {
                Stars[i].color = i == 5 ? GameDefines.GrayZeroA : new Color(0.25f, 0.25f, 0.25f);
            }
        }
    }
}
