public enum EEncounterType
{
	Normal,
	Champion,
	ChampionChallenge,
	KeeperBattle,
	KeeperBattleChallenge,
	OnlineBattle,
	GuaranteedEggDrop,
	InfinityArena
}
