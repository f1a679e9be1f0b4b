/*
 * Tooltip that slides in to describe an item or a plain text. For items, Open(item, variation)
 * picks weapon or general layout and fits long text. If the text is too wide or tall, the content
 * root shifts left by ContentOffsetOnMax, and the general description also gains that much wrap
 * width. The parameterless Open and Close only slide the tooltip between positions computed from
 * the resting position captured in Awake.
 */
using UnityEngine;

public class ItemTooltip : MonoBehaviour
{
	public tk2dSlicedSprite Root;
	public tk2dSprite Icon;
	public tk2dSprite AttackIcon;
	public tk2dSprite MagicIcon;
	public tk2dTextMesh Name;
	public tk2dTextMesh Description;
	public tk2dTextMesh DescriptionWeapon;
	public tk2dTextMesh AttackValue;
	public tk2dTextMesh MagicValue;
	public tk2dTextMesh ItemType;
	public float AdditionalCloseOffset;
	public GameObject ContentRoot;
	public float MaxWidth;
	public int ContentOffsetOnMax;

	/// <summary>
	/// Resting position and wrap width captured in Awake, so later shifts and widenings never
	/// accumulate.
	/// </summary>
	Vector3 originPos;
	bool isVisible;
	int originalWordWrapWidth;

	public void Open( BaseItem item, int variation = 0 /* 0 = regular, 1 = light, 2 = dark */ )
	{
		// A null item closes the tooltip instead of showing it.
		if( item == null )
		{
			Close();
			return;
		}

		Open();

		if( Icon != null )
		{
			// Only eggs use the variation. The icon name gets a "_light" suffix for 1, and "_dark"
			// for any other nonzero value.
			if( variation != 0 && item is Egg )
				Icon.SetSprite( item.GetIcon() + ( variation == 1 ? "_light" : "_dark" ) );
			else
				Icon.SetSprite( item.GetIcon() );
		}
		if( Name != null )
		{
			if( variation != 0 && item is Egg )
			{
				if( variation == 1 )
					Name.text = string.Format( Utils.LOCA( "Light-shifted {0}", ELoca.UI ), item.GetName() );
				else
					Name.text = string.Format( Utils.LOCA( "Dark-shifted {0}", ELoca.UI ), item.GetName() );
			}
			else
				Name.text = item.GetName();
		}
		if( ItemType != null )
			ItemType.text = item.GetItemType();

		// Weapons use the layout with attack and magic values; all other items use the plain
		// description.
		if( item is Equipment && ( (Equipment)item ).Type == Equipment.EquipmentType.Weapon )
		{
			Equipment weapon = ( (Equipment)item );

			AttackIcon.gameObject.SetActive( true );
			MagicIcon.gameObject.SetActive( true );
			DescriptionWeapon.gameObject.SetActive( true );
			Description.gameObject.SetActive( false );

			AttackValue.text = weapon.Attack.ToString();
			MagicValue.text = weapon.Magic.ToString();
			DescriptionWeapon.text = weapon.GetTooltip( variation );
			// Width is measured only for non-Asian text. A weapon text wider than MaxWidth shifts
			// the content left.
			if( !Utils.ContainsAsianText( DescriptionWeapon.text ) )
			{
				var bounds = DescriptionWeapon.GetEstimatedMeshBoundsForString( DescriptionWeapon.text );
				if( bounds.size.x > MaxWidth )
					ContentRoot.transform.localPosition = new Vector3( -ContentOffsetOnMax, 0, 0 );
				else
					ContentRoot.transform.localPosition = Vector3.zero;
			}
			else
				ContentRoot.transform.localPosition = Vector3.zero;
		}
		else
		{
			AttackIcon.gameObject.SetActive( false );
			MagicIcon.gameObject.SetActive( false );
			// The weapon text is cleared as well as hidden, so a later layout doesn't keep the old
			// text.
			DescriptionWeapon.text = string.Empty;
			DescriptionWeapon.gameObject.SetActive( false );
			Description.gameObject.SetActive( true );

			string text = item.GetTooltip( variation );
			bool containsAsian = Utils.ContainsAsianText( text );
			// A tooltip taller than two font lines first has its line breaks joined with " - " to
			// save height.
			if( !containsAsian )
			{
				var bounds = Description.GetEstimatedMeshBoundsForString( text );
				if( bounds.size.y > Description.font.lineHeight * 2 )
				{
					text = text.Replace( "\n", " - " );
				}
			}
			// The text is measured again after joining. If it is still over two lines, the content
			// shifts left and the wrap width grows by the same offset.
			if( !containsAsian )
			{
				var bounds = Description.GetEstimatedMeshBoundsForString( text );
				if( bounds.size.y > Description.font.lineHeight * 2 )
				{
					ContentRoot.transform.localPosition = new Vector3( -ContentOffsetOnMax, 0, 0 );
					Description.wordWrapWidth = originalWordWrapWidth + ContentOffsetOnMax;
				}
				else
				{
					ContentRoot.transform.localPosition = Vector3.zero;
					Description.wordWrapWidth = originalWordWrapWidth;
				}
			}
			else
			{
				ContentRoot.transform.localPosition = Vector3.zero;
				Description.wordWrapWidth = originalWordWrapWidth;
			}

			Description.text = text;
		}
	}
	void Open()
	{
		gameObject.SetActive( true );
		// The slide runs only when the tooltip was hidden, so repeated opens while visible don't
		// restart it.
		if( !isVisible )
		{
			var endPos = originPos;
			// The slide starts below the resting position, at y = -135 - half the root height; for
			// a height of 60 that is -165.
			endPos.y = -135 - Root.dimensions.y / 2.0f;
			PositionTween.StartTween( gameObject, endPos, originPos, 0.1f, PositionTween.Type.Linear, 0.0f );
		}

		isVisible = true;
	}
	public void OpenText( string text )
	{
		Open();

		ContentRoot.transform.localPosition = Vector3.zero;
		AttackIcon.gameObject.SetActive( false );
		MagicIcon.gameObject.SetActive( false );
		DescriptionWeapon.text = string.Empty;
		DescriptionWeapon.gameObject.SetActive( false );
		Description.gameObject.SetActive( true );

		Description.text = GameDefines.FormatTextAsGold( text, true );
	}
	public void Close()
	{
		if( isVisible )
		{
			var startPos = originPos;
			// The tooltip slides down by the root height, adjusted by AdditionalCloseOffset. It
			// stays active after sliding.
			startPos.y += -Root.dimensions.y + AdditionalCloseOffset;
			PositionTween.StartTween( gameObject, originPos, startPos, 0.1f, PositionTween.Type.Linear, 0.0f );

			isVisible = false;
		}
	}

	void Awake()
	{
		// Captured before Start deactivates the object, so the values come from the scene layout.
		originPos = transform.localPosition;
		originalWordWrapWidth = Description.wordWrapWidth;
	}
	void Start()
	{
		gameObject.SetActive( false );
	}

	void Update()
	{
	}
}
