/*
 * Turns a placed monster encounter into a combat. It picks the enemy group and works out which
 * side of the player the enemies stand on. It then places both sides on the ground and passes the
 * result to CombatController. Auto-start encounters spawn their enemies in Start, unless saved
 * progress marks them solved; other encounters build their enemies on the first StartCombat.
 * DeterminedEnemies holds the live group between spawning and completion, and Update moves
 * champion enemies when the player crosses sides. SetCompleted and FailedCombat end the encounter
 * and decide whether the group is kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterEncounter : Interactable
{
	public delegate void EncounterCompletedDelegate(bool wonCombat);

	[Serializable]
	public class EncounterConfig
	{
		public int level;

		public float weight;

		public GameObject[] Monster;

		public void SetDefaults()
		{
			level = 1;
			weight = 1f;
			Monster = new GameObject[3];
		}
	}

	public List<Monster> DeterminedEnemies { get; set; }

	public bool IsCompleted { get; set; }

	public EEncounterType EncounterType;

	public bool AutoStart = true;

	public bool CanRetreat = true;

	public float ContrahentsDistance = 160f;

	public float MonsterBoundsRange = 200f;

	public EncounterConfig PredefinedMonsters;

	public bool VariableLevel = true;

	public string AutoStartOnBool = string.Empty;

	public int overrideDirection;

	public GameObject RandomMonsters;

	public EncounterCompletedDelegate OnEncounterCompleted;

	public NPC Trainer;

	public AudioClip AudioOverride;

	public bool ContinueAudioAfterCombat;

	protected int spawnedDirection;

	/// <summary>
	/// Players never interact with this directly; combat comes through PlayerContact or an outside
	/// call to StartCombat.
	/// </summary>
	public override bool CanInteract()
	{
		return false;
	}

	public bool IsChampion
	{
		get
		{
			if (EncounterType != EEncounterType.Champion)
			{
				return EncounterType == EEncounterType.ChampionChallenge;
			}
			return true;
		}
	}

	public bool IsNormalEncounter
	{
		get
		{
			if (EncounterType != EEncounterType.Normal)
			{
				return EncounterType == EEncounterType.GuaranteedEggDrop;
			}
			return true;
		}
	}

	public bool IsChampionChallenge => EncounterType == EEncounterType.ChampionChallenge;

	public bool IsInfinityArena => EncounterType == EEncounterType.InfinityArena;

	public bool IsKeeperBattle
	{
		get
		{
			if (EncounterType != EEncounterType.KeeperBattle && EncounterType != EEncounterType.KeeperBattleChallenge)
			{
				return EncounterType == EEncounterType.OnlineBattle;
			}
			return true;
		}
	}

	public bool IsOnlineBattle => EncounterType == EEncounterType.OnlineBattle;

	public bool IsKeeperBattleChallenge => EncounterType == EEncounterType.KeeperBattleChallenge;

	public bool CanForfeit
	{
		get
		{
			if (!IsOnlineBattle && !IsInfinityArena && !IsChampionChallenge)
			{
				return IsKeeperBattleChallenge;
			}
			return true;
		}
	}

	public int LoseGoldAmount { get; protected set; }

	/// <summary>
	/// True when AutoStart is set, or when AutoStartOnBool names a progress bool that is currently
	/// true.
	/// </summary>
	public bool IsAutoStart
	{
		get
		{
			if (!AutoStart)
			{
				if (AutoStartOnBool != string.Empty)
				{
					return ProgressManager.Instance.GetBool(AutoStartOnBool);
				}
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Only normal and champion encounters can scale, and only when VariableLevel is on.
	/// </summary>
	public bool IsVariableLevelEncounter
	{
		get
		{
			if (VariableLevel)
			{
				if (!IsNormalEncounter)
				{
					return IsChampion;
				}
				return true;
			}
			return false;
		}
	}

	public bool IsCombatNormalEncounter { get; private set; }

	/// <summary>
	/// A scaling encounter uses the minimap entry's EncounterLevel, or the player's
	/// CurrentSpawnLevel when that is 0, but never goes below the configured level. For example, a
	/// configured level of 5 with an entry level of 0 and a spawn level of 8 gives 8.
	/// </summary>
	public int Level
	{
		get
		{
			if (IsVariableLevelEncounter)
			{
				int spawnLevel = ((PlayerController.Instance.Minimap.CurrentEntry.EncounterLevel != 0) ? PlayerController.Instance.Minimap.CurrentEntry.EncounterLevel : PlayerController.Instance.CurrentSpawnLevel);
				return Mathf.Max(PredefinedMonsters.level, spawnLevel);
			}
			return PredefinedMonsters.level;
		}
	}

	/// <summary>
	/// Only champion encounters that start on their own and are still unsolved begin combat on
	/// touch.
	/// </summary>
	public override void PlayerContact()
	{
		if (IsAutoStart && IsChampion && !IsCompleted)
		{
			StartCombat(false);
		}
	}

	public void StartCombat(bool isNormalEncounter = false, Monster contactedMonster = null)
	{
		if (PlayerController.Instance.Physics.IsRiding)
		{
			PlayerController.Instance.Follower.RidingBeforeCombat = true;
		}
		PlayerController.Instance.Follower.CancelExploreAction();
		CombatController.Instance.Direction = GetDirection(contactedMonster);
		IsCombatNormalEncounter = isNormalEncounter;
		// With no pre-spawned group, enemies are built now, and spawnedDirection is recorded for
		// Update. A pre-spawned group is only moved to the side worked out for the contacted
		// monster.
		if (DeterminedEnemies == null)
		{
			Vector3 enemyPos = GetEnemyPos();
			spawnedDirection = GetDirection();
			SetupEnemies(enemyPos, true);
		}
		else
		{
			CombatController.Instance.SetupEnemyPositions(DeterminedEnemies, GetEnemyPos(contactedMonster));
		}
		// The player stands ContrahentsDistance / 2 on the side opposite the enemies. With the
		// default of 160, each side is 80 units from the encounter's centre.
		Vector3 position = base.transform.position + Vector3.left * (ContrahentsDistance / 2f) * (float)CombatController.Instance.Direction;
		RaycastHit2D raycastHit2D = Utils.CheckForGround(position);
		RaycastHit2D raycastHit2D2 = Utils.CheckForGround(GetEnemyPos(contactedMonster));
		// Combat starts only when ground is found under both the player and the enemy spot;
		// otherwise the call does nothing beyond the setup above.
		if ((bool)raycastHit2D.collider && (bool)raycastHit2D2.collider)
		{
			position.y = raycastHit2D.point.y;
			CombatController.Instance.StartCombat(position, GetEnemyPos(contactedMonster), DeterminedEnemies, this, isNormalEncounter);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (GameController.Instance == null)
		{
			return;
		}
		// Champion enemies stand visible before combat, so they are moved to the other side
		// whenever the player crosses over the encounter.
		if (DeterminedEnemies != null && IsChampion && spawnedDirection != GetDirection())
		{
			spawnedDirection = GetDirection();
			CombatController.Instance.Direction = spawnedDirection;
			CombatController.Instance.SetupEnemyPositions(DeterminedEnemies, GetEnemyPos(), true);
		}
		// Editor-only guides that outline MonsterBoundsRange around the encounter, with the
		// vertical extent scaled by 0.3.
		Debug.DrawRay(base.transform.position + new Vector3(0f - MonsterBoundsRange, -40f, -10f), Vector3.up * 80f, Color.cyan);
		Debug.DrawRay(base.transform.position + new Vector3(MonsterBoundsRange, -40f, -10f), Vector3.up * 80f, Color.cyan);
		Debug.DrawRay(base.transform.position + new Vector3(-40f, MonsterBoundsRange * 0.3f, -10f), Vector3.right * 80f, Color.cyan);
		Debug.DrawRay(base.transform.position + new Vector3(-40f, (0f - MonsterBoundsRange) * 0.3f, -10f), Vector3.right * 80f, Color.cyan);
	}

	private void SetupEnemies(Vector3 enemyPos, bool animate = false)
	{
		// Any ReassignEncounter on this object runs before CombatController builds the group.
		ReassignEncounter reassignEncounter = GetComponent<ReassignEncounter>();
		if (reassignEncounter != null)
		{
			reassignEncounter.Reassign();
		}
		DeterminedEnemies = CombatController.Instance.SetupEnemies(this, enemyPos, IsChampion);
		LoseGoldAmount = 0;
		// The gold lost on defeat is three times the summed gold rewards. For example, enemies
		// worth 10 and 20 give 90.
		foreach (Monster determinedEnemy in DeterminedEnemies)
		{
			LoseGoldAmount += determinedEnemy.GetGoldReward() * 3;
		}
		foreach (Monster enemy in DeterminedEnemies)
		{
			enemy.Encounter = this;
			enemy.InitEnemy();
		}
	}

	/// <summary>
	/// Only auto-start encounters are saved as solved, by scene name and ID. The group is then
	/// cleared, so a later StartCombat builds a new one.
	/// </summary>
	public void SetCompleted()
	{
		if (IsAutoStart)
		{
			IsCompleted = true;
			ProgressManager.Instance.AddSolvedEncounter(GameController.Instance.CurrentSceneName, ID);
		}
		CompleteEncounter();
		DeterminedEnemies = null;
	}

	/// <summary>
	/// After a loss, auto-start encounters keep their spawned group for a retry; the others drop it
	/// and rebuild on the next start.
	/// </summary>
	public void FailedCombat()
	{
		CompleteEncounter();
		if (!IsAutoStart)
		{
			DeterminedEnemies = null;
		}
	}

	private void CompleteEncounter()
	{
		if ((bool)Trainer && (bool)Trainer.GetComponent<NPC>() && Trainer.GetComponent<NPC>().FollowerInstance != null)
		{
			Trainer.GetComponent<NPC>().FollowerInstance.SetVisible(true);
		}
	}

	/// <summary>
	/// The ScriptOwner script runs before the OnEncounterCompleted callback.
	/// </summary>
	public void TriggerEndCombatScript(bool wonCombat)
	{
		ScriptOwner scriptOwner = GetComponent<ScriptOwner>();
		if (scriptOwner != null)
		{
			scriptOwner.FinishCombat(wonCombat);
		}
		if (OnEncounterCompleted != null)
		{
			OnEncounterCompleted(wonCombat);
		}
	}

	protected override void Start()
	{
		base.Start();
		if (!(GameController.Instance == null) && base.gameObject.activeSelf)
		{
			Monster monster = null;
			GameObject[] monsterPrefabs = PredefinedMonsters.Monster;
			// The last predefined monster whose SkillManager has a champion passive is the one
			// checked against the killed-champions record.
			foreach (GameObject gameObject in monsterPrefabs)
			{
				if ((bool)gameObject.GetComponent<Monster>().GetComponent<SkillManager>().GetChampionPassive())
				{
					monster = gameObject.GetComponent<Monster>();
				}
			}
			// A champion already beaten is hidden for good. Otherwise an auto-start encounter is
			// marked completed from saved progress, or spawns its enemies.
			if (EncounterType == EEncounterType.Champion && monster != null && ProgressManager.Instance.WasChampionKilled(monster))
			{
				base.gameObject.SetActive(false);
			}
			else if (IsAutoStart)
			{
				if (ProgressManager.Instance.ContainsSolvedEncounter(GameController.Instance.CurrentSceneName, ID))
				{
					IsCompleted = true;
				}
				else
				{
					SpawnEnemies();
				}
			}
		}
	}

	public void SpawnEnemies()
	{
		IsCompleted = false;
		spawnedDirection = GetDirection();
		CombatController.Instance.Direction = spawnedDirection;
		SetupEnemies(GetEnemyPos());
	}

	/// <summary>
	/// overrideDirection wins when it is non-zero. After that comes the player's horizontal
	/// velocity, if the player is moving. Otherwise the sign of the x offset from the player to the
	/// monster or the encounter is used.
	/// </summary>
	private int GetDirection(Monster contactedMonster = null)
	{
		if (overrideDirection != 0)
		{
			return overrideDirection;
		}
		if (contactedMonster != null)
		{
			if (PlayerController.Instance.Physics.Velocity.x != 0f)
			{
				return (int)Mathf.Sign(PlayerController.Instance.Physics.Velocity.x);
			}
			int direction = (int)Mathf.Sign(contactedMonster.transform.position.x - PlayerController.Instance.transform.position.x);
			if (direction == 0)
			{
				return 1;
			}
			return direction;
		}
		return (int)Mathf.Sign(base.transform.position.x - PlayerController.Instance.transform.position.x);
	}

	private Vector3 GetEnemyPos(Monster contactedMonster = null)
	{
		// The enemy spot lies ContrahentsDistance / 2 from the centre on the chosen side; it keeps
		// its height when no ground is found below it.
		Vector3 position = base.transform.position + Vector3.right * (ContrahentsDistance / 2f) * (float)GetDirection(contactedMonster);
		RaycastHit2D raycastHit2D = Utils.CheckForGround(position);
		if ((bool)raycastHit2D.collider)
		{
			position.y = raycastHit2D.point.y;
		}
		return position;
	}

	/// <summary>
	/// A RandomMonsters object, if set, supplies a weighted random config; otherwise the fixed
	/// PredefinedMonsters config is used.
	/// </summary>
	public EncounterConfig DetermineEnemy()
	{
		if ((bool)RandomMonsters)
		{
			return RandomMonsters.GetComponent<MonsterEncounterDefine>().GetRandomConfig();
		}
		return PredefinedMonsters;
	}
}
