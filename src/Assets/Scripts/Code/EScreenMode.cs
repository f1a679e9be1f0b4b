public enum EScreenMode
{
	FullScreen,
	FullBorderless,
	Windowed
}
