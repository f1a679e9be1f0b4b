public enum EEffectLayer
{
	ObjectForeground = 3
}
