public enum EProcType
{
	None,
	Sidekick,
	Shock,
	DoubleStrike
}
