/*
 * Shows one saved party monster, with its level, sprite, animation and shift. Data is copied from
 * the world's reference Monster found by the saved ID, and a null entry hides the widget.
 */
using UnityEngine;

public class SaveGameMonster : MonoBehaviour
{
	public tk2dSprite MonsterSprite;
	public tk2dTextMesh Level;
	public tk2dSpriteAnimator MonsterAnimator;

	protected MonsterVisuals monsterVisuals;
	protected Vector3 originMonsterPos;

	void Awake()
	{
		// The visuals component is added once here and reinitialized for each monster in
		// SetMonster.
		monsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
		originMonsterPos = MonsterSprite.transform.localPosition;
	}
	public void SetMonster( MonsterSaveGameData monsterData )
	{
		gameObject.SetActive( monsterData != null );

		if( monsterData != null )
		{
			Monster monsterRef = GameController.Instance.WorldData.GetReferenceable<Monster>( monsterData.ID );
			Level.text = "Lvl " + monsterData.Level;
			// Sprite, animation library and UI position all come from the reference monster, not
			// from the save data.
			MonsterSprite.spriteId = monsterRef.GetComponent<tk2dClippedSprite>().spriteId;
			MonsterSprite.transform.localPosition = Utils.GetUIMonsterPosition( originMonsterPos, monsterRef, 2.0f );
			// The saved shift is stored as a number and cast back to EShift, for both the sprite
			// and the visuals override.
			MonsterSprite.Shift = (EShift)monsterData.Shift;
			monsterVisuals.ShiftOverride = (EShift)monsterData.Shift;
			MonsterAnimator.Library = monsterRef.GetComponent<tk2dSpriteAnimator>().Library;
			MonsterAnimator.Play( "idle" );

			monsterVisuals.Init( monsterRef, MonsterAnimator, true );
		}
	}
}
