/*
 * Draws a column of portraits for one combatant's reserve and fallen monsters, on that combatant's
 * side of the screen. Awake builds a fixed pool of views. Init binds the two lists and mirrors the
 * column left or right. Each frame, Update refills the pool from the lists, centers the used views
 * and hides the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackupMonsterList : MonoBehaviour
{
    public int MaxMonsterCount = 6;
    public float Spacing = 32;

    public GameObject MonsterViewPrefab;
    public tk2dTextMesh Backuptitle;

    protected List<Monster> backupMonsters;
    protected List<Monster> deadMonsters;
    protected List<BackupMonsterView> MonsterViews;
    protected int direction;

    private void Awake()
    {
        MonsterViews = new List<BackupMonsterView>();
        for (int i = 0; i < MaxMonsterCount; i++)
        {
            GameObject go = Instantiate(MonsterViewPrefab);
            go.transform.SetParent(transform, false);
            MonsterViews.Add(go.GetComponent<BackupMonsterView>());
            go.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public void Init(List<Monster> BackupMonsters, List<Monster> DeadMonsters, bool isPlayer)
    {
        SetVisible(true);
        // The player's list takes the sign opposite to CombatController.Direction; that sign then
        // flips the column's x to its side and picks the title anchor.
        direction = CombatController.Instance.Direction * (isPlayer ? -1 : 1);
        transform.localPosition = Utils.VectorChangeX(transform.localPosition, Mathf.Abs(transform.localPosition.x) * direction);
        // The lists are kept by reference, so later changes to them show on the next Update.
        backupMonsters = BackupMonsters;
        deadMonsters = DeadMonsters;
        Backuptitle.anchor = direction == -1 ? TextAnchor.LowerLeft : TextAnchor.LowerRight;
    }

    public void Clear()
    {
        SetVisible(false);
        backupMonsters = null;
        deadMonsters = null;
        for (int i = 0; i < MaxMonsterCount; i++)
        {
            MonsterViews[i].Clear();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Before Init or after Clear there is nothing bound, so the views are left as they are.
        if (backupMonsters == null || deadMonsters == null)
        {
            return;
        }

        int current = 0;
        foreach (var item in backupMonsters)
        {
            MonsterViews[current].UpdateView(item);
            current++;
        }
        foreach (var item in deadMonsters)
        {
            MonsterViews[current].UpdateView(item);
            current++;
        }
        for (int i = 0; i < MaxMonsterCount; i++)
        {
            if (i < current)
            {
                // Centers the column on y 0: with 3 views and Spacing 32, i = 0, 1 and 2 get y 32,
                // 0 and -32.
                MonsterViews[i].transform.localPosition = new Vector3(0, ((current - 1) / 2.0f - i) * Spacing, 0);
            }
            else
            {
                MonsterViews[i].Clear();
            }
        }
        // The title sits just above the column: 3 views give y 3 / 2 * 32 + 8 = 56.
        Backuptitle.transform.localPosition = new Vector3(Mathf.Abs(Backuptitle.transform.localPosition.x) * direction, current / 2.0f * Spacing + 8, 0);
    }
}
