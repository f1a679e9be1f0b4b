/*
 * Shows one buff, special buff or debuff entry. Each Show method fills the icon, name and
 * description, from BuffManager lookups or from the SpecialBuff itself, and then calls Open to
 * fade the entry in. Close fades the entry out or hides it at once. IsOpen tells the owning
 * overlay which entries it must close before reusing them.
 */
using UnityEngine;
using System.Linq;

public class BuffInfo : MonoBehaviour
{
	public tk2dSprite Icon;
	public tk2dTextMesh Name;
	public tk2dTextMesh Description;

	public bool IsOpen { get; protected set; }

	public void ShowBuff( BuffManager.BuffType buffType, bool animate )
	{
		Icon.SetSprite( BuffManager.GetBuffIcon( buffType ) );
		Name.text = BuffManager.GetBuffName( buffType );
		SetDescriptionText( BuffManager.GetBuffDescription( buffType ) );

		Open( animate );
	}
	public void ShowSpecialBuff( SpecialBuff specialBuff, bool animate )
	{
		Icon.SetSprite( specialBuff.Icon );
		Name.text = specialBuff.Name;
		SetDescriptionText( specialBuff.Description );

		Open( animate );
	}
	public void ShowDebuff( BuffManager.DebuffType debuffType, bool animate )
	{
		Icon.SetSprite( BuffManager.GetDebuffIcon( debuffType ) );
		Name.text = BuffManager.GetDebuffName( debuffType );
		SetDescriptionText( BuffManager.GetDebuffDescription( debuffType ) );

		Open( animate );
	}

	protected void Open( bool animate )
	{
		if( animate )
		{
			// The panel starts fading in at once, while the icon, name and description each wait
			// 0.1 s, so the text appears after its frame.
			ColorTween.StartTween( gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.1f, ColorTween.Type.Linear, 0.0f, false, 0, false );
			ColorTween.StartTween( Icon.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.1f, ColorTween.Type.Linear, 0.1f, false, 0, false );
			ColorTween.StartTween( Name.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.1f, ColorTween.Type.Linear, 0.1f, false, 0, false );
			ColorTween.StartTween( Description.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.1f, ColorTween.Type.Linear, 0.1f, false, 0, false );
			// The parts start transparent, so the delayed parts stay hidden until their own fade
			// begins.
			Icon.color = GameDefines.GrayZeroA;
			Name.color = GameDefines.GrayZeroA;
			Description.color = GameDefines.GrayZeroA;
			GetComponent<tk2dBaseSprite>().color = GameDefines.GrayZeroA;
		}
		else
		{
			Icon.color = GameDefines.Gray;
			Name.color = GameDefines.Gray;
			Description.color = GameDefines.Gray;
			GetComponent<tk2dBaseSprite>().color = GameDefines.Gray;
		}

		IsOpen = true;
	}
	protected void SetDescriptionText( string text )
	{
		// Highlights are replaced before the line spacing is measured, so the line count matches
		// the text that is displayed.
		Description.text = GameDefines.ReplaceTextHighlights( text, false );
		UpdateLineSpacing();
	}
	public void Close( bool animate = true )
	{
		if( animate )
		{
			// This is the reverse order of Open: the icon and texts fade out at once, and the
			// panel follows after 0.1 s.
			ColorTween.StartTween( gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.1f, ColorTween.Type.Linear, 0.1f, false, 0, false );
			ColorTween.StartTween( Icon.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.1f, ColorTween.Type.Linear, 0.0f, false, 0, false );
			ColorTween.StartTween( Name.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.1f, ColorTween.Type.Linear, 0.0f, false, 0, false );
			ColorTween.StartTween( Description.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.1f, ColorTween.Type.Linear, 0.0f, false, 0, false );
		}
		else
		{
			// Without animation, running fades are ended first, then every part is set to the
			// transparent gray directly.
			ColorTween.EndTween( gameObject, false, false, 0 );
			ColorTween.EndTween( Icon.gameObject, false, false, 0 );
			ColorTween.EndTween( Name.gameObject, false, false, 0 );
			ColorTween.EndTween( Description.gameObject, false, false, 0 );

			Icon.color = GameDefines.GrayZeroA;
			Name.color = GameDefines.GrayZeroA;
			Description.color = GameDefines.GrayZeroA;
			GetComponent<tk2dBaseSprite>().color = GameDefines.GrayZeroA;
		}

		IsOpen = false;
	}
	protected void UpdateLineSpacing()
	{
		// Counts the lines of the wrapped text as newlines plus one. For example, two '\n' give
		// three lines, which is more than 2, so spacing is -4; one or two lines get -2.
		string formattedText = Description.FormatText( Description.text );

		if( formattedText.Count( f => ( f == '\n' ) ) + 1 > 2 )
			Description.LineSpacing = -4.0f;
		else
			Description.LineSpacing = -2.0f;
	}
}
