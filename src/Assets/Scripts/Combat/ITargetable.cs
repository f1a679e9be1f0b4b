// A target of a combat action: a Monster or a MonsterList.
public interface ITargetable
{
}
