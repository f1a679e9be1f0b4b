public enum EKeeperRank
{
	KeeperAspirant,
	KeeperNovice,
	KeeperSeeker,
	KeeperLancer,
	KeeperRanger,
	KeeperKnight,
	KeeperChampion,
	KeeperDragoon,
	KeeperMaster
}
