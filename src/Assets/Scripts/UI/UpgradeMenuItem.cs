/*
 * Holds the monster that owns a listed upgrade entry; SetOwner shows the portrait only for a
 * non-null monster.
 */
using UnityEngine;

public class UpgradeMenuItem : MonoBehaviour
	{
		public Monster Monster { get; protected set; }

		public void SetOwner(Monster monster)
		{
			this.Monster = monster;
			this.Portrait.gameObject.SetActive(monster != null);
			if (monster != null)
			{
				this.Portrait.SetMonster(monster);
				this.Portrait.SetSelected(true);
			}
		}

		public MonsterPortrait Portrait;
	}
