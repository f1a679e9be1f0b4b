public enum ECharacterVisuals
{
	None,
	Male,
	Female
}
