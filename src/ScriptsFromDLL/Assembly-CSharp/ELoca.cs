public enum ELoca
{
	UI,
	Dialogue,
	Buffs,
	BuffDescription,
	ItemDescription,
	KeeperRank
}
