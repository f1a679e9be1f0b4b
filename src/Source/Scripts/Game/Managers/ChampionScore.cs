using System;

[Serializable]
public struct ChampionScore
{
	public int ChampionId;
	public int Score;
	public int Points;
}
