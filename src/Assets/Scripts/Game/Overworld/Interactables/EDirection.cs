public enum EDirection
{
	Right,
	Left,
	Top,
	Bottom
}
