using System;

[Serializable]
public struct PassiveSkillEntry
{
	public int SkillId;
	public int OccurenceNr;
	public int SkillTreeNr;
	public int SkillTreeOccurence;
}
