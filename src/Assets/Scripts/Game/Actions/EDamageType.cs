public enum EDamageType
{
	Physical,
	Magical
}
