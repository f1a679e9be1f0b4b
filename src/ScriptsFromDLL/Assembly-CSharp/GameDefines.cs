using UnityEngine;

// The game's tk2d shaders double the colour, so 0.5 grey draws a sprite or text unchanged.
// Text colours are tk2d inline codes "^CRRGGBBAA". Asian text is drawn by Localizer through a Unity TextMesh,
// which does not double the colour and takes rich text "<color=#RRGGBBAA>" instead.
public static class GameDefines
{
	// The highest Monster.DifficultyRating (a pick: no data in the code says it)
	public const int DifficultyRatingCount = 3;

	public static readonly Color White = new Color(1f, 1f, 1f, 1f);
	public static readonly Color WhiteZeroA = new Color(1f, 1f, 1f, 0f);
	public static readonly Color Gray = new Color(0.5f, 0.5f, 0.5f, 1f);
	public static readonly Color GrayZeroA = new Color(0.5f, 0.5f, 0.5f, 0f);
	public static readonly Color DarkGray = new Color(0.25f, 0.25f, 0.25f, 1f);
	public static readonly Color Black = new Color(0f, 0f, 0f, 1f);
	public static readonly Color BlackZeroA = new Color(0f, 0f, 0f, 0f);

	public static readonly Color ColorBonusStats = new Color(0.25f, 0.5f, 0.25f, 1f);
	public static readonly Color ColorLightShift = new Color(0.55f, 0.5f, 0.3f, 1f);
	public static readonly Color ColorDarkShift = new Color(0.35f, 0.25f, 0.5f, 1f);

	public const string ColorCodeNormal = "^C808080FF";

	private static readonly Color ColorInfo = new Color(0.3f, 0.6f, 0.8f, 1f);
	private static readonly Color ColorHighlight = new Color(0.8f, 0.7f, 0.3f, 1f);
	private static readonly Color ColorGold = new Color(0.8f, 0.6f, 0.1f, 1f);
	private static readonly Color ColorAura = new Color(0.6f, 0.4f, 0.8f, 1f);
	private static readonly Color ColorGreen = new Color(0.3f, 0.7f, 0.3f, 1f);
	private static readonly Color ColorRed = new Color(0.8f, 0.25f, 0.25f, 1f);
	private static readonly Color ColorMana = new Color(0.3f, 0.45f, 0.9f, 1f);
	private static readonly Color ColorGrayText = new Color(0.35f, 0.35f, 0.35f, 1f);
	private static readonly Color ColorLearnedSkill = new Color(0.7f, 0.55f, 0.2f, 1f);

	// One per ELeaderboardDivision, in its order
	private static readonly Color[] RatingColors =
	{
		new Color(0.5f, 0.3f, 0.15f, 1f),
		new Color(0.45f, 0.45f, 0.5f, 1f),
		new Color(0.7f, 0.55f, 0.1f, 1f),
		new Color(0.3f, 0.6f, 0.7f, 1f),
		new Color(0.6f, 0.25f, 0.6f, 1f)
	};

	public static Color ColorAlpha(Color color, float alpha)
	{
		return color.ColorChangeAlpha(alpha);
	}

	public static Color GrayAlpha(float alpha)
	{
		return ColorAlpha(Gray, alpha);
	}

	public static Color BlackAlpha(float alpha)
	{
		return ColorAlpha(Black, alpha);
	}

	public static string RGBToHex(Color color)
	{
		return "^C" + ToHex(color.r) + ToHex(color.g) + ToHex(color.b) + "FF";
	}

	public static string AlphaColorToHex(Color color)
	{
		return ToHex(color.a);
	}

	public static string GetColorFormatingEnd(bool asianText)
	{
		return asianText ? "</color>" : ColorCodeNormal;
	}

	// Localizer draws a text through the TextMesh once it holds Asian characters (Utils.ContainsAsianText).
	// textOnly: the text is shown on its own; otherwise it goes into a localized sentence, which is Asian in an Asian language.
	public static string FormatTextAsInfo(string text, bool textOnly = false)
	{
		return FormatText(text, ColorInfo, textOnly);
	}

	public static string FormatTextAsHighlight(string text, bool textOnly = false)
	{
		return FormatText(text, ColorHighlight, textOnly);
	}

	public static string FormatTextAsGold(string text, bool textOnly = false)
	{
		return FormatText(text, ColorGold, textOnly);
	}

	public static string FormatTextAsAura(string text, bool textOnly = false)
	{
		return FormatText(text, ColorAura, textOnly);
	}

	public static string FormatTextAsGreen(string text, bool textOnly = false)
	{
		return FormatText(text, ColorGreen, textOnly);
	}

	public static string FormatTextAsRed(string text, bool textOnly = false)
	{
		return FormatText(text, ColorRed, textOnly);
	}

	public static string FormatTextAsMana(string text, bool textOnly = false)
	{
		return FormatText(text, ColorMana, textOnly);
	}

	public static string FormatTextAsGray(string text, bool textOnly = false)
	{
		return FormatText(text, ColorGrayText, textOnly);
	}

	// "{" starts and "}" ends a highlight
	public static string ReplaceTextHighlights(string text, bool textOnly = false)
	{
		bool asianText = IsAsianText(text, textOnly);
		return text.Replace("{", GetColorFormatingStart(ColorHighlight, asianText)).Replace("}", GetColorFormatingEnd(asianText));
	}

	public static string GetSpaceChar()
	{
		return IsAsianLanguage() ? string.Empty : " ";
	}

	public static string GetPointChar()
	{
		return IsAsianLanguage() ? "\u3002" : ".";
	}

	public static string GetAndChar()
	{
		return Utils.LOCA("and", ELoca.UI);
	}

	public static Color GetLearnedSkillColor()
	{
		return ColorLearnedSkill;
	}

	public static Color GetRatingColor(ELeaderboardDivision division)
	{
		return RatingColors[(int)division];
	}

	public static string GetDivisionName(ELeaderboardDivision division)
	{
		return Utils.LOCA(division.ToString(), ELoca.UI);
	}

	// The same text OptionsMenu shows for the current preference
	public static string GetControllerGlyphName(EControllerGlyphPreference preference)
	{
		return Utils.LocalizeString(preference.ToString(), true);
	}

	public static string GetElementIconString(EElement element)
	{
		return "Element" + GetElementName(element);
	}

	public static string GetElementAsString(EElement element)
	{
		return Utils.LOCA(GetElementName(element), ELoca.UI);
	}

	public static string GetMonsterTypeString(EMonsterType type)
	{
		return Utils.LOCA(type.ToString(), ELoca.UI);
	}

	public static Vector2 OrientationToVector(EOrientation orientation)
	{
		return orientation == EOrientation.BottomCenter ? new Vector2(0f, -1f) : Vector2.zero;
	}

	// EElement.None shares its value with Neutral
	private static string GetElementName(EElement element)
	{
		return element == EElement.Neutral ? "Neutral" : element.ToString();
	}

	private static string FormatText(string text, Color color, bool textOnly)
	{
		bool asianText = IsAsianText(text, textOnly);
		return GetColorFormatingStart(color, asianText) + text + GetColorFormatingEnd(asianText);
	}

	private static string GetColorFormatingStart(Color color, bool asianText)
	{
		if (asianText)
		{
			return "<color=#" + ToHex(color.r * 2f) + ToHex(color.g * 2f) + ToHex(color.b * 2f) + ToHex(color.a) + ">";
		}
		return RGBToHex(color);
	}

	private static bool IsAsianText(string text, bool textOnly)
	{
		return Utils.ContainsAsianText(text) || (!textOnly && IsAsianLanguage());
	}

	private static bool IsAsianLanguage()
	{
		return GameController.Instance != null && OptionsManager.Instance.IsAsianLanguage();
	}

	private static string ToHex(float value)
	{
		return ((int)(Mathf.Clamp01(value) * 255f + 0.5f)).ToString("X2");
	}
}
