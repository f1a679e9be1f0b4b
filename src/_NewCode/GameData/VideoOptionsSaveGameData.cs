/*
 * Holds the saved screen mode and resolution as four ints. Clone copies each field into a new
 * instance that shares no state with the original.
 */
using System;

[Serializable]
public class VideoOptionsSaveGameData : ICloneable 
{
    public int ScreenMode;
	public int ResolutionWidth;
	public int ResolutionHeight;
	public int ResolutionRefreshRate;

	public object Clone()
	{
		return new VideoOptionsSaveGameData()
		{
			ScreenMode = ScreenMode,
			ResolutionWidth = ResolutionWidth,
			ResolutionHeight = ResolutionHeight,
			ResolutionRefreshRate = ResolutionRefreshRate,
        };
	}
}
