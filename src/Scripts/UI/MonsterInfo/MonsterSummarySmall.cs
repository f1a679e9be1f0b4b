/*
 * Shows a small monster card in a selection list, with level, name and portrait. Being highlighted
 * or selected makes the card bright gray; otherwise it is dimmed. A non-negative selection index
 * also shows the glow border and puts a colored 1-based number before the name. SetMonster
 * restarts an endless gray pulse on the glow border each time it is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterSummarySmall : MonoBehaviour {

	public tk2dTextMesh Level;
	public tk2dTextMesh Name;

	public MonsterPortrait Monster;

	public GameObject Root;

	public MenuListItem MenuItem;

	public tk2dSlicedSprite Background;
	public tk2dSlicedSprite GlowBorder;

	public tk2dSlicedSprite ConfirmOverlay;

	public List<Color> SelectedMonsterColors;

	protected Monster monster;

	public int SelectedMonsterIndex {
		get;
		protected set;
	}

	public bool IsHighlighted {
		get;
		protected set;
	}

	public Monster GetMonster() {
		return monster;
	}

	/// <summary>
	/// The name is not written here. It appears once SetSelected or SetHighlighted runs
	/// UpdateVisuals.
	/// </summary>
	public void SetMonster(Monster monster) {

		this.monster = monster;

		Root.gameObject.SetActive( monster != null );

		if( monster != null ) {
			Level.text = "Lvl " + monster.Level;
			Monster.SetSelected( true );
			Monster.SetMonster( monster );
		}

		ColorTween.StartTween( GlowBorder.gameObject, GameDefines.Gray, GameDefines.GrayAlpha( 0.3f ), 0.75f, ColorTween.Type.PulseEndless );
	}

	public void SetHighlighted( bool isHighlighted ) {

		IsHighlighted = isHighlighted;

		UpdateVisuals();
	}

	public void SetSelected( int index ) {

		SelectedMonsterIndex = index;
		
		UpdateVisuals();
	}

	protected void UpdateVisuals() {

		// For an empty slot, only the background is dimmed, and the other fields keep their last
		// values.
		if ( null == monster ) {

			Background.color = new Color( 0.4f, 0.4f, 0.4f );
			return;
		}
			

		Color color = SelectedMonsterIndex >= 0 || IsHighlighted ? GameDefines.Gray : new Color( 0.25f, 0.25f, 0.25f );

		Monster.SetSelected( SelectedMonsterIndex >= 0 || IsHighlighted );
				
		Level.color = color;
		Name.color = color;

		Background.color = SelectedMonsterIndex >= 0 || IsHighlighted ? GameDefines.Gray : new Color( 0.4f, 0.4f, 0.4f ); 

		if ( IsHighlighted ) {
			Monster.UpdateAnimation( true );
		}

		GlowBorder.gameObject.SetActive( SelectedMonsterIndex >= 0 );

		if ( SelectedMonsterIndex >= 0 ) {
			// SelectedMonsterColors needs an entry for each selection index, or the indexing
			// throws. For example, index 0 gives a colored "1", then ". " and the name.
			Name.text = GameDefines.RGBToHex( SelectedMonsterColors[SelectedMonsterIndex] ) +
						( SelectedMonsterIndex + 1 ) + GameDefines.ColorCodeNormal + ". " + monster.GetName();
		} else {
			Name.text = monster.GetName();
		}
	}
}
