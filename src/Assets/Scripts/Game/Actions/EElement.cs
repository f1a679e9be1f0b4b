public enum EElement
{
	Neutral,
	Earth,
	Fire,
	Water,
	Wind,
	Physical,
	Magical,
	Debuff,
	NoElement,
	None = Neutral
}
