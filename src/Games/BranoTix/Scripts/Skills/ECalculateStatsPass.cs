public enum ECalculateStatsPass
{
	Pass1,
	Pass2,
	Pass3
}
