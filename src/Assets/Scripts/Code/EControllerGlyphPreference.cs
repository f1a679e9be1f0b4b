public enum EControllerGlyphPreference
{
	Automatic,
	PlayStation,
	Xbox
}
