public enum EOrientation
{
	BottomCenter
}
