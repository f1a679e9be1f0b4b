/*
 * Draws one stat as a row of bar sprites: bars below the base value are gray, bars below the bonus
 * limit take the bonus color, and the rest up to the total take the dark or light shift color.
 * Bars past the total are hidden, and the total is raised to at least the base.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseStatIcon : MonoBehaviour
{
	public List<tk2dTiledSprite> bars;
	public List<tk2dTiledSprite> Bars { get { return bars; } }
	public int BarsCount { get; protected set; }
	public int BonusCount { get; protected set; }

	public void SetBars( int baseCount, int bonusCount, int totalCount, EShift shiftType )
	{
		totalCount = Mathf.Max( baseCount, totalCount );

		BarsCount = totalCount;
		BonusCount = bonusCount;

		for( int i = 0; i < bars.Count; i++ )
		{
			// Ends any scale or color tween still running on the bar, such as a highlight pulse,
			// before recoloring it.
			ScaleTween.EndTween( bars[i].gameObject, false );
			ColorTween.EndTween( bars[i].gameObject, false, false, 0 );

			bars[i].gameObject.SetActive( i < totalCount );
			if( i < baseCount )
				bars[i].color = new Color( 0.4f, 0.4f, 0.4f );
			else if( i < bonusCount )
				bars[i].color = GameDefines.ColorBonusStats;
			else
			{
				if( shiftType == EShift.Dark )
					bars[i].color = GameDefines.ColorDarkShift;
				else
					bars[i].color = GameDefines.ColorLightShift;
			}
		}
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
