/*
 * Works out the player's keeper rank from how many champion scores ProgressManager holds,
 * comparing that count against fixed cumulative thresholds per rank. GetKeeperRank is the base for
 * the next-rank, remaining-count and unlocked-feature queries, and each of them calls it afresh.
 * Rank names are localized with a gender-specific key.
 */
using UnityEngine;
using System;

public class KeeperRank : MonoBehaviour {
	/// <summary>
	/// Also serves as the requirement for KeeperMaster in GetChampionsRequiredForRank.
	/// </summary>
	internal const int kTotalNumChampions = 23;

	/// <summary>
	/// Uses the female loca keys unless the player is male or forceMaleGender is set; a rank
	/// missing from the switch gives an empty string.
	/// </summary>
	public string GetKeeperRankName(EKeeperRank rank, bool forceMaleGender = false) 
	{
		if (PlayerController.Instance.Gender == EGender.Male || forceMaleGender)
		{
			switch (rank) 
			{
				case EKeeperRank.KeeperAspirant: 	return Utils.LOCA("Keeper Aspirant", ELoca.KeeperRank);
				case EKeeperRank.KeeperNovice:   	return Utils.LOCA("Keeper Novice", ELoca.KeeperRank);
				case EKeeperRank.KeeperSeeker:   	return Utils.LOCA("Keeper Seeker", ELoca.KeeperRank);
				case EKeeperRank.KeeperLancer:   	return Utils.LOCA("Keeper Lancer", ELoca.KeeperRank);
				case EKeeperRank.KeeperRanger:   	return Utils.LOCA("Keeper Ranger", ELoca.KeeperRank);
				case EKeeperRank.KeeperKnight:		return Utils.LOCA("Keeper Knight", ELoca.KeeperRank);
				case EKeeperRank.KeeperDragoon:  	return Utils.LOCA("Keeper Dragoon", ELoca.KeeperRank);
				case EKeeperRank.KeeperChampion: 	return Utils.LOCA("Keeper Champion", ELoca.KeeperRank);
				case EKeeperRank.KeeperMaster:   	return Utils.LOCA("Keeper Master", ELoca.KeeperRank);
			}
		}
		else
		{
			switch (rank) 
			{
				case EKeeperRank.KeeperAspirant: 	return Utils.LOCA("Keeper Aspirant (female)", ELoca.KeeperRank);
				case EKeeperRank.KeeperNovice:   	return Utils.LOCA("Keeper Novice (female)", ELoca.KeeperRank);
				case EKeeperRank.KeeperSeeker:   	return Utils.LOCA("Keeper Seeker (female)", ELoca.KeeperRank);
				case EKeeperRank.KeeperLancer:   	return Utils.LOCA("Keeper Lancer (female)", ELoca.KeeperRank);
				case EKeeperRank.KeeperRanger:   	return Utils.LOCA("Keeper Ranger (female)", ELoca.KeeperRank);
				case EKeeperRank.KeeperKnight:		return Utils.LOCA("Keeper Knight (female)", ELoca.KeeperRank);
				case EKeeperRank.KeeperDragoon:  	return Utils.LOCA("Keeper Dragoon (female)", ELoca.KeeperRank);
				case EKeeperRank.KeeperChampion: 	return Utils.LOCA("Keeper Champion (female)", ELoca.KeeperRank);
				case EKeeperRank.KeeperMaster:   	return Utils.LOCA("Keeper Master (female)", ELoca.KeeperRank);
			}
		}

		return String.Empty;
	}

	/// <summary>
	/// Walks the ranks in enum value order and returns the one just before the first rank whose
	/// requirement exceeds the number of champion scores. With 23 or more scores no requirement
	/// exceeds the count, so the result is KeeperMaster.
	/// </summary>
	public EKeeperRank GetKeeperRank() 
	{
		int count = ProgressManager.Instance.ChampionScores.Count;
		foreach (EKeeperRank r in Enum.GetValues(typeof(EKeeperRank))) 
		{
			if (count < GetChampionsRequiredForRank(r)) 
			{
				return r - 1;
			}
		}
		return EKeeperRank.KeeperMaster;
	}

	public EKeeperRank GetNextKeeperRank() 
	{
		EKeeperRank rank = GetKeeperRank();
		if (rank == EKeeperRank.KeeperMaster) 
		{ 
			return EKeeperRank.KeeperMaster; // The next rank of a master is a master.
		}
		return rank + 1;
	}

	/// <summary>
	/// Gives the scores still missing for the next threshold, e.g. 10 scores against a next-rank
	/// requirement of 12 gives 2; at Master it gives 0.
	/// </summary>
	public int GetChampionsRequiredForNextRank() 
	{
		EKeeperRank rank = GetKeeperRank();
		if (rank == EKeeperRank.KeeperMaster) 
		{
			return 0;
		}
		return GetChampionsRequiredForRank(rank + 1) - ProgressManager.Instance.ChampionScores.Count;
	}

	/// <summary>
	/// Thresholds are cumulative score counts; any value not listed needs 0.
	/// </summary>
	public int GetChampionsRequiredForRank(EKeeperRank rank) 
	{
		switch (rank) 
		{
			case EKeeperRank.KeeperAspirant: 	return 0;
			case EKeeperRank.KeeperNovice:   	return 3;
			case EKeeperRank.KeeperSeeker:   	return 5;
			case EKeeperRank.KeeperLancer:   	return 7;
			case EKeeperRank.KeeperRanger:   	return 9;
			case EKeeperRank.KeeperKnight:   	return 12;
			case EKeeperRank.KeeperChampion: 	return 15;
			case EKeeperRank.KeeperDragoon:  	return 18;
			case EKeeperRank.KeeperMaster:   	return kTotalNumChampions;
		}
		return 0;
	}

	/// <summary>
	/// Only ranks that unlock a feature return that feature's localized name; every other rank
	/// gives an empty string.
	/// </summary>
	public string GetNewAvailableRankFeature() {
		switch (GetKeeperRank()) {
			case EKeeperRank.KeeperNovice: return Utils.LOCA("Duel Circle", ELoca.UI);
			case EKeeperRank.KeeperSeeker: return Utils.LOCA("Infinity Arena", ELoca.UI);
		}

		return String.Empty;
	}
}
