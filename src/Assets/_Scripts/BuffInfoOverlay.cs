/*
 * Collects the buffs, special buffs and debuffs to explain and shows them as a scrollable grid of
 * BuffInfo entries. Entries come from two sources. SetMonsterInfoAvailable scans every combatant.
 * The SetInfoAvailable overloads add a skill's effects on top of that scan, and record them so
 * ClearSkillInfo can take them back out. Update opens the overlay while the buff info key is held,
 * scrolls it with up/down input or the mouse edge strips, and closes it on key release or a mouse
 * click. A click close is deferred to LateUpdate.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BuffInfoOverlay : MonoBehaviour
{
	protected enum InfoType
	{
		Buff,
		Debuff,
		PresentOnMonsters,
	}

	/// <summary>
	/// Size of one entry; x is the column spacing and y is the row height used for layout and
	/// scrolling.
	/// </summary>
	public Vector2 BuffViewSize = new Vector2( 224, 42 );
	public GameObject BuffViewPrefab;
	public GameObject ButtonInfo;
	public tk2dTextMesh ButtonInfoText;
	public GameObject BuffInfoRoot;
	public tk2dSprite TopArrow;
	public tk2dSprite BottomArrow;
	public float ScrollSpeed = 250;

	public bool IsOpen { get; set; }

	protected bool IsAvailable;
	protected bool IsMonsterInfoAvailable;
	/// <summary>
	/// Pool of entry views; the list grows in GetBuffInfo and its entries are reused, never
	/// removed.
	/// </summary>
	protected List<BuffInfo> buffs = new List<BuffInfo>();

	/// <summary>
	/// What UpdateBuffInfo lists, in this order: buffs, then special buffs, then debuffs.
	/// </summary>
	protected List<BuffManager.BuffType> presentBuffs = new List<BuffManager.BuffType>();
	protected List<SpecialBuff> presentSpecialBuffs = new List<SpecialBuff>();
	protected List<BuffManager.DebuffType> presentDebuffs = new List<BuffManager.DebuffType>();

	/// <summary>
	/// Entries that a skill added on top of the monster scan, kept so ClearSkillInfo can remove
	/// just those.
	/// </summary>
	protected List<BuffManager.BuffType> skillBuffs = new List<BuffManager.BuffType>();
	protected List<BuffManager.DebuffType> skillDebuffs = new List<BuffManager.DebuffType>();
	protected List<SpecialBuff> skillSpecialBuffs = new List<SpecialBuff>();

	protected float totalHeight;
	/// <summary>
	/// Scroll bounds center the content on a 230-unit view. Example: 14 entries make 7 rows of 42,
	/// so totalHeight is 294, the top bound is 32 and the bottom bound is -32.
	/// </summary>
	protected float MaxScrollTop { get { return ( ( totalHeight - 230 ) / 2.0f ); } }
	protected float MaxScrollBottom { get { return -( ( totalHeight - 230 ) / 2.0f ); } }
	protected float scrollOffset;

	void Start()
	{
		ButtonInfo.SetActive( false );
		BottomArrow.color = GameDefines.GrayZeroA;
		TopArrow.color = GameDefines.GrayZeroA;
	}
	public void SetInfoAvailable( List<BuffManager.BuffType> buffs, bool showInfoButton = true )
	{
		if( IsMonsterInfoAvailable )
		{
			// In monster mode, the previous skill's additions are removed first. Only types the
			// scan hasn't already listed are added and recorded, so removing them later can't drop
			// a scanned entry.
			ClearSkillInfo();

			foreach( var type in buffs )
			{
				if( !presentBuffs.Contains( type ) )
				{
					presentBuffs.Add( type );
					skillBuffs.Add( type );
				}
			}
		}
		else
		{
			// Outside monster mode, the list is appended to as given, without a duplicate check.
			presentBuffs.AddRange( buffs );
			IsAvailable = true;
			SetAvailable();
		}

		// Runs after ClearSkillInfo, which hides the button, so the caller's choice decides the
		// final state.
		ButtonInfo.SetActive( showInfoButton );
		ButtonInfoText.text = Utils.LOCA( "Buff info", ELoca.UI );

		// An open overlay is rebuilt without the fade-in.
		if( IsOpen )
			UpdateBuffInfo( false );
	}
	public void SetInfoAvailable( SpecialBuff specialBuff, bool showInfoButton = true )
	{
		if( IsMonsterInfoAvailable )
		{
			ClearSkillInfo();

			if( !presentSpecialBuffs.Contains( specialBuff ) )
			{
				presentSpecialBuffs.Add( specialBuff );
				skillSpecialBuffs.Add( specialBuff );
			}
		}
		else
		{
			presentSpecialBuffs.Add( specialBuff );
			IsAvailable = true;
			SetAvailable();
		}

		ButtonInfo.SetActive( showInfoButton );
		ButtonInfoText.text = Utils.LOCA( "Buff info", ELoca.UI );

		if( IsOpen )
			UpdateBuffInfo( false );
	}
	public void SetInfoAvailable( List<BuffManager.DebuffType> debuffs, bool showInfoButton = true )
	{
		if( IsMonsterInfoAvailable )
		{
			ClearSkillInfo();

			foreach( var type in debuffs )
			{
				if( !presentDebuffs.Contains( type ) )
				{
					presentDebuffs.Add( type );
					skillDebuffs.Add( type );
				}
			}
		}
		else
		{
			presentDebuffs.AddRange( debuffs );
			IsAvailable = true;
			SetAvailable();
		}

		ButtonInfo.SetActive( showInfoButton );
		ButtonInfoText.text = Utils.LOCA( "Debuff info", ELoca.UI );

		if( IsOpen )
			UpdateBuffInfo( false );
	}
	public void SetMonsterInfoAvailable()
	{
		// Rebuilds all three lists from scratch from the current combatants.
		presentSpecialBuffs.Clear();
		presentDebuffs.Clear();
		presentBuffs.Clear();

		// For each buff type, living player monsters are checked first and enemies only if none
		// had it, so each type is listed at most once.
		for( int j = 0; j < BuffManager.BuffTypeCount; j++ )
		{
			foreach( Monster playerMonster in CombatController.Instance.PlayerMonsters )
			{
				if( !playerMonster.IsDead() && playerMonster.BuffManager.HasBuff( (BuffManager.BuffType)j ) )
				{
					presentBuffs.Add( (BuffManager.BuffType)j );
					break;
				}
			}
			if( !presentBuffs.Contains( (BuffManager.BuffType)j ) )
			{
				foreach( Monster monster in CombatController.Instance.Enemies )
				{
					if( !monster.IsDead() && monster.BuffManager.HasBuff( (BuffManager.BuffType)j ) )
					{
						presentBuffs.Add( (BuffManager.BuffType)j );
						break;
					}
				}
			}
		}

		// Special buffs are deduplicated by their BuffType through IsSpecialBuffPresent, not by
		// object.
		foreach( Monster playerMonster in CombatController.Instance.PlayerMonsters )
		{
			foreach( SpecialBuff buff in playerMonster.BuffManager.SpecialBuffs )
				if( !IsSpecialBuffPresent( buff ) )
					presentSpecialBuffs.Add( buff );
		}
		foreach( Monster monster in CombatController.Instance.Enemies )
		{
			foreach( SpecialBuff buff in monster.BuffManager.SpecialBuffs )
				if( !IsSpecialBuffPresent( buff ) )
					presentSpecialBuffs.Add( buff );
		}

		for( int debuff = 0; debuff < BuffManager.DebuffTypeCount; debuff++ )
		{
			foreach( Monster playerMonster in CombatController.Instance.PlayerMonsters )
			{
				if( !playerMonster.IsDead() && playerMonster.BuffManager.HasDebuff( (BuffManager.DebuffType)debuff ) )
				{
					presentDebuffs.Add( (BuffManager.DebuffType)debuff );
					break;
				}
			}
			if( !presentDebuffs.Contains( (BuffManager.DebuffType)debuff ) )
			{
				foreach( Monster monster in CombatController.Instance.Enemies )
				{
					if( !monster.IsDead() && monster.BuffManager.HasDebuff( (BuffManager.DebuffType)debuff ) )
					{
						presentDebuffs.Add( (BuffManager.DebuffType)debuff );
						break;
					}
				}
			}
		}

		// Monster mode is entered only when at least one entry was found. The player's BuffInfo
		// object is then shown, moved to x = -20 times the player's facing direction.
		if( presentBuffs.Count > 0 || presentDebuffs.Count > 0 || presentSpecialBuffs.Count > 0 )
		{
			IsMonsterInfoAvailable = true;
			SetAvailable();

			PlayerController.Instance.BuffInfo.gameObject.SetActive( true );
			PlayerController.Instance.BuffInfo.transform.localPosition = PlayerController.Instance.BuffInfo.transform.localPosition.VectorChangeX( -20 * PlayerController.Instance.Direction );
		}
	}
	protected bool IsSpecialBuffPresent( SpecialBuff buff )
	{
		foreach( SpecialBuff specialBuff in presentSpecialBuffs )
		{
			if( specialBuff.BuffType == buff.BuffType )
				return true;
		}
		return false;
	}
	protected void SetAvailable()
	{
		IsAvailable = true;
	}
	public void ClearSkills()
	{
		// In monster mode, the lists belong to the scan and are left alone;
		// SetMonsterInfoAvailable rebuilds them.
		if( !IsMonsterInfoAvailable )
		{
			presentSpecialBuffs.Clear();
			presentDebuffs.Clear();
			presentBuffs.Clear();
		}
	}
	void ClearSkillInfo()
	{
		foreach( var type in skillBuffs )
			presentBuffs.Remove( type );
		foreach( var type in skillDebuffs )
			presentDebuffs.Remove( type );
		foreach( var type in skillSpecialBuffs )
			presentSpecialBuffs.Remove( type );

		ButtonInfo.SetActive( false );
		skillBuffs.Clear();
		skillSpecialBuffs.Clear();
		skillDebuffs.Clear();
	}
	public void SetUnavailable()
	{
		// In monster mode, only the skill's additions are withdrawn and the overlay stays
		// available.
		if( IsMonsterInfoAvailable )
		{
			ClearSkillInfo();

			if( IsOpen )
				UpdateBuffInfo( false );
		}
		else
		{
			// Otherwise everything is hidden and an open overlay closes with animation.
			IsAvailable = false;
			ButtonInfo.SetActive( false );
			PlayerController.Instance.BuffInfo.gameObject.SetActive( false );

			if( IsOpen )
				Close();
		}
	}
	public void SetMonsterInfoUnavailable()
	{
		// The flag is cleared first so SetUnavailable takes the full hide branch.
		IsMonsterInfoAvailable = false;
		SetUnavailable();
	}
	void Open()
	{
		UpdateBuffInfo( true );

		UIController.Instance.ShadeLayer.Show( gameObject );
		IsOpen = true;
	}
	public void UpdateBuffInfo( bool animate )
	{
		int totalCount = presentBuffs.Count + presentDebuffs.Count + presentSpecialBuffs.Count;

		int index = 0;
		// Every open entry is hidden without animation, so pooled views beyond the new count stay
		// hidden.
		foreach( var buff in buffs )
		{
			if( buff.IsOpen )
				buff.Close( false );
		}

		// One running index across the three loops keeps the order buffs, special buffs, debuffs
		// in the pool and in the layout.
		for( int i = 0; i < presentBuffs.Count; i++ )
		{
			GetBuffInfo( index ).ShowBuff( presentBuffs[i], animate );

			PositionBuffInfo( index, totalCount );

			index++;
		}
		for( int i = 0; i < presentSpecialBuffs.Count; i++ )
		{
			GetBuffInfo( index ).ShowSpecialBuff( presentSpecialBuffs[i], animate );

			PositionBuffInfo( index, totalCount );

			index++;
		}
		for( int i = 0; i < presentDebuffs.Count; i++ )
		{
			GetBuffInfo( index ).ShowDebuff( presentDebuffs[i], animate );

			PositionBuffInfo( index, totalCount );

			index++;
		}

		// Height uses two entries per row; for 5 entries, ceil(2.5) = 3 rows times 42 gives 126.
		// The scroll resets to the top bound, or 0 if that is negative.
		float totalSumHeight = BuffViewSize.y;
		int totalRows = Mathf.CeilToInt( totalCount / 2.0f );
		totalHeight = totalRows * totalSumHeight;
		scrollOffset = Mathf.Max( 0, MaxScrollTop );

		UpdateRootPos();
	}
	void Close()
	{
		foreach( var buff in buffs )
		{
			if( buff.IsOpen )
				buff.Close();
		}

		BottomArrow.color = GameDefines.GrayZeroA;
		TopArrow.color = GameDefines.GrayZeroA;

		UIController.Instance.ShadeLayer.Hide( gameObject );
		IsOpen = false;
	}
	void PositionBuffInfo( int index, int totalCount )
	{
		// Fewer than 4 entries go in one centered column with y = (-index + (count - 1) / 2) *
		// rowHeight. For 3 entries that gives 42, 0 and -42.
		if( totalCount < 4 )
		{
			GetBuffInfo( index ).transform.localPosition = new Vector3(
			0, ( -index + ( ( totalCount - 1 ) / 2.0f ) ) * BuffViewSize.y, -0.1f );
			return;
		}

		// Otherwise there are two columns at x = -112 and 112 with the default size. Rows are
		// centered around 0, so 5 entries make 3 rows at y = 42, 0 and -42.
		var buffSpace = BuffViewSize.y;
		var row = index / 2;
		int rows = Mathf.CeilToInt( totalCount / 2.0f );

		var column = index % 2;
		Vector3 localPos =
			new Vector3(
				-BuffViewSize.x / 2 + BuffViewSize.x * column,
				Mathf.Ceil( -( row - ( ( rows - 1 ) / 2.0f ) ) * buffSpace ), -0.1f );
		GetBuffInfo( index ).transform.localPosition = localPos;
	}
	void UpdateRootPos()
	{
		// The root moves opposite to the offset, rounded to whole units. Each arrow is visible
		// only while it is possible to scroll further in its direction.
		BuffInfoRoot.transform.localPosition = new Vector3( 0, Mathf.RoundToInt( -scrollOffset ), 0 );

		TopArrow.color = scrollOffset < MaxScrollTop ? GameDefines.Gray : GameDefines.GrayZeroA;
		BottomArrow.color = scrollOffset > MaxScrollBottom ? GameDefines.Gray : GameDefines.GrayZeroA;
	}
	BuffInfo GetBuffInfo( int index )
	{
		// Entries are requested with indices counting up from 0, so a missing index equals the
		// pool size and one new view fills it.
		if( index >= buffs.Count )
		{
			var buff = ( Instantiate( BuffViewPrefab ) as GameObject ).GetComponent<BuffInfo>();
			buff.transform.SetParent( BuffInfoRoot.transform );

			buffs.Add( buff );
		}
		return buffs[index];
	}
	void Update()
	{
		if( IsAvailable )
		{
			InputController inputController = InputController.Instance;
			if( IsOpen )
			{
				bool scrollDown = inputController.GetKey( EInputType.Down );
				bool scrollUp = inputController.GetKey( EInputType.Up );

				// With the cursor shown, the 20-unit strip at y 0 scrolls down and the strip at y
				// 250 scrolls up, in the coordinates returned by Utils.CalculateRelativeMousePos.
				if( Cursor.visible )
				{
					Vector2 mousePos = Utils.CalculateRelativeMousePos();
					scrollDown |= new Rect( new Vector2( 0, 0 ), new Vector2( 480, 20 ) ).Contains( mousePos );
					scrollUp |= new Rect( new Vector3( 0, 250, 0 ), new Vector2( 480, 20 ) ).Contains( mousePos );
				}

				if( scrollDown && scrollOffset > MaxScrollBottom )
				{
					// Moves ScrollSpeed units per second, about 4.2 units per frame at 60 fps with
					// the default of 250.
					SetScrollOffset( scrollOffset - Time.deltaTime * ScrollSpeed );
					UpdateRootPos();
				}
				else if( scrollUp && scrollOffset < MaxScrollTop )
				{
					SetScrollOffset( scrollOffset + Time.deltaTime * ScrollSpeed );
					UpdateRootPos();
				}

				// The overlay stays open while the key is held and closes when it is released. A
				// click only requests a close, which LateUpdate carries out.
				if( inputController.GetKeyUp( EInputType.BuffInfo ) )
					Close();
				else if( inputController.GetLeftMouseButtonUp() )
					bCloseRequested = true;
			}
			else
			{
				// Opening uses GetKey, so holding the key opens the overlay on the first frame it
				// is available.
				if( inputController.GetKey( EInputType.BuffInfo ) )
					Open();
			}
		}
	}
	/// <summary>
	/// Set by a mouse click in Update and consumed in LateUpdate. TryOpen clears it, so an open
	/// requested in the same frame is not undone.
	/// </summary>
	bool bCloseRequested = false;
	void LateUpdate()
	{
		if( bCloseRequested )
		{
			bCloseRequested = false;
			Close();
		}
	}
	void SetScrollOffset( float offset )
	{
		// Keeps the offset between the two scroll bounds computed from the current totalHeight.
		scrollOffset = Mathf.Clamp( offset, MaxScrollBottom, MaxScrollTop );
	}
	public void TryOpen()
	{
		bCloseRequested = false;
		if( IsAvailable && !IsOpen )
			Open();
	}
}
