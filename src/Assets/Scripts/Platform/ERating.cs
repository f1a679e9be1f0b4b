public enum ERating
{
	Victories = 7,
	Losses = 8
}
