// Stand-in for 2D Toolkit: EShift, the game's monster shift that its modified tk2dBaseSprite carries (declared here, beside the sprite, for the game to use).
public enum EShift
{
	Normal = 0,
	Light = 1,
	Dark = 2,
	None = Normal
}
