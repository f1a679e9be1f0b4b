public enum EFamiliar
{
	Keeper,
	Wolf,
	Eagle
}
