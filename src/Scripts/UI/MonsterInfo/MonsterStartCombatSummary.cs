/*
 * Shows one monster's card at the start of combat, with its idle-animated sprite, element, name,
 * level and pick order. SetMonster mirrors every child onto the side given by direction, then
 * grows the card from zero height and slides it in from 210 units further out after delay. Close
 * slides it back out along the same line. SetSelected stores the pick order and shows it as a
 * 1-based number. It then brightens or dims the card and tells the ColorTweenOverwriter about the
 * new colors. Awake must run before SetMonster, because it records the positions all placement is
 * based on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterStartCombatSummary : MonoBehaviour {

	public int Index;

	public Monster Monster {
		get;
		protected set;
	}

	public int SelectedMonsterIndex {
		get;
		protected set;
	}

	public tk2dSprite MonsterSprite;
	public tk2dSprite Background;
	public tk2dSpriteAnimator MonsterAnimator;

	public ElementView ElementView;

	public tk2dTextMesh Name;
	public tk2dTextMesh Level;
	public tk2dTextMesh Order;

	public GameObject Root;

	public MenuListItem MenuItem;

	public GameObject SwitchSign;

	public tk2dSprite ConfirmOverlay;

	public Color ActiveBackgroundColor;
	public Color InactiveBackgroundColor;

	public float ElementOffsetNormal;
	public float ElementOffsetMirrored;

	public bool IsEnemy;

	protected Vector3 originPosition;

	protected MonsterVisuals monsterVisuals;
	protected ColorTweenOverwriter overwriter;

	/// <summary>
	/// Side of the card. A value of -1 flips the background and overlay, and child x positions are
	/// set to their absolute value times this.
	/// </summary>
	protected int direction;
	
	protected List<tk2dSprite> skills = new List<tk2dSprite>();

	protected Vector3 originMonsterPos;

	void Awake() {

		originPosition = transform.localPosition;
		originMonsterPos = MonsterSprite.transform.localPosition;

		monsterVisuals = MonsterSprite.gameObject.AddComponent<MonsterVisuals>();

		overwriter = GetComponent<ColorTweenOverwriter>();
	}

	void Update() {
	}

	public void SetMonster( Monster monster, float delay, int direction ) {

		gameObject.SetActive( true );
		Root.SetActive( monster != null );
		this.direction = direction;

		this.Monster = monster;

		SwitchSign.SetActive( false );

		if( null != monster ) {

			MonsterSprite.Shift = monster.Shift;

			MonsterSprite.SetSprite( monster.Sprite.Collection, monster.Sprite.spriteId );
			MonsterAnimator.Library = monster.Animator.Library;
			// Using Index as the start frame offsets the idle animation from card to card.
			MonsterAnimator.PlayFromFrame( "idle", Index );

			ElementView.SetMonster( monster, direction );
			Name.text = monster.GetName();
			Level.text = "Lvl " + monster.Level;
			monsterVisuals.Init( Monster, MonsterAnimator, true );
			ConfirmOverlay.FlipX = ( direction == -1);

			MonsterSprite.transform.localPosition = Utils.GetUIMonsterPosition( originMonsterPos, monster );

			// Taking the absolute x before multiplying by direction means repeated calls give the
			// same result, whichever side the previous call used.
			MonsterSprite.transform.localPosition = Utils.VectorChangeX( MonsterSprite.transform.localPosition, Mathf.Abs( MonsterSprite.transform.localPosition.x ) * direction );
			MenuItem.boundingSprite.transform.localPosition = Utils.VectorChangeX( MenuItem.boundingSprite.transform.localPosition, Mathf.Abs( MenuItem.boundingSprite.transform.localPosition.x ) * direction );
			Name.transform.localPosition = Utils.VectorChangeX( Name.transform.localPosition, Mathf.Abs( Name.transform.localPosition.x ) * direction );
			Order.transform.localPosition = Utils.VectorChangeX( Order.transform.localPosition, Mathf.Abs( Order.transform.localPosition.x ) * direction );
			Level.transform.localPosition = Utils.VectorChangeX( Level.transform.localPosition, Mathf.Abs( Level.transform.localPosition.x ) * direction );
			ElementView.transform.localPosition = Utils.VectorChangeX( ElementView.transform.localPosition, direction > 0 ? ElementOffsetNormal : ElementOffsetMirrored );
		
			SwitchSign.transform.localPosition = Utils.VectorChangeX( SwitchSign.transform.localPosition, Mathf.Abs( SwitchSign.transform.localPosition.x ) * direction );
			
			foreach( tk2dSprite skill in skills )
				skill.gameObject.SetActive( false );


			// Setting the x scale to direction makes the sprite face the other way when direction
			// is -1.
			MonsterSprite.transform.localScale = Utils.VectorChangeX( MonsterSprite.transform.localScale, direction );
		}
		
		Background.FlipX = ( direction == -1);

		Vector3 newPosition = originPosition;
		Vector3 endPosition = originPosition;

		// Enemy cards are shifted 70 units right before mirroring, except in keeper battles.
		if ( IsEnemy && !CombatController.Instance.CurrentEncounter.IsKeeperBattle ) {
				
			newPosition += Vector3.right * 70;
			endPosition += Vector3.right * 70;
		}

		// The card is placed on the side opposite to direction, with the start point 210 units
		// further out. For example, with an origin x of 50 and a direction of 1, it starts at -260
		// and ends at -50.
		newPosition.x = ( Mathf.Abs( newPosition.x ) + 210 ) * -direction;
		endPosition.x = ( Mathf.Abs( endPosition.x) ) * -direction;
		
		Vector2 scale = new Vector2( 1, 0 );
		// Zero height, so ScaleTween grows the card to full size over 0.2 s while it slides in.
		transform.localScale = scale;
		transform.localPosition = newPosition;

		ScaleTween.StartTween( gameObject, scale, Vector2.one, 0.2f, ScaleTween.Type.Linear, delay );
		PositionTween.StartTween( gameObject, newPosition, endPosition, 0.2f, PositionTween.Type.Decelerated, delay );
	}

	public void Close() {

		Vector3 endPosition = originPosition;
		Vector3 newPosition = originPosition;

		newPosition.x = ( Mathf.Abs( newPosition.x) + 210 ) * -direction;
		endPosition.x = ( Mathf.Abs( endPosition.x) ) * -direction;

		// Tweens from the resting spot back to the start point used by SetMonster, over 0.1 s.
		PositionTween.StartTween( gameObject, endPosition, newPosition, 0.1f );

		monsterVisuals.Disable();
	}
	
	/// <summary>
	/// A negative index means unselected: the order label is cleared and the card is dimmed.
	/// </summary>
	public void SetSelected( int index ) {

		SelectedMonsterIndex = index;

		if( Monster != null ) {

			if ( index >= 0 )
				Order.text = ( SelectedMonsterIndex + 1 ).ToString();
			else
				Order.text = string.Empty;
		}
			
		UpdateVisuals();
	}

	private void UpdateVisuals() {
		
		Color color = SelectedMonsterIndex >= 0 ? Color.gray : new Color( 0.35f, 0.35f, 0.35f );

		MonsterSprite.color = color;
		Name.color = color;
		Level.color = color;
		
		ElementView.SetHighlighted( SelectedMonsterIndex >= 0 );

		if ( SelectedMonsterIndex >= 0 ) {
			Background.color = ActiveBackgroundColor;
		} else {
			Background.color = InactiveBackgroundColor;
		}

		// Runs after every color change so the ColorTweenOverwriter takes the new colors as its
		// origin.
		overwriter.UpdateOriginColor();
	}
}
