/*
 * Shows one save file in the load menu: the player's character and name, plus up to six party
 * monsters. A null save shows the empty tag instead. SetSelected switches the player between
 * walking and idle animation, and SetExpanded shortens long names when the slot is collapsed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveGameSlot : MonoBehaviour
{
	public SaveGameData SaveData { get; protected set; }

	public tk2dSprite PlayerSprite;
	public tk2dSpriteAnimator PlayerAnimator;
	public tk2dTextMesh PlayerName;
	public tk2dTextMesh EmptyTag;
	public GameObject Root;
	public List<SaveGameMonster> Monsters;

	public MenuListItem MenuListItem;

	public void SetData( SaveGameData saveData )
	{
		EmptyTag.gameObject.SetActive( saveData == null );
		Root.SetActive( saveData != null );
		PlayerSprite.gameObject.SetActive( saveData != null );

		SaveData = saveData;
		if( saveData != null )
		{
			Utils.UpdateProtagonistVisuals( PlayerAnimator, (ECharacterVisuals)saveData.CharacterVisuals );

			PlayerName.text = saveData.PlayerName;
			// Fills six monster widgets and hides the ones past the saved party size; Monsters
			// needs at least six entries.
			for( int i = 0; i < 6; i++ )
			{
				if( saveData.ActiveMonster.Count > i )
					Monsters[i].SetMonster( saveData.ActiveMonster[i] );
				else
					Monsters[i].SetMonster( null );
			}
		}
	}
	public void SetSelected( bool isSelected )
	{
		if( isSelected )
			PlayerAnimator.Play( "walk" );
		else
			PlayerAnimator.Play( "idle" );
	}
	public void SetExpanded( bool isExpanded )
	{
		if( SaveData != null )
		{
			// Collapsed names of 8 or more characters keep their first 6 characters plus "..", so
			// "Alexander" becomes "Alexan..". With no save data, nothing changes.
			const int nameNonExpandedLength = 8;
			if( isExpanded || SaveData.PlayerName.Length < nameNonExpandedLength )
				PlayerName.text = SaveData.PlayerName;
			else
				PlayerName.text = SaveData.PlayerName.Substring( 0, nameNonExpandedLength - 2 ) + "..";
		}
	}
}
