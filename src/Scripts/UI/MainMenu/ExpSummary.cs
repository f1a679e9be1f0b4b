/*
 * Shows one monster's experience, level and progress bar in a menu panel, and plays level-up
 * effects when experience is added. SetMonster copies the monster's sprite and animation library
 * into the panel's own sprite, then refreshes the labels. AddExp passes the gain to the monster
 * and spawns the level-up and skill-point effect prefabs when the level changes, but it does not
 * refresh the labels; the caller does that through UpdateExpValues. Awake must run before
 * SetMonster, because it creates the visuals component and records the base sprite position that
 * each placement starts from.
 */
using UnityEngine;

public class ExpSummary : MonoBehaviour {

	public tk2dTextMesh ExpValue;
	public tk2dTextMesh NextValue;
	public tk2dTextMesh Level;

	public tk2dSprite MonsterSprite;
	public tk2dSpriteAnimator MonsterAnimator;
	public tk2dSlicedSprite ExpBar;

	public GameObject Root;

	public GameObject LevelUpAnimPrefab;
	public GameObject SkillPointAnimPrefab;

	public AudioClip SFXLevelUp;

	public tk2dTextMesh LevelCap;

	/// <summary>
	/// Null hides Root, and it makes AddExp and UpdateExpValues do nothing.
	/// </summary>
	protected Monster monster;
	protected MonsterVisuals monsterVisuals;
	protected Vector3 originalMonsterPos;
	
	public void SetMonster( Monster monster ) {
		Root.SetActive( monster != null );
		this.monster = monster;

		if( null != monster ) {
			MonsterSprite.SetSprite( monster.Sprite.Collection, monster.Sprite.spriteId );
			MonsterAnimator.Library = monster.Animator.Library;
			MonsterAnimator.Play( "idle" );
			MonsterSprite.transform.localPosition = Utils.GetUIMonsterPosition( originalMonsterPos, monster );
			monsterVisuals.Init( monster, MonsterAnimator, true );
		}

		UpdateExpValues();
	}


	/// <summary>
	/// Returns true only when the monster's own AddExp reports success, and false when no monster
	/// is set. The effects only spawn if the level actually changed, so a gain that stays within
	/// the current level returns true with no effects.
	/// </summary>
	public bool AddExp( int expGain ) {

		if ( monster != null ) {

			int oldLevel = monster.Level;

			if ( monster.AddExp( expGain ) ) {

				if ( monster.Level != oldLevel ) {
					GameObject levelUpGo = (GameObject)Instantiate( LevelUpAnimPrefab );

					levelUpGo.transform.SetParent( transform, false );
					levelUpGo.transform.localPosition = new Vector3( 0, 0, -1 );

					SFXController.Instance.PlaySFX( SFXLevelUp );

					GameObject skillPointGo = (GameObject)Instantiate( SkillPointAnimPrefab );

					skillPointGo.transform.SetParent( transform, false );
					skillPointGo.transform.localPosition = new Vector3( 0, -10, -1 );
				}

				return true;
			}
		}

		return false;
	}

	
	public void UpdateExpValues() {

		if ( monster != null ) {

			ExpValue.text = monster.CurrentExp.ToString();
			NextValue.text = monster.ExpNeeded.ToString();

			Level.text = Utils.LOCA( "Level", ELoca.UI ) + GameDefines.GetSpaceChar() + monster.Level;

			LevelCap.gameObject.SetActive( monster.Level >= GameController.LevelCap );
			
			// The cast avoids integer division. For example, 30 of 120 gives a bar scale of 0.25,
			// and Clamp01 keeps any overflow at a full bar.
			float ratio = Mathf.Clamp01( monster.CurrentExp / (float)monster.ExpNeeded );

			ExpBar.scale = new Vector3( ratio, 1, 1 );
		}
	}

	public void Close() {
		monsterVisuals.Disable();
	}
	
	void Awake() {

		monsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();
		originalMonsterPos = MonsterSprite.transform.localPosition;
	}
}
