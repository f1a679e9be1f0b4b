using System;
using System.Collections.Generic;

[Serializable]
public struct MonsterData
{
	public int MonsterId;
	public bool Hatched;
	public List<BaseItem> ReceivedItems;
}
