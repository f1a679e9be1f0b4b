using UnityEngine;

public abstract class MonsterMenuItem : MonoBehaviour
{
	public abstract void SetMonster(Monster monster, int direction = 1, bool switchWithPrevious = false);

	public abstract Monster GetMonster();

	public abstract void SetPreselected(bool preselected);
}
