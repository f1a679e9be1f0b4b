/*
 * Shows an info panel beside a monster in combat, with its level, name, health, mana, base stats,
 * portrait, and the element weaknesses and resistances taken from its passives. ShowMonsterInfo
 * places the panel above the monster on the side given by the combat direction and points the
 * arrow at the monster. It slides the panel in only when no monster was showing; otherwise the
 * panel jumps to its new place. Hide slides the panel out by the width of the background and
 * clears the monster, so the next ShowMonsterInfo slides in again.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterInfo : MonoBehaviour  {

	public tk2dTiledSprite Background;
	public BaseStatsView Stats;
	public MonsterPortrait MonsterPortrait;
	public tk2dTextMesh Headline;
	public tk2dTextMesh Health;
	public tk2dTextMesh Mana;
	public List<ResistView> Weaknesses, Resistances;
	public tk2dSprite Arrow;

	public float SkillSpacing = 15f;
	public float OffsetAboveMonster = 32f;

	private List<SkillMenuItem> skills = new List<SkillMenuItem>();

	/// <summary>
	/// The monster currently shown, or null when hidden. ShowMonsterInfo uses it to choose between
	/// sliding and jumping.
	/// </summary>
	protected Monster monster;

	private Vector3 originPos;
	private Vector2 originalBackgroundSize;
	private Vector2 originalBackgroundPosition;

	public void ShowMonsterInfo( Monster monster ) {

		gameObject.SetActive( true );

		float xOffset = 0f;

		// position info next to monster

		Vector3 position = originPos;
		// Multiplying the absolute stored x by Combat.Direction puts the panel on that side.
		position.x = Mathf.Abs( position.x ) * GameController.Instance.Combat.Direction;

		Vector3 monsterPos = monster.GetCenterPosition() - CameraController.Instance.transform.position;
		position.y = Mathf.RoundToInt( monsterPos.y + OffsetAboveMonster + ( monster.GetBounds().size.y / 2f + Background.dimensions.y ) / 2f );

		float arrowOffset = Mathf.RoundToInt( (float)monsterPos.x - position.x );

		// xOffset is zero or negative. For example, with a panel x of 100 and an arrow offset of
		// 80, the result is 100 - 80 - 50 = -30. The panel then moves 30 units inward, and the
		// arrow offset grows by the same amount so the arrow still points at the monster.
		xOffset = Mathf.Min( 0, Mathf.Abs( position.x ) - Mathf.Abs( arrowOffset ) - 50f );

		position.x += xOffset * GameController.Instance.Combat.Direction;
		arrowOffset -= xOffset * GameController.Instance.Combat.Direction;

		float arrowYOffset = Mathf.RoundToInt( ( -Background.dimensions.y - Arrow.GetUntrimmedBounds().size.y ) / 2.0f );
		Arrow.transform.localPosition = new Vector3( arrowOffset, arrowYOffset, 0f );

		if( null == this.monster ) {

			Vector3 slidePos = position;

			// Widens the background by the inward shift and moves it by half that amount, so the
			// extra width is added on one side only.
			Background.dimensions = new Vector2(originalBackgroundSize.x - xOffset, Background.dimensions.y);
			Background.transform.localPosition = Utils.VectorChangeX(Background.transform.localPosition, originalBackgroundPosition.x - (xOffset / 2f) * GameController.Instance.Combat.Direction);

			// The slide starts one background width further along Direction and tweens into the
			// final spot over 0.1 s.
			slidePos.x += Background.dimensions.x * GameController.Instance.Combat.Direction;

			PositionTween.StartTween( gameObject, slidePos, position, 0.1f );
		} else
			transform.localPosition = position;

		UpdateMonsterInfo( monster );

		this.monster = monster;
	}

	protected void UpdateMonsterInfo( Monster monster ) {

		Stats.DisplayBaseStats( monster );
		MonsterPortrait.SetMonster( monster );
		MonsterPortrait.SetSelected( true );
		Headline.text = Utils.LOCA("Level", ELoca.UI ) + " " + GameDefines.FormatTextAsInfo(monster.Level.ToString(), false) + " " + monster.GetName();

		// From a maximum health of 100000 upward, the maximum is shown in thousands using integer
		// division. For example, 123456 shows as 123K.
		if ( monster.MaxHealth >= 100000 ) {
			Health.text = GameDefines.FormatTextAsGreen( monster.CurrentHealth.ToString() ) + "/" + ( monster.MaxHealth / 1000 ) + "K";
		} else {
			Health.text = GameDefines.FormatTextAsGreen( monster.CurrentHealth.ToString() ) + "/" + monster.MaxHealth;  
		}
		Mana.text = GameDefines.FormatTextAsMana( monster.CurrentMana.ToString() ) + "/" + monster.MaxMana;  
		
		foreach( SkillMenuItem skill in skills )
			skill.SetSkill( null );
		
		int resCount = 0, weaknessCount = 0;
	
		foreach( PassiveSkill passive in monster.SkillManager.Passives ) {
			PassiveElementModifier element = passive as PassiveElementModifier;

			if( null != element ) {
				// A positive modifier counts as a weakness, and a zero or negative one as a
				// resistance. Each list needs at least as many views as there are such passives,
				// or the indexing throws.
				if ( element.Modifier > 0 ) {
					Weaknesses[weaknessCount].SetElement( element );
					Weaknesses[weaknessCount].gameObject.SetActive( true );
					++weaknessCount;
				} else {
					Resistances[resCount].SetElement( element );
					Resistances[resCount].gameObject.SetActive( true );
					++resCount;
				}
			}
		}

		// Hides any views left over from a previously shown monster.
		for( int i = weaknessCount; i < Weaknesses.Count; ++i ) 
			Weaknesses[i].gameObject.SetActive( false );
		
		for( int i = resCount; i < Resistances.Count; ++i ) 
			Resistances[i].gameObject.SetActive( false );
	}

	public void Hide() {

		if ( null != monster ) {

			Vector3 newPos = transform.localPosition;
			newPos.x += Background.dimensions.x * GameController.Instance.Combat.Direction;

			PositionTween.StartTween( gameObject, transform.localPosition, newPos, 0.1f );

			monster = null;
		}
	}

	void Awake () {

		originPos = transform.localPosition;

		originalBackgroundSize = Background.dimensions;
		originalBackgroundPosition = Background.transform.localPosition;
	}

	void Start () {
		// Starts hidden; ShowMonsterInfo activates it.
		gameObject.SetActive( false );
	}

	void Update () {
	
	}
}
