/*
 * Passes a monster's stats to the five stat icons and can pulse the last bonus bar of one stat.
 * Each icon gets three values: the raw base value, the calculated value minus the shift bonus as
 * the bonus limit, and the calculated value as the total. With no monster, every icon is set to
 * zero bars.
 */
using UnityEngine;

public class BaseStatsView : MonoBehaviour
{
	public BaseStatIcon IconAttack;
	public BaseStatIcon IconMagic;
	public BaseStatIcon IconDefense;
	public BaseStatIcon IconHealth;
	public BaseStatIcon IconMana;

	public void DisplayBaseStats( Monster monster )
	{
		if( monster != null )
		{
			MonsterBaseStats shiftBonus = monster.GetShiftStats();

			// Example: base attack 3, calculated attack 7 and shift bonus 2 give SetBars(3, 5, 7):
			// bars 0 to 2 gray, bars 3 and 4 bonus colored, bars 5 and 6 shift colored.
			IconAttack.SetBars( monster.BaseStats.attack, monster.CalculatedBaseStats.attack - shiftBonus.attack, monster.CalculatedBaseStats.attack, monster.Shift );
			IconMagic.SetBars( monster.BaseStats.magic, monster.CalculatedBaseStats.magic - shiftBonus.magic, monster.CalculatedBaseStats.magic, monster.Shift );
			IconDefense.SetBars( monster.BaseStats.defense, monster.CalculatedBaseStats.defense - shiftBonus.defense, monster.CalculatedBaseStats.defense, monster.Shift );
			IconHealth.SetBars( monster.BaseStats.health, monster.CalculatedBaseStats.health - shiftBonus.health, monster.CalculatedBaseStats.health, monster.Shift );
			IconMana.SetBars( monster.BaseStats.mana, monster.CalculatedBaseStats.mana - shiftBonus.mana, monster.CalculatedBaseStats.mana, monster.Shift );
		}
		else
		{
			IconAttack.SetBars( 0, 0, 0, EShift.Normal );
			IconMagic.SetBars( 0, 0, 0, EShift.Normal );
			IconDefense.SetBars( 0, 0, 0, EShift.Normal );
			IconHealth.SetBars( 0, 0, 0, EShift.Normal );
			IconMana.SetBars( 0, 0, 0, EShift.Normal );
		}
	}

	public void HighlightLastStat( EStat stat )
	{
		// Index BonusCount - 1 is the last bar of the bonus range stored by the latest SetBars
		// call for this stat.
		tk2dTiledSprite bar = GetStatIcon( stat ).Bars[GetStatIcon( stat ).BonusCount - 1];

		// The bar shrinks from 25 times its size back to normal while fading from alpha 0 to its
		// current color, both over half a second.
		ScaleTween.StartTween( bar.gameObject, Vector2.one * 25, Vector2.one, 0.5f, ScaleTween.Type.Accelerated, 0.0f );
		var origColor = bar.color;
		var zeroAlpha = origColor;
		zeroAlpha.a = 0;
		ColorTween.StartTween( bar.gameObject, zeroAlpha, origColor, 0.5f, ColorTween.Type.Accelerate, 0.0f, false, 0, false );
	}

	public BaseStatIcon GetStatIcon( EStat stat )
	{
		switch( stat )
		{
			case EStat.Attack: return IconAttack;
			case EStat.Magic: return IconMagic;
			case EStat.Defense: return IconDefense;
			case EStat.Health: return IconHealth;
			case EStat.Mana: return IconMana;
			// Any other stat value returns the attack icon.
			default: return IconAttack;
		}
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
