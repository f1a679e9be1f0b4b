public enum EUniqueItemId
{
	DoubleJumpBoots = 1
}
