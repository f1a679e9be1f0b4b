/*
 * Side panel that describes one monster: its name and level, plus either its recent meals or its
 * current stats. Open fills the chosen half, hides the other, and slides the background in from
 * the right by its own width. Close slides it back out but leaves the GameObject active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MonsterSelectorInfo : MonoBehaviour
{
    public tk2dTextMesh Name;
    public tk2dTextMesh Level;
    public List<tk2dTextMesh> FoodTexts;
    public tk2dTiledSprite Background;
    public GameObject RecentMealRoot;
    public GameObject StatsRoot;

    public tk2dTextMesh AttackValue;
    public tk2dTextMesh MagicValue;
    public tk2dTextMesh DefenseValue;
    public tk2dTextMesh HealthValue;
    public tk2dTextMesh ManaValue;

	/// <summary>
	/// Local position captured in Awake. The slide-in ends here and the slide-out starts here.
	/// </summary>
	protected Vector3 originalPos;
	/// <summary>
	/// Makes Close do nothing unless Open has run since the last Close.
	/// </summary>
	protected bool isOpen = false;
	
	void Awake()
	{
		originalPos = transform.localPosition;
	}

    void Start()
    {
        gameObject.SetActive(false);
    }
	
	public void Open(Monster monster, bool showFoodInfo)
    {
        RecentMealRoot.SetActive(showFoodInfo);
        StatsRoot.SetActive(!showFoodInfo);
		isOpen = true;
        if (showFoodInfo)
        {
            for (int i = 0; i < FoodTexts.Count; i++)
            {
                if (monster.RecentMeals.Count > i)
                {
                    FoodTexts[i].text = GameDefines.FormatTextAsInfo(monster.RecentMeals[i].GetName()) + "\n    " + monster.RecentMeals[i].GetTooltip();
                }
                else
                {
                    FoodTexts[i].text = "---";
                }
            }
        }
        else
        {        
            AttackValue.text = monster.CurrentStats.attack.ToString();
            MagicValue.text = monster.CurrentStats.magic.ToString();
            DefenseValue.text = monster.CurrentStats.defense.ToString();
            HealthValue.text = monster.CurrentStats.health.ToString();
            ManaValue.text = monster.CurrentStats.mana.ToString();
        }
        Name.text = monster.GetName();
		Level.text = "Lvl " + monster.Level;
        gameObject.SetActive(true);
        // The start point is originalPos moved right by the background's width. The panel
        // decelerates in over 0.2 seconds and slides out linearly over 0.1 seconds.
        Vector3 openPos = originalPos + Vector3.right * Background.dimensions.x;
        PositionTween.StartTween(Background.gameObject, openPos, originalPos, 0.2f, PositionTween.Type.Decelerated, 0.0f);
	}

	public void Close()
	{
		if (isOpen)
        {
            Vector3 openPos = originalPos + Vector3.right * Background.dimensions.x;
            PositionTween.StartTween(Background.gameObject, originalPos, openPos, 0.1f, PositionTween.Type.Linear, 0.0f);
			isOpen = false;
		}
	}
}
