/*
 * Runs a turn-based battle between up to three active player monsters and up to three active
 * enemies, from setup through the turns to rewards and teardown. StartCombat prepares the scene
 * and enemy list, and SetupPlayerMonsters places the party and schedules StartFirstCombatTurn.
 * From then on a StateMachine keyed by CombatStates drives the loop: Upkeep resolves start-of-turn
 * effects, MonsterTurn waits for a player choice, an AI action or a network action, and
 * MonsterDyingDelay or ActionFinishedDelay lead on to StartNextTurn. CheckEndCombat ends the fight
 * through WinCombat or LoseCombat, which pass through the victory, result and experience screens
 * to OnEndCombatFinished and CleanupCombat. Keeper battles add backup lists that refill fallen
 * slots, and online battles route the opponent's choices through MultiplayerController instead of
 * the AI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatController : MonoBehaviour
{
	/// <summary>
	/// Phases of the battle state machine. CancelCombatExecute compares these IDs numerically and
	/// treats VictoryScreen and every later value as a battle that is already ending, so a new
	/// state must be placed with that order in mind.
	/// </summary>
	public enum CombatStates
	{
		Inactive = 0,
		Intro = 1,
		Upkeep = 2,
		MonsterTurn = 3,
		MonsterDyingDelay = 4,
		ActionFinishedDelay = 5,
		VictoryScreen = 6,
		ResultScreen = 7,
		ExpScreen = 8,
		EndCombat = 9,
		DisplayingOnlineMessage = 10
	}

	/// <summary>
	/// OnMenuItemSelect compares against DefaultActions using these same numbers written as
	/// literals, so the list order in DefaultActions must match this enum. Attack has no special
	/// case and goes through SelectAction like any other action.
	/// </summary>
	public enum DefaultActionIDs
	{
		Attack = 0,
		Items = 1,
		EnemyInfo = 2,
		Switch = 3,
		Forfeit = 4
	}

	/// <summary>
	/// Slots per side. It also sizes the health bar pools built in Start. The keeper split in
	/// StartCombat writes 3 directly instead of using this constant.
	/// </summary>
	public const int ACTIVE_MONSTER_COUNT = 3;

	/// <summary>
	/// Length of the EndCombat state before its timeout calls OnEndCombatFinished. ExpScreenClosed
	/// also uses it as the fade-out time for player monsters, so the fade ends when the state does.
	/// </summary>
	[SerializeField]
	private float EndCombatDuration = 0.5f;

	/// <summary>
	/// How long the VictoryScreen state lasts before its timeout calls StartResultScreen.
	/// </summary>
	[SerializeField]
	private float VictoryDuration = 1f;

	[SerializeField]
	private GameObject HealthBarPrefab;

	[SerializeField]
	private GameObject ChampionHealthBarPrefab;

	/// <summary>
	/// Built-in menu actions, looked up by DefaultActionIDs index in OnMenuItemSelect.
	/// </summary>
	public List<GameObject> DefaultActions;

	public ComboMeter ComboMeter;

	private PlayerController player;

	private CombatUIController combatUi;

	/// <summary>
	/// Horizontal gap in world units between neighbouring slots. Every formation formula multiplies
	/// a slot index or a slot count by this value.
	/// </summary>
	[SerializeField]
	private float MonsterDistance = 1.5f;

	/// <summary>
	/// Scratch list filled by AddRewardItem and handed to PopupController.ShowRewards. Each reward
	/// path clears it after showing. The champion challenge branch of GrantReward leaves it filled
	/// on purpose so that ShowNewRecordReward can display it once the record popup is confirmed.
	/// </summary>
	private List<InventoryItem> rareRewards = new List<InventoryItem>();

	private List<InventoryItem> commonRewards = new List<InventoryItem>();

	/// <summary>
	/// Countdown in seconds that UpkeepUpdate runs down before handing over to MonsterTurn.
	/// TriggerUpkeepEffects sets it, and a monster switch sets it to 0.1.
	/// </summary>
	private float remainingUpkeepDuration;

	/// <summary>
	/// Keeper rank read at the start of combat. CleanupCombat compares it with the rank after a win
	/// to decide whether to show the rank-up dialogue.
	/// </summary>
	private EKeeperRank BeforeCombatRank;

	/// <summary>
	/// Which side is acting. GetCurrentTurnMonsters, UpkeepUpdate and StartNextTurn all branch on
	/// it.
	/// </summary>
	private bool playerTurn = true;

	/// <summary>
	/// Enemy slot picked by TanukiAppearEffect and reused one second later by TanukiAppear. Both
	/// timers must therefore see the same Enemies list.
	/// </summary>
	private int tanukiIndex;

	/// <summary>
	/// Set after a voluntary switch. The next completed Upkeep then goes to MonsterActionFinished,
	/// which counts the switch as that slot's action, instead of auto-selecting a monster.
	/// </summary>
	private bool switchMonsterUpkeep;

	/// <summary>
	/// Callback run once GiveBackUsedConsumables has shown its last page.
	/// </summary>
	private PopupController.PopupDelegate givebackConsumablesFunction;

	/// <summary>
	/// Resolves through GameController on every access instead of storing a static reference.
	/// </summary>
	public static CombatController Instance
	{
		get
		{
			return GameController.Instance.Combat;
		}
	}

	/// <summary>
	/// Active enemy slots in formation order, where the list index is the slot index. StartCombat
	/// replaces the whole list, and OnEndCombatFinished sets it to null.
	/// </summary>
	public List<Monster> Enemies
	{
		get;
		protected set;
	}

	/// <summary>
	/// Set by StartCombat for offline keeper battles and by SetupPlayerMonsters for online ones.
	/// CleanupCombat only empties it, so later battles can find an empty list here rather than
	/// null.
	/// </summary>
	public List<Monster> BackupEnemies
	{
		get;
		protected set;
	}

	/// <summary>
	/// Enemies moved out of their slot by MonsterEntersFromBackup after dying. They are kept so
	/// OnEndCombatFinished can destroy them with the rest.
	/// </summary>
	public List<Monster> DeadEnemies
	{
		get;
		protected set;
	}

	public TargetSelector TargetSelector
	{
		get;
		protected set;
	}

	/// <summary>
	/// The monster whose action is being chosen or executed. Only SelectMonster sets it.
	/// </summary>
	public Monster CurrentMonster
	{
		get;
		protected set;
	}

	/// <summary>
	/// The list object is created once in Start and only ever cleared or written by slot, never
	/// replaced. TargetPlayerMonsters wraps it, so its wrapper stays valid across battles.
	/// </summary>
	public List<Monster> PlayerMonsters
	{
		get;
		protected set;
	}

	public List<Monster> BackupPlayerMonsters
	{
		get;
		protected set;
	}

	public List<Monster> DeadPlayerMonsters
	{
		get;
		protected set;
	}

	/// <summary>
	/// MonsterList wrapper used as a single ITargetable when an action hits a whole side.
	/// StartCombat points it at the new enemy list each battle.
	/// </summary>
	public MonsterList TargetEnemies
	{
		get;
		protected set;
	}

	public MonsterList TargetPlayerMonsters
	{
		get;
		protected set;
	}

	public CombatResult CombatResult
	{
		get;
		protected set;
	}

	public Vector3 EnemyPos
	{
		get;
		protected set;
	}

	public Vector3 PlayerPos
	{
		get;
		protected set;
	}

	public StateMachine<CombatStates> State
	{
		get;
		protected set;
	}

	/// <summary>
	/// Sign that mirrors the whole formation. Positions multiply by it, enemies face -Direction,
	/// and SelectMonsterPortrait checks it against 1 to reverse portrait order.
	/// </summary>
	public int Direction
	{
		get;
		set;
	}

	public MonsterAIManager MonsterAI
	{
		get;
		protected set;
	}

	public KeeperMonsterAIManager KeeperMonsterAI
	{
		get;
		protected set;
	}

	/// <summary>
	/// Full rounds played. StartNextTurn and CheckEndCombat add one only when the side that moves
	/// second finishes, so one count covers both halves of a round.
	/// </summary>
	public int TurnCount
	{
		get;
		set;
	}

	public bool IsPlayerTurn
	{
		get
		{
			return playerTurn;
		}
	}

	public MonsterEncounter CurrentEncounter
	{
		get;
		set;
	}

	public InfinityArenaNPC InfinityArenaNPC
	{
		get;
		set;
	}

	public bool WonCombat
	{
		get;
		set;
	}

	public bool RetreatedCombat
	{
		get;
		set;
	}

	public List<HealthBar> PlayerHealthBars
	{
		get;
		set;
	}

	/// <summary>
	/// Keeper battles use the keeper AI manager; every other offline battle uses the plain monster
	/// AI manager.
	/// </summary>
	public AbstractMonsterAIManager CurrentMonsterAI
	{
		get
		{
			if (!CurrentEncounter.IsKeeperBattle)
			{
				return MonsterAI;
			}
			return KeeperMonsterAI;
		}
	}

	public List<HealthBar> EnemyHealthBars
	{
		get;
		protected set;
	}

	public HealthBar ChampionHealthBar
	{
		get;
		protected set;
	}

	public UpkeepManager UpkeepManager
	{
		get;
		protected set;
	}

	public List<Referenceable> UniqueTrigger
	{
		get;
		protected set;
	}

	public List<Referenceable> UniqueTriggerStats
	{
		get;
		protected set;
	}

	/// <summary>
	/// Cancel deferred until a safe point. SelectMonster and StartNextTurn check it and then call
	/// CancelCombatExecute.
	/// </summary>
	public bool RequestedToCancelCombat
	{
		get;
		protected set;
	}

	public bool ForfeitedBattle
	{
		get;
		protected set;
	}

	/// <summary>
	/// Consumables spent in Infinity Arena or online battles, one entry per item with a quantity.
	/// OnEndCombatFinished gives them back if an online battle ends by disconnect or desync.
	/// </summary>
	public List<InventoryItem> UsedConsumables
	{
		get;
		protected set;
	}

	/// <summary>
	/// Creates the containers and the UpkeepManager during Awake, ahead of any Start.
	/// PlayerMonsters and the other lists are created later, in Start.
	/// </summary>
	private void Awake()
	{
		TargetSelector = GetComponent<TargetSelector>();
		CombatResult = new CombatResult();
		BackupPlayerMonsters = new List<Monster>();
		UpkeepManager = base.gameObject.AddComponent<UpkeepManager>();
		UniqueTrigger = new List<Referenceable>();
		UniqueTriggerStats = new List<Referenceable>();
		UsedConsumables = new List<InventoryItem>();
	}

	/// <summary>
	/// Needs the PlayerController and UIController instances to exist already. It subscribes the
	/// combat menu handler, builds the pooled health bars, and sets up the state machine's update
	/// functions, durations and timeouts.
	/// </summary>
	private void Start()
	{
		PlayerMonsters = new List<Monster>();
		DeadPlayerMonsters = new List<Monster>();
		DeadEnemies = new List<Monster>();
		// Enemies has not been assigned at this point. StartCombat later sets
		// TargetEnemies.Monsters to the real list.
		TargetEnemies = new MonsterList(Enemies);
		TargetPlayerMonsters = new MonsterList(PlayerMonsters);
		player = PlayerController.Instance;
		combatUi = UIController.Instance.CombatUI;
		combatUi.Menu.MenuList.OnItemSelected += OnMenuItemSelect;
		MonsterAI = base.gameObject.AddComponent<MonsterAIManager>();
		KeeperMonsterAI = base.gameObject.AddComponent<KeeperMonsterAIManager>();
		PlayerHealthBars = new List<HealthBar>();
		EnemyHealthBars = new List<HealthBar>();
		// Three bars per side plus one champion bar are created once and reused every battle by
		// slot index. Cleanup returns a bar to the pool instead of destroying it.
		for (int i = 0; i < ACTIVE_MONSTER_COUNT; i++)
		{
			PlayerHealthBars.Add(CreateHealthBar(false));
			EnemyHealthBars.Add(CreateHealthBar(false));
		}
		ChampionHealthBar = CreateHealthBar(true);
		State = new StateMachine<CombatStates>();
		// Upkeep has no duration; it lasts until UpkeepUpdate sets another state.
		State.GetState(CombatStates.Upkeep).UpdateFunction = UpkeepUpdate;
		State.GetState(CombatStates.VictoryScreen).StateDefaultDuration = VictoryDuration;
		State.GetState(CombatStates.VictoryScreen).TimeoutFunction = StartResultScreen;
		State.GetState(CombatStates.EndCombat).StateDefaultDuration = EndCombatDuration;
		State.GetState(CombatStates.EndCombat).TimeoutFunction = OnEndCombatFinished;
		// When the EndCombat timeout fires, the machine falls back to Inactive.
		State.GetState(CombatStates.EndCombat).FollowUpState = CombatStates.Inactive;
		State.GetState(CombatStates.MonsterDyingDelay).UpdateFunction = UpdateMonsterDyingDelay;
		// A 0.3 second pause. UpdateStartTurnDelay reads it through GetTimePassedInPercent and
		// starts the next turn once it reaches 1.
		State.GetState(CombatStates.ActionFinishedDelay).StateDefaultDuration = 0.3f;
		State.GetState(CombatStates.ActionFinishedDelay).UpdateFunction = UpdateStartTurnDelay;
	}

	/// <summary>
	/// Instantiates the bar hidden and marks it to survive scene loads, because the pool is built
	/// once in Start and reused by every battle.
	/// </summary>
	private HealthBar CreateHealthBar(bool champion)
	{
		GameObject gameObject = (!champion) ? UnityEngine.Object.Instantiate(HealthBarPrefab) : UnityEngine.Object.Instantiate(ChampionHealthBarPrefab);
		HealthBar healthBar = gameObject.GetComponent<HealthBar>();
		gameObject.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		return healthBar;
	}

	/// <summary>
	/// Returns the monster's own side. The Opposite variant returns the other side, and the Target
	/// variants return the MonsterList wrappers for whole-side actions.
	/// </summary>
	public List<Monster> GetAlliedMonsters(Monster monster)
	{
		if (monster.BelongsToPlayer)
		{
			return PlayerMonsters;
		}
		return Enemies;
	}

	public List<Monster> GetOppositeMonsters(Monster monster)
	{
		if (monster.BelongsToPlayer)
		{
			return Enemies;
		}
		return PlayerMonsters;
	}

	public MonsterList GetAlliedTargets(Monster monster)
	{
		if (monster.BelongsToPlayer)
		{
			return TargetPlayerMonsters;
		}
		return TargetEnemies;
	}

	public MonsterList GetOppositeTargets(Monster monster)
	{
		if (monster.BelongsToPlayer)
		{
			return TargetEnemies;
		}
		return TargetPlayerMonsters;
	}

	/// <summary>
	/// Ticks the state machine first, then runs the online timeout check, and handles keyboard
	/// input only while IsInteractive allows it.
	/// </summary>
	private void Update()
	{
		State.Update();
		// Online watchdog. While this client waits for the opponent during Upkeep or MonsterTurn,
		// a turn timer that has run more than 30 below zero reports the opponent as timed out.
		if ((State.IsState(CombatStates.Upkeep) || State.IsState(CombatStates.MonsterTurn)) && CurrentEncounter.IsOnlineBattle && MultiplayerController.Instance.WaitingToReceiveAction && CombatUIController.Instance.TurnTimer.Timer < -30f)
		{
			GameController.Instance.Matchmaking.OpponentTimeout();
		}
		if (!IsInteractive())
		{
			return;
		}
		// Handles at most one input per frame, and Interact takes precedence over switching
		// monsters.
		if (InputController.Instance.GetKeyDown(EInputType.Interact))
		{
			ProcessMonsterLevelSelection();
		}
		else if (InputController.Instance.GetKeyDown(EInputType.LeftMonster))
		{
			ChangeMonster(true);
		}
		else if (InputController.Instance.GetKeyDown(EInputType.RightMonster))
		{
			ChangeMonster(false);
		}
	}

	/// <summary>
	/// First setup step. It sets the encounter, camera, audio, UI, enemy list and the player and
	/// trainer positions, but does not position player monsters or start a turn. encounter defaults
	/// to null but is dereferenced, so a caller must pass one.
	/// </summary>
	public void StartCombat(Vector3 playerPos, Vector3 enemyPos, List<Monster> enemies, MonsterEncounter encounter = null, bool isNormalEncounter = true)
	{
		PlayerPos = playerPos;
		EnemyPos = enemyPos;
		CurrentEncounter = encounter;
		PlayerController.Instance.Follower.StartCombat();
		GameController.Instance.GameState.SetState(GameStateManager.GameStates.Combat);
		// This delay, and the later start-menu delay, are tied to this gameObject, the same object
		// CancelCombatExecute passes to Timer.EndTimers.
		Timer.StartTimer(base.gameObject, 0.5f, GameController.Instance.Audio.StartCombat);
		CameraController.Instance.StartCombat();
		UIController.Instance.Overlay.StartFlash(new Color(0.5f, 0.5f, 0.5f, 0.5f), 1.5f);
		UIController.Instance.AreaTitle.Hide();
		TurnCount = 0;
		remainingUpkeepDuration = 0f;
		RequestedToCancelCombat = false;
		BeforeCombatRank = PlayerController.Instance.Rank.GetKeeperRank();
		if (encounter.IsOnlineBattle)
		{
			// Only online battles start with an empty consumable record.
			UsedConsumables.Clear();
		}
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXStartCombat);
		Timer.StartTimer(base.gameObject, 1f, CombatUIController.Instance.StartMenu.Open);
		player.StateController.StartCombat();
		Enemies = enemies;
		TargetEnemies.Monsters = enemies;
		CombatResult.Reset();
		foreach (Monster item in PlayerController.Instance.Monsters.Active)
		{
			item.StateManager.State.SetState(MonsterStateManager.States.Idle);
		}
		// An offline keeper battle receives all six monsters at once. Entries 3 to 5 move to
		// BackupEnemies and the first three stay active, so the list needs at least six entries or
		// GetRange throws.
		if (encounter.IsKeeperBattle && !encounter.IsOnlineBattle)
		{
			BackupEnemies = enemies.GetRange(3, 3);
			enemies.RemoveRange(3, 3);
		}
		State.SetState(CombatStates.Intro);
		combatUi.StartCombat();
		UIController.Instance.Minimap.Hide();
		// Encounter progress is not recorded for online opponents.
		if (!encounter.IsOnlineBattle)
		{
			for (int i = 0; i < Enemies.Count; i++)
			{
				ProgressManager.Instance.EncounteredMonster(Enemies[i]);
			}
			if (BackupEnemies != null)
			{
				for (int j = 0; j < BackupEnemies.Count; j++)
				{
					ProgressManager.Instance.EncounteredMonster(BackupEnemies[j]);
				}
			}
		}
		// Online enemies are hidden here. SetupPlayerMonsters later picks which of them to field
		// from the opponent's indices.
		for (int k = 0; k < Enemies.Count; k++)
		{
			Monster monster = Enemies[k];
			monster.StartCombat();
			if (encounter.IsOnlineBattle)
			{
				monster.gameObject.SetActive(false);
			}
			else
			{
				monster.MonsterEntersCombat(k, isNormalEncounter);
			}
			// Champion enemies get one stack of the Champion special buff.
			if (monster.IsChampion)
			{
				monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Champion, 1, true);
			}
		}
		if (BackupEnemies != null)
		{
			foreach (Monster backupEnemy in BackupEnemies)
			{
				backupEnemy.StartCombat();
			}
		}
		// Example: 3 active monsters, MonsterDistance 1.5 and Direction 1 put the player
		// (3+1)*1.5/2 = 3 units behind PlayerPos.x, behind the monster row, and the trainer 3
		// units beyond EnemyPos.x. Half the sprite height lifts each figure onto the ground line,
		// and z minus 0.5 draws it in front.
		int activeCount = Mathf.Min(ACTIVE_MONSTER_COUNT, player.Monsters.Active.Count);
		float playerX = (float)PlayerPos.x - (float)(activeCount + 1) * MonsterDistance / 2f * (float)Direction;
		player.CombatPosition = new Vector3(playerX, (float)PlayerPos.y + player.Sprite.GetUntrimmedBounds().size.y / 2f, player.transform.position.z - 0.5f);
		if (encounter.Trainer != null)
		{
			float x = (float)EnemyPos.x + (float)(activeCount + 1) * MonsterDistance / 2f * (float)Direction;
			encounter.Trainer.StartCombat(new Vector3(x, (float)EnemyPos.y + encounter.Trainer.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y / 2f, enemyPos.z - 0.5f));
		}
		UnityEngine.Object.Instantiate(Prefabs.Instance.StartCombatEffect).transform.position = PlayerController.Instance.transform.position + new Vector3(0f, 0f, -3f);
	}

	/// <summary>
	/// Second setup step. For online battles it first rebuilds Enemies from the opponent's picks.
	/// It then places the player monsters, shows enemy health bars, fills the keeper backup UI, and
	/// finally schedules the first turn, possibly after a Tanuki replacement.
	/// </summary>
	public void SetupPlayerMonsters()
	{
		if (CurrentEncounter.IsOnlineBattle)
		{
			// Six indices into the opponent's full team list: three to field and three to hold
			// back.
			int[] receivedIndices = new int[]
			{
				MultiplayerController.Instance.ReceivedActiveMonsters[0],
				MultiplayerController.Instance.ReceivedActiveMonsters[1],
				MultiplayerController.Instance.ReceivedActiveMonsters[2],
				MultiplayerController.Instance.ReceivedBackupMonsters[0],
				MultiplayerController.Instance.ReceivedBackupMonsters[1],
				MultiplayerController.Instance.ReceivedBackupMonsters[2]
			};
			// An out-of-range or repeated index means the two clients disagree. The battle is
			// cancelled as out of sync before any index is used.
			if (!AreValidEnemyIndices(receivedIndices))
			{
				MultiplayerController.Instance.CancelCombatType = MultiplayerController.ECancelCombatType.WentOutOfSync;
				CancelCombatExecute();
				return;
			}
			// All six are read before Clear because the indices refer to the original order.
			Monster firstActiveEnemy = Enemies[receivedIndices[0]];
			Monster secondActiveEnemy = Enemies[receivedIndices[1]];
			Monster thirdActiveEnemy = Enemies[receivedIndices[2]];
			Monster firstBackupEnemy = Enemies[receivedIndices[3]];
			Monster secondBackupEnemy = Enemies[receivedIndices[4]];
			Monster thirdBackupEnemy = Enemies[receivedIndices[5]];
			Enemies.Clear();
			Enemies.Add(firstActiveEnemy);
			Enemies.Add(secondActiveEnemy);
			Enemies.Add(thirdActiveEnemy);
			BackupEnemies = new List<Monster>();
			BackupEnemies.Add(firstBackupEnemy);
			BackupEnemies.Add(secondBackupEnemy);
			BackupEnemies.Add(thirdBackupEnemy);
			for (int i = 0; i < ACTIVE_MONSTER_COUNT; i++)
			{
				SetupEnemy(CurrentEncounter, Enemies[i], EnemyPos, i);
				Enemies[i].MonsterEntersCombat(i, true);
			}
		}
		for (int j = 0; j < PlayerMonsters.Count; j++)
		{
			SetupPlayerMonster(j);
		}
		for (int k = 0; k < Enemies.Count; k++)
		{
			Enemies[k].StateManager.ShowHealthbar();
		}
		if (CurrentEncounter.IsKeeperBattle)
		{
			CombatUIController.Instance.PlayerBackupMonsters.Init(BackupPlayerMonsters, DeadPlayerMonsters, true);
			CombatUIController.Instance.EnemyBackupMonsters.Init(BackupEnemies, DeadEnemies, false);
		}
		// The Tanuki check applies only to normal encounters after the flag is set. A roll under
		// the area's chance, or a counter of 50 or more encounters without one, forces an
		// appearance and resets the counter. The effect plays at 1 second, the swap at 2 seconds
		// and the first turn at 4 seconds, instead of the usual 0.5 second start.
		if (CurrentEncounter.IsNormalEncounter && ProgressManager.Instance.GetBool("VisitedOldBuran"))
		{
			if (UnityEngine.Random.Range(0f, 1f) < PlayerController.Instance.Minimap.CurrentEntry.MapArea.TanukiEncounterChance || PlayerController.Instance.EncounterWithoutTanuki >= 50)
			{
				PlayerController.Instance.EncounterWithoutTanuki = 0;
				Timer.StartTimer(base.gameObject, 1f, TanukiAppearEffect);
				Timer.StartTimer(base.gameObject, 2f, TanukiAppear);
				Timer.StartTimer(base.gameObject, 4f, StartFirstCombatTurn);
				return;
			}
			PlayerController.Instance.EncounterWithoutTanuki++;
		}
		Timer.StartTimer(base.gameObject, 0.5f, StartFirstCombatTurn);
	}

	/// <summary>
	/// Checks each index against the current Enemies.Count and against every earlier index. For
	/// example, {0,1,2,3,4,4} fails at the sixth entry as a duplicate. Enemies must still hold the
	/// unreordered list when this runs.
	/// </summary>
	private bool AreValidEnemyIndices(int[] indices)
	{
		for (int i = 0; i < indices.Length; i++)
		{
			if (indices[i] < 0 || indices[i] >= Enemies.Count)
			{
				return false;
			}
			for (int j = 0; j < i; j++)
			{
				if (indices[j] == indices[i])
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Picks a random slot, plays the appear effect there, and fades the current enemy out over one
	/// second before TanukiAppear replaces it.
	/// </summary>
	private void TanukiAppearEffect()
	{
		tanukiIndex = UnityEngine.Random.Range(0, Enemies.Count);
		AnimElement.PlayAnimElement(Prefabs.Instance.TanukiAppearEffect, Enemies[tanukiIndex].GetCenterPosition());
		ColorTween.StartTween(Enemies[tanukiIndex].gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 1f, ColorTween.Type.Linear, 0f, false);
	}

	/// <summary>
	/// Replaces the enemy in the chosen slot with a fresh Tanuki at the encounter's level, keeping
	/// the old shift. The slot's health bar is cleaned before the old object is destroyed so the
	/// new monster can take that bar. DeterminedEnemies is updated as well, so the encounter refers
	/// to the new monster.
	/// </summary>
	private void TanukiAppear()
	{
		Monster enemy = Enemies[tanukiIndex];
		EShift shift = enemy.Shift;
		EnemyHealthBars[tanukiIndex].Cleanup();
		GameController.Instance.EnemiesSpawned.Remove(Enemies[tanukiIndex]);
		UnityEngine.Object.Destroy(Enemies[tanukiIndex].gameObject);
		GameObject gameObject = SetupEncounterConfigEnemy(CurrentEncounter, Prefabs.Instance.Tanuki);
		Monster tanuki = gameObject.GetComponent<Monster>();
		tanuki.SetShift(shift);
		CurrentEncounter.DeterminedEnemies[tanukiIndex] = tanuki;
		Enemies[tanukiIndex] = tanuki;
		SetupEnemy(CurrentEncounter, Enemies[tanukiIndex], EnemyPos, tanukiIndex);
		Enemies[tanukiIndex].Recover();
		Enemies[tanukiIndex].MonsterEntersCombat(tanukiIndex, true);
		Enemies[tanukiIndex].StateManager.ShowHealthbar();
		tanuki.Encounter = CurrentEncounter;
	}

	/// <summary>
	/// Example: 3 monsters, Direction 1, MonsterDistance 1.5 and PlayerPos.x 10 give f = 11.5,
	/// rounded to 12. Slot 0 lands at 12 - (0 - 5) = 17, slot 1 at 15.5 and slot 2 at 14. The minus
	/// 5 shifts the whole row forward by 5 units.
	/// </summary>
	public void SetupPlayerMonster(int index)
	{
		float f = PlayerPos.x + (float)(PlayerMonsters.Count - 1) * MonsterDistance / 2f * (float)Direction;
		float startX = Mathf.RoundToInt(f);
		Monster monster = PlayerMonsters[index];
		float x = startX - ((float)index * MonsterDistance - 5f) * (float)Direction;
		// Height plus height % 2 rounds odd sprite heights up to even, so a height of 15 and a
		// height of 16 both give a lift of 8, plus FlyingOffset. z falls by 0.1 per slot, so later
		// slots draw in front.
		Vector3 combatPos = new Vector3(x, (float)PlayerPos.y + (monster.Sprite.GetUntrimmedBounds().size.y + monster.Sprite.GetUntrimmedBounds().size.y % 2f) / 2f + monster.FlyingOffset, (float)index * -0.1f);
		monster.CombatPos = combatPos;
		monster.transform.position = combatPos;
		List<ParticleSystem> particleEffects = monster.ParticleEffects;
		foreach (ParticleSystem particleSystem in particleEffects)
		{
			particleSystem.Play();
		}
		monster.Index = index;
		monster.gameObject.SetActive(true);
		monster.CalculateCurrentStats();
		monster.MonsterEntersCombat(index);
	}

	/// <summary>
	/// Builds the enemy list for an encounter. Offline battles also place the first three or fewer,
	/// while online placement waits until SetupPlayerMonsters knows the opponent's picks.
	/// </summary>
	public List<Monster> SetupEnemies(MonsterEncounter encounter, Vector3 enemyPos, bool isChampion = false)
	{
		List<Monster> list = (!encounter.IsKeeperBattle) ? SetupEncounterConfigEnemies(encounter, isChampion) : SetupKeeperBattleEnemies(encounter);
		if (!encounter.IsOnlineBattle)
		{
			int activeCount = (int)Mathf.Min(list.Count, ACTIVE_MONSTER_COUNT);
			for (int i = 0; i < activeCount; i++)
			{
				SetupEnemy(encounter, list[i], enemyPos, i);
			}
		}
		return list;
	}

	/// <summary>
	/// Offline, keeper battles always add a new KeeperMonsterAI, while other battles reuse an
	/// existing MonsterAI or add one. Online enemies get no AI because the opponent acts for them.
	/// </summary>
	protected void SetupEnemy(MonsterEncounter encounter, Monster enemy, Vector3 enemyPos, int index)
	{
		enemy.gameObject.SetActive(true);
		if (!encounter.IsOnlineBattle)
		{
			if (encounter.IsKeeperBattle)
			{
				KeeperMonsterAI keeperMonsterAI = enemy.gameObject.AddComponent<KeeperMonsterAI>();
				enemy.KeeperAI = keeperMonsterAI;
			}
			else
			{
				MonsterAI monsterAI = enemy.gameObject.GetComponent<MonsterAI>();
				if (monsterAI == null)
				{
					monsterAI = enemy.gameObject.AddComponent<MonsterAI>();
				}
				enemy.AI = monsterAI;
			}
		}
		enemy.Index = index;
		// Each slot starts its idle animation 0.2 seconds further in, so neighbouring enemies do
		// not animate in lockstep.
		enemy.Animator.PlayFrom("idle", 0.2f * (float)index);
		enemy.CalculateCurrentStats();
		SetupEnemyPosition(enemy, enemyPos, index);
	}

	/// <summary>
	/// Spawns enemies from the configuration the encounter picks. The count is capped by the
	/// player's active monsters, up to three, so a player with two monsters meets at most two
	/// enemies.
	/// </summary>
	protected List<Monster> SetupEncounterConfigEnemies(MonsterEncounter encounter, bool isChampion)
	{
		List<Monster> list = new List<Monster>();
		MonsterEncounter.EncounterConfig encounterConfig = encounter.DetermineEnemy();
		int maxEnemyCount = Mathf.Min(ACTIVE_MONSTER_COUNT, PlayerController.Instance.Monsters.Active.Count);
		int spawnedCount = 0;
		foreach (GameObject monster in encounterConfig.Monster)
		{
			if (spawnedCount >= maxEnemyCount)
			{
				break;
			}
			Monster enemy = SetupEncounterConfigEnemy(encounter, monster).GetComponent<Monster>();
			list.Add(enemy);
			if (isChampion)
			{
				enemy.SkillManager.LearnChampionSkills();
			}
			spawnedCount++;
		}
		// Shift persistence. Once SanctuaryShifted is set, normal non-champion encounters reuse
		// the shifts recorded for this scene and encounter ID. Otherwise, with a 25% chance, one
		// random enemy gets shift 1 or 2 (the integer Range excludes 3), and the result is
		// recorded. Both paths read list[0], so they need at least one spawned enemy.
		if (ProgressManager.Instance.GetBool("SanctuaryShifted") && !isChampion && encounter.IsNormalEncounter)
		{
			EncounterShiftData encounterData;
			if (ProgressManager.Instance.GetRecentEncounter(GameController.Instance.CurrentSceneName, encounter.ID, out encounterData))
			{
				list[0].SetShift((EShift)encounterData.Monster1Shift);
				if (list.Count > 1)
				{
					list[1].SetShift((EShift)encounterData.Monster2Shift);
				}
				if (list.Count > 2)
				{
					list[2].SetShift((EShift)encounterData.Monster3Shift);
				}
			}
			else
			{
				if (UnityEngine.Random.Range(0f, 1f) < 0.25f)
				{
					int index = UnityEngine.Random.Range(0, list.Count);
					EShift shift = (EShift)UnityEngine.Random.Range(1, 3);
					list[index].SetShift(shift);
				}
				ProgressManager.Instance.AddRecentEncounter(GameController.Instance.CurrentSceneName, encounter.ID, list[0].Shift, list.Count > 1 ? list[1].Shift : EShift.Normal, list.Count > 2 ? list[2].Shift : EShift.Normal);
			}
		}
		return list;
	}

	/// <summary>
	/// Registers the new monster in EnemiesSpawned so the end of combat can remove and destroy it.
	/// It also sets the encounter level, learns AI skills and faces the monster opposite to the
	/// player's Direction.
	/// </summary>
	protected GameObject SetupEncounterConfigEnemy(MonsterEncounter encounter, GameObject monsterPrefab)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(monsterPrefab);
		Monster monster = gameObject.GetComponent<Monster>();
		GameController.Instance.EnemiesSpawned.Add(monster);
		monster.Level = encounter.Level;
		monster.SkillManager.LearnAISkills();
		monster.SetDirection(-Direction);
		return gameObject;
	}

	/// <summary>
	/// Creates one monster per NPCKeeperMonster component and skips those marked for destruction.
	/// Offline, at most one familiar is fielded, and none of the same familiar type as the
	/// player's. Hiding depends on the component index i, not on the position in the returned list.
	/// </summary>
	protected List<Monster> SetupKeeperBattleEnemies(MonsterEncounter encounter)
	{
		List<Monster> list = new List<Monster>();
		NPCKeeperMonster[] components = encounter.GetComponents<NPCKeeperMonster>();
		bool familiarAdded = false;
		for (int i = 0; i < components.Length; i++)
		{
			if (components[i].MarkedForDestruction)
			{
				continue;
			}
			NPCKeeperMonster nPCKeeperMonster = components[i];
			if (!encounter.IsOnlineBattle)
			{
				MonsterFamiliar familiar = nPCKeeperMonster.MonsterPrefab.GetComponent<MonsterFamiliar>();
				if (familiar != null)
				{
					if (familiarAdded || familiar.FamiliarType == PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().FamiliarType)
					{
						continue;
					}
					familiarAdded = true;
				}
			}
			Monster monster = UnityEngine.Object.Instantiate(nPCKeeperMonster.MonsterPrefab).GetComponent<Monster>();
			GameController.Instance.EnemiesSpawned.Add(monster);
			list.Add(monster);
			if (i >= ACTIVE_MONSTER_COUNT)
			{
				monster.gameObject.SetActive(false);
			}
			if (encounter.IsKeeperBattle)
			{
				nPCKeeperMonster.SetupMonster(monster, encounter);
			}
		}
		return list;
	}

	/// <summary>
	/// The list index is used as the slot. With reposition false, only CombatPos is updated and the
	/// monster does not move.
	/// </summary>
	public void SetupEnemyPositions(List<Monster> enemies, Vector3 enemyPos, bool reposition = true)
	{
		for (int i = 0; i < enemies.Count; i++)
		{
			SetupEnemyPosition(enemies[i], enemyPos, i, reposition);
		}
	}

	/// <summary>
	/// Example: 3 player monsters, MonsterDistance 1.5, Direction 1 and enemyPos.x 20 give f =
	/// 18.5, which Mathf.RoundToInt takes to the even 18. Slots land at 18, 19.5 and 21. The row
	/// width comes from the player's active count, not the enemy count. EndTween runs first so an
	/// unfinished position tween cannot overwrite the new spot.
	/// </summary>
	public void SetupEnemyPosition(Monster enemy, Vector3 enemyPos, int index, bool reposition = true)
	{
		PositionTween.EndTween(enemy.gameObject);
		int activeCount = Mathf.Min(ACTIVE_MONSTER_COUNT, PlayerController.Instance.Monsters.Active.Count);
		float f = enemyPos.x - (float)(activeCount - 1) * MonsterDistance / 2f * (float)Direction;
		float startX = Mathf.RoundToInt(f);
		float x = startX + (float)index * MonsterDistance * (float)Direction;
		Vector3 combatPos = new Vector3(x, (float)enemyPos.y + (enemy.Sprite.GetUntrimmedBounds().size.y + enemy.Sprite.GetUntrimmedBounds().size.y % 2f) / 2f + enemy.FlyingOffset, (float)index * -0.1f);
		enemy.CombatPos = combatPos;
		if (reposition)
		{
			enemy.Physics.SetPosition(combatPos);
		}
	}

	/// <summary>
	/// Fires start-of-combat effects for both sides with the starting player's monsters first, then
	/// opens the starting side's turn. On the non-starting online client, Enemies holds the
	/// starting player's monsters, so they still go first. UpkeepManager is started here, which is
	/// why TriggerUpkeepEffects skips StartUpkeep on the very first half-turn.
	/// </summary>
	public void StartFirstCombatTurn()
	{
		UpkeepManager.StartUpkeep();
		if (!CurrentEncounter.IsOnlineBattle || MultiplayerController.Instance.IsStartingPlayer)
		{
			TriggerStartCombatEffects(PlayerMonsters);
			TriggerStartCombatEffects(Enemies);
		}
		else
		{
			TriggerStartCombatEffects(Enemies);
			TriggerStartCombatEffects(PlayerMonsters);
		}
		if (CurrentEncounter.IsOnlineBattle && !MultiplayerController.Instance.IsStartingPlayer)
		{
			StartEnemyTurn();
		}
		else
		{
			StartPlayerTurn();
		}
	}

	/// <summary>
	/// Ends the enemy round, starts the player round and runs upkeep. The combat speed multiplier
	/// is active during upkeep, and UpkeepUpdate resets timeScale to 1 when upkeep finishes.
	/// </summary>
	public void StartPlayerTurn()
	{
		playerTurn = true;
		State.SetState(CombatStates.Upkeep);
		Time.timeScale = OptionsManager.Instance.GetCombatSpeedMultiplicator();
		CombatUIController.Instance.TurnTitle.Show(Utils.LOCA("Player Turn", ELoca.UI));
		foreach (Monster enemy in Enemies)
		{
			enemy.EndCombatRound();
		}
		foreach (Monster playerMonster in PlayerMonsters)
		{
			playerMonster.StartCombatRound();
		}
		TriggerUpkeepEffects(PlayerMonsters);
		ComboMeter.StartCombatRound(true);
	}

	protected void TriggerStartCombatEffects(List<Monster> monsters)
	{
		foreach (Monster monster in monsters)
		{
			TriggerStartCombatEffects(monster, false);
		}
	}

	/// <summary>
	/// Each monster's own flag limits its start-of-combat effects to one run; this method never
	/// clears the flag.
	/// </summary>
	public void TriggerStartCombatEffects(Monster monster, bool isBackup)
	{
		if (!monster.TriggeredStartCombatEffects)
		{
			monster.StartCombatEffects(isBackup);
			monster.TriggeredStartCombatEffects = true;
		}
	}

	/// <summary>
	/// Returns the index of the first dead monster in list order, or -1 if none is dead.
	/// </summary>
	public int GetFirstDeadMonster(List<Monster> monsters)
	{
		for (int i = 0; i < monsters.Count; i++)
		{
			if (monsters[i].IsDead())
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// StartUpkeep is skipped only on turn 0 for the side that starts, because StartFirstCombatTurn
	/// already called it. Living monsters get staggered delays of 0.2 seconds each, so three living
	/// monsters trigger at 0, 0.2 and 0.4.
	/// </summary>
	public void TriggerUpkeepEffects(List<Monster> monsters)
	{
		if (TurnCount > 0 || IsPlayerTurn != IsStartingPlayer())
		{
			UpkeepManager.StartUpkeep();
		}
		int triggeredCount = 0;
		foreach (Monster monster in monsters)
		{
			if (!monster.IsDead())
			{
				monster.TriggerUpkeepEffects((float)triggeredCount * 0.2f, TurnCount != 0, false);
				triggeredCount++;
			}
		}
		// The wait is 0.5 seconds if a trigger is still unresolved and 0.75 otherwise.
		// UpkeepUpdate holds until triggers resolve before counting anything down.
		if (UpkeepManager.HasUnresolvedUpkeepTrigger())
		{
			remainingUpkeepDuration = 0.5f;
		}
		else
		{
			remainingUpkeepDuration = 0.75f;
		}
	}

	/// <summary>
	/// Runs every frame during Upkeep. It holds while triggers are unresolved or the backup picker
	/// is open. In keeper battles it refills dead slots first: the player picks through the menu,
	/// the online opponent is asked through MultiplayerController, and the offline AI fills slots
	/// automatically. Each newly entered monster's effects make it return and repeat on later
	/// frames.
	/// </summary>
	private void UpkeepUpdate()
	{
		if (UpkeepManager.HasUnresolvedUpkeepTrigger() || UIController.Instance.CombatUI.StartMenu.IsBackupSelect)
		{
			return;
		}
		if (CurrentEncounter.IsKeeperBattle)
		{
			if (playerTurn)
			{
				if (GetFirstDeadMonster(PlayerMonsters) >= 0 && BackupPlayerMonsters.Count > 0)
				{
					Time.timeScale = 1f;
					UIController.Instance.CombatUI.StartMenu.OpenBackupSelect(false);
					return;
				}
				if (TriggerBackupmonsterEntersCombatEffects(PlayerMonsters))
				{
					return;
				}
			}
			else
			{
				if (CurrentEncounter.IsOnlineBattle && GetFirstDeadMonster(Enemies) >= 0 && BackupEnemies.Count > 0)
				{
					Time.timeScale = 1f;
					MultiplayerController.Instance.SelectBackupEnemy();
					return;
				}
				// Fills every dead enemy slot from the front of BackupEnemies. The loop ends when
				// no slot is dead or no backup is left.
				while (!CurrentEncounter.IsOnlineBattle && GetFirstDeadMonster(Enemies) >= 0 && BackupEnemies.Count > 0)
				{
					MonsterEntersFromBackup(GetFirstDeadMonster(Enemies), BackupEnemies[0], false, false);
				}
				if (TriggerBackupmonsterEntersCombatEffects(Enemies))
				{
					return;
				}
			}
		}
		// Time.deltaTime is scaled by timeScale, so the combat speed multiplier also shortens this
		// wait.
		remainingUpkeepDuration -= Time.deltaTime;
		if (!(remainingUpkeepDuration <= 0f))
		{
			return;
		}
		CombatUIController.Instance.TurnTitle.Hide();
		Time.timeScale = 1f;
		// CheckEndCombat may itself end the battle or start a new turn for backups. Only when it
		// returns false does this turn move on to MonsterTurn.
		if (!CheckEndCombat())
		{
			if (switchMonsterUpkeep)
			{
				switchMonsterUpkeep = false;
				MonsterActionFinished();
				return;
			}
			if (playerTurn)
			{
				AutoSelectMonster(PlayerMonsters, IsStartingPlayer());
			}
			else if (!CurrentEncounter.IsOnlineBattle)
			{
				CurrentMonsterAI.StartTurn();
				CurrentMonsterAI.StartMonsterAction();
			}
			else
			{
				MultiplayerController.Instance.StartMonsterTurn();
			}
			State.SetState(CombatStates.MonsterTurn);
		}
	}

	/// <summary>
	/// Puts monster into slot index on the chosen side. On a switch, the outgoing monster returns
	/// to the backups hidden, with its redirects cleared; otherwise it joins the dead list. The
	/// slot's health bar is cleaned first so the newcomer can take it.
	/// </summary>
	public void MonsterEntersFromBackup(int index, Monster monster, bool isPlayerMonster, bool isSwitch)
	{
		List<Monster> activeMonsters = (!isPlayerMonster) ? Enemies : PlayerMonsters;
		List<Monster> backupMonsters = (!isPlayerMonster) ? BackupEnemies : BackupPlayerMonsters;
		List<Monster> deadMonsters = (!isPlayerMonster) ? DeadEnemies : DeadPlayerMonsters;
		((!isPlayerMonster) ? EnemyHealthBars : PlayerHealthBars)[index].Cleanup();
		if (isSwitch)
		{
			activeMonsters[index].ClearRedirects();
			backupMonsters.Add(activeMonsters[index]);
			activeMonsters[index].gameObject.SetActive(false);
		}
		else
		{
			deadMonsters.Add(activeMonsters[index]);
		}
		activeMonsters[index] = monster;
		backupMonsters.Remove(monster);
		if (isPlayerMonster)
		{
			SetupPlayerMonster(index);
		}
		else
		{
			SetupEnemy(CurrentEncounter, activeMonsters[index], EnemyPos, index);
		}
		activeMonsters[index].MonsterEntersCombat(index);
		activeMonsters[index].StateManager.ShowHealthbar();
		activeMonsters[index].EnteredFromBackup = true;
		// A monster that has never fired its start-of-combat effects enters with full mana.
		if (!monster.TriggeredStartCombatEffects)
		{
			monster.CurrentMana = monster.MaxMana;
		}
		if (CurrentEncounter.IsKeeperBattle)
		{
			// Example: offline at TurnCount 12, not a switch and with 0 existing stacks gives 12 -
			// 10 = 2 Infinity stacks. Online uses TurnCount - 6 for a monster of the side that
			// does not start and TurnCount - 7 for the starting side. A switch adds one. Existing
			// stacks are subtracted so that only the missing amount is added, and nothing is added
			// at zero or below.
			int infinityStacks = 0;
			infinityStacks = ((!CurrentEncounter.IsOnlineBattle) ? (TurnCount - 10) : ((monster.BelongsToPlayer != IsStartingPlayer()) ? (TurnCount - 6) : (TurnCount - 7)));
			if (isSwitch)
			{
				infinityStacks++;
			}
			infinityStacks -= monster.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Infinity);
			if (infinityStacks > 0)
			{
				UnityEngine.Debug.Log("MonsterEntersFromBackup: " + monster.Name + " has stacks: " + monster.BuffManager.GetSpecialBuffStacks(BuffManager.ESpecialBuff.Infinity) + " gains stacks: " + infinityStacks);
				UnityEngine.Debug.Log("IsStartingPlayer(): " + IsStartingPlayer() + " turn count: " + TurnCount);
				monster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Infinity, infinityStacks, true);
			}
		}
		UpdateAllMonsterStats();
		// A switch fires entry effects without mana regeneration, reopens Upkeep for 0.1 seconds
		// and marks the newcomer finished, so the switch uses up that slot's action.
		// switchMonsterUpkeep sends the end of that upkeep to MonsterActionFinished.
		if (isSwitch)
		{
			TriggerBackupmonsterEntersCombatEffects(GetAlliedMonsters(monster), false, true);
			State.SetState(CombatStates.Upkeep);
			remainingUpkeepDuration = 0.1f;
			monster.FinishedTurn = true;
			switchMonsterUpkeep = true;
		}
	}

	private void UpdateAllMonsterStats()
	{
		foreach (Monster playerMonster in PlayerMonsters)
		{
			playerMonster.CalculateCurrentStats();
		}
		foreach (Monster enemy in Enemies)
		{
			enemy.CalculateCurrentStats();
		}
	}

	/// <summary>
	/// Handles each monster flagged EnteredFromBackup once and clears the flag, calling StartUpkeep
	/// once before the first. TriggerStartCombatEffects has just set TriggeredStartCombatEffects,
	/// so the mana argument reduces to regenerateMana. Returns whether any monster was handled.
	/// </summary>
	private bool TriggerBackupmonsterEntersCombatEffects(List<Monster> monsters, bool regenerateMana = true, bool isSwitch = false)
	{
		int triggeredCount = 0;
		bool result = false;
		foreach (Monster monster in monsters)
		{
			if (monster.EnteredFromBackup)
			{
				if (!result)
				{
					UpkeepManager.StartUpkeep();
				}
				TriggerStartCombatEffects(monster, true);
				monster.StartCombatRound();
				monster.TriggerUpkeepEffects((float)triggeredCount * 0.2f, monster.TriggeredStartCombatEffects & regenerateMana, isSwitch);
				monster.EnteredFromBackup = false;
				triggeredCount++;
				result = true;
			}
		}
		if (result)
		{
			Time.timeScale = OptionsManager.Instance.GetCombatSpeedMultiplicator();
		}
		return result;
	}

	public List<Monster> GetCurrentTurnMonsters()
	{
		if (playerTurn)
		{
			return PlayerMonsters;
		}
		return Enemies;
	}

	/// <summary>
	/// Mirror of StartPlayerTurn for the enemy side. It also tells CombatResult that the player's
	/// turn has ended, and it sets the Upkeep state after running the upkeep effects.
	/// </summary>
	private void StartEnemyTurn()
	{
		playerTurn = false;
		CombatUIController.Instance.TurnTitle.Show(Utils.LOCA("Enemy Turn", ELoca.UI));
		foreach (Monster playerMonster in PlayerMonsters)
		{
			playerMonster.EndCombatRound();
		}
		foreach (Monster enemy in Enemies)
		{
			enemy.StartCombatRound();
		}
		TriggerUpkeepEffects(Enemies);
		CombatResult.OnEndPlayerTurn();
		ComboMeter.StartCombatRound(Instance.CurrentEncounter.IsKeeperBattle);
		State.SetState(CombatStates.Upkeep);
		Time.timeScale = OptionsManager.Instance.GetCombatSpeedMultiplicator();
	}

	/// <summary>
	/// A pending cancel runs first and stops the selection. Otherwise it deselects the previous
	/// player monster, ends targeting, closes submenus, and opens the action menu for a player
	/// monster. Selecting an enemy only updates CurrentMonster.
	/// </summary>
	public void SelectMonster(Monster monster)
	{
		if (RequestedToCancelCombat)
		{
			CancelCombatExecute();
			return;
		}
		if (CurrentMonster != null && CurrentMonster.BelongsToPlayer)
		{
			CurrentMonster.SelectedView.Select(false);
		}
		CurrentMonster = monster;
		if (TargetSelector.IsSelecting)
		{
			TargetSelector.EndSelection();
		}
		if (combatUi.ItemMenu.IsOpen)
		{
			combatUi.ItemMenu.Close();
		}
		if (combatUi.LevelSelect.IsOpen)
		{
			combatUi.LevelSelect.Close();
		}
		if (monster.BelongsToPlayer)
		{
			CurrentMonster.SelectedView.Select(true);
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMonsterTurn);
			combatUi.Menu.ShowActions(monster);
			combatUi.Tooltip.Close();
		}
	}

	/// <summary>
	/// When a swap is pending, the chosen item becomes the swap partner instead of being used.
	/// Otherwise the action is matched against DefaultActions by index.
	/// </summary>
	private void OnMenuItemSelect(MenuListItem item)
	{
		BaseAction action = (BaseAction)item.Displayable;
		if (UIController.Instance.CombatUI.Menu.SelectedSwitchAction != null)
		{
			UIController.Instance.CombatUI.Menu.SwitchAction(action);
			return;
		}
		combatUi.Menu.SetSelectingAction(false);
		if (action == DefaultActions[1].GetComponent<BaseAction>())
		{
			StartItemSelection();
		}
		else if (action == DefaultActions[2].GetComponent<BaseAction>())
		{
			StartEnemyInfo();
		}
		else if (action == DefaultActions[3].GetComponent<BaseAction>())
		{
			combatUi.Menu.Close();
			CombatUIController.Instance.StartMenu.OpenBackupSelect(true);
		}
		else if (action == DefaultActions[4].GetComponent<BaseAction>())
		{
			combatUi.Menu.MenuList.SetLocked(true);
			PopupController.Instance.ShowRequest(Utils.LOCA("Forfeit Battle", ELoca.UI), Utils.LOCA("Forfeit Battle?", ELoca.UI), ForfeitSelected, ForfeitCancelled);
		}
		else
		{
			SelectAction(action);
		}
	}

	public void CancelledSwitchSelection()
	{
		combatUi.Menu.ShowActions(CurrentMonster);
	}

	/// <summary>
	/// The backup takes over the current monster's slot as a switch, which uses up that slot's
	/// action.
	/// </summary>
	public void SwitchMonster(Monster monster)
	{
		MonsterEntersFromBackup(PlayerMonsters.IndexOf(CurrentMonster), monster, true, true);
	}

	/// <summary>
	/// Online battles tell the opponent that the battle ended. The VictoryScreen state then times
	/// out after VictoryDuration into StartResultScreen.
	/// </summary>
	public void WinCombat()
	{
		WonCombat = true;
		if (CurrentEncounter.IsOnlineBattle)
		{
			MultiplayerController.Instance.SendEndBattle();
		}
		if (IsPlayerTurn)
		{
			CombatResult.OnEndPlayerTurn();
		}
		State.SetState(CombatStates.VictoryScreen);
		combatUi.VictoryScreen.StartVictoryScreen();
		GameController.Instance.Audio.CombatVictory();
		CleanUp();
	}

	/// <summary>
	/// Online losses go straight to the result screen, and offline losses go straight to the
	/// EndCombat state.
	/// </summary>
	public void LoseCombat()
	{
		WonCombat = false;
		if (CurrentEncounter.IsOnlineBattle)
		{
			MultiplayerController.Instance.SendEndBattle();
			StartResultScreen();
		}
		else
		{
			OnEndCombatStarted();
		}
		CleanUp();
		combatUi.ComboView.Hide(false);
	}

	private void ForfeitSelected()
	{
		ForfeitedBattle = true;
		if (Instance.CurrentEncounter.IsOnlineBattle)
		{
			MultiplayerController.Instance.SendForfeitBattle();
		}
		combatUi.Menu.Close();
		LoseCombat();
	}

	private void ForfeitCancelled()
	{
		combatUi.Menu.MenuList.SetLocked(false);
	}

	/// <summary>
	/// Single-target actions clear every health bar preview, and whole-side actions keep theirs.
	/// The menu stays locked until SelectTarget or CancelTargetSelection unlocks it.
	/// </summary>
	public void SelectAction(BaseAction action)
	{
		combatUi.Menu.MenuList.SetLocked(true);
		if (action.TargetType != ETargetType.AllEnemies && action.TargetType != ETargetType.AllAllies)
		{
			foreach (Monster enemy in Enemies)
			{
				enemy.HealthBar.ClearPreview();
			}
			foreach (Monster playerMonster in PlayerMonsters)
			{
				playerMonster.HealthBar.ClearPreview();
			}
		}
		TargetSelector.StartSelection(action);
		combatUi.Menu.RearangeButton.gameObject.SetActive(false);
	}

	public void RequestRetreat()
	{
		PopupController.Instance.ShowRequest(Utils.LOCA("Retreat?", ELoca.UI), Utils.LOCA("Use Smoke Bomb to retreat out of combat?", ELoca.UI), ConfirmedRetreat, DeclinedRetreat, false);
	}

	/// <summary>
	/// Removes one smoke bomb and closes whichever menu asked. The 0.9 second delay lets the smoke
	/// animation play before CompleteRetreat ends the fight.
	/// </summary>
	protected void ConfirmedRetreat()
	{
		PlayerController.Instance.Inventory.RemoveItem(PlayerController.Instance.Inventory.GetSmokeBombs().Item);
		if (CombatUIController.Instance.ItemMenu.IsOpen)
		{
			CombatUIController.Instance.ItemMenu.Close();
			CombatUIController.Instance.Menu.Close();
		}
		else
		{
			CombatUIController.Instance.StartMenu.Close();
		}
		AnimElement.PlayAnimElement(Prefabs.Instance.SmokeBomb, PlayerPos + Vector3.up * 16f);
		Timer.StartTimer(base.gameObject, 0.9f, CompleteRetreat);
	}

	/// <summary>
	/// RetreatedCombat suppresses the gold loss in CleanupCombat for a lost normal encounter.
	/// </summary>
	private void CompleteRetreat()
	{
		OnEndCombatStarted();
		WonCombat = false;
		RetreatedCombat = true;
		combatUi.ComboView.Hide(false);
		CleanUp();
	}

	protected void DeclinedRetreat()
	{
		if (CombatUIController.Instance.ItemMenu.IsOpen)
		{
			CombatUIController.Instance.ItemMenu.MenuList.SetLocked(false);
		}
		else
		{
			CombatUIController.Instance.StartMenu.Menu.SetLocked(false);
		}
	}

	/// <summary>
	/// Whole-side actions use the MonsterList wrappers as both the target and the original target.
	/// Damage actions let the chosen monster pass the hit on through TryToTarget, and the picked
	/// monster is kept as originalTarget.
	/// </summary>
	public void SelectTarget(Monster target)
	{
		TargetSelector.EndSelection();
		combatUi.ItemMenu.MenuList.SetLocked(false);
		combatUi.Menu.MenuList.SetLocked(false);
		if (TargetSelector.Action.TargetType == ETargetType.AllEnemies)
		{
			StartAction(TargetSelector.Action, TargetEnemies, TargetEnemies);
			return;
		}
		if (TargetSelector.Action.TargetType == ETargetType.AllAllies)
		{
			StartAction(TargetSelector.Action, TargetPlayerMonsters, TargetPlayerMonsters);
			return;
		}
		Monster originalTarget = target;
		if (TargetSelector.Action.GetComponent<ActionDamage>() != null)
		{
			target = target.TryToTarget(CurrentMonster);
		}
		StartAction(TargetSelector.Action, target, originalTarget);
	}

	/// <summary>
	/// When a player monster uses a consumable's effect action, one of that item is removed, and
	/// Infinity Arena and online battles also record it for a possible give-back. Online actions
	/// are sent before they run locally, and nothing runs locally if sending marked the session as
	/// disconnected.
	/// </summary>
	public void StartAction(BaseAction action, ITargetable target, ITargetable originalTarget)
	{
		if (CurrentMonster.BelongsToPlayer)
		{
			foreach (InventoryItem combatConsumable in PlayerController.Instance.Inventory.CombatConsumables)
			{
				if (combatConsumable.CombatConsumable.EffectAction == action.gameObject)
				{
					PlayerController.Instance.Inventory.RemoveItem(combatConsumable.Item);
					if (CurrentEncounter.IsInfinityArena || CurrentEncounter.IsOnlineBattle)
					{
						UseConsumable(combatConsumable.CombatConsumable);
					}
					break;
				}
			}
			if (action.GetComponent<ActionRevive>() != null && InfinityArenaNPC != null)
			{
				InfinityArenaNPC.ReviveItemsUsed++;
			}
			PlayerController.Instance.PlayOrderAnimation();
		}
		if (CurrentEncounter.IsOnlineBattle)
		{
			MultiplayerController.Instance.SendAction(CurrentMonster, action, target, originalTarget);
			if (MultiplayerController.Instance.CancelCombatType == MultiplayerController.ECancelCombatType.Disconnected)
			{
				return;
			}
		}
		CurrentMonster.StartAction(action, target, originalTarget);
		if (PopupController.Instance.IsOpen)
		{
			PopupController.Instance.Close();
		}
		if (combatUi.StartMenu.IsOpen)
		{
			combatUi.StartMenu.CloseBackupSelect();
		}
		if (combatUi.ItemMenu.IsOpen)
		{
			combatUi.ItemMenu.Close();
		}
		if (combatUi.LevelSelect.IsOpen)
		{
			combatUi.LevelSelect.Close();
		}
		combatUi.Menu.Close();
	}

	/// <summary>
	/// Entries are merged by item reference, so using the same consumable twice leaves one entry
	/// with quantity 2.
	/// </summary>
	public void UseConsumable(CombatConsumable item)
	{
		foreach (InventoryItem usedConsumable in UsedConsumables)
		{
			if (usedConsumable.CombatConsumable == item)
			{
				usedConsumable.Quantity++;
				return;
			}
		}
		InventoryItem inventoryItem = new InventoryItem();
		inventoryItem.Item = item;
		inventoryItem.Quantity = 1;
		inventoryItem.Variation = 0;
		UsedConsumables.Add(inventoryItem);
	}

	public void GiveBackConsumables(PopupController.PopupDelegate confirmDelegate)
	{
		givebackConsumablesFunction = confirmDelegate;
		GiveBackUsedConsumables();
	}

	/// <summary>
	/// Shows up to eight entries per popup, and each popup's close calls this method again until
	/// the list is empty, when the stored callback runs. Ten entries give a page of 8 and then a
	/// page of 2. AddRewardItem also returns the items to the inventory.
	/// </summary>
	private void GiveBackUsedConsumables()
	{
		if (UsedConsumables.Count == 0)
		{
			givebackConsumablesFunction();
			return;
		}
		for (int i = 0; i < 8; i++)
		{
			AddRewardItem(commonRewards, UsedConsumables[0].Item, UsedConsumables[0].Quantity);
			UsedConsumables.RemoveAt(0);
			if (UsedConsumables.Count == 0)
			{
				break;
			}
		}
		PopupController.Instance.ShowRewards(commonRewards, rareRewards, 0, GiveBackUsedConsumables, true);
		commonRewards.Clear();
		rareRewards.Clear();
	}

	/// <summary>
	/// Returns focus to whichever submenu was open. The level picker and the main menu also restore
	/// the health bar preview for the highlighted action.
	/// </summary>
	public void CancelTargetSelection()
	{
		TargetSelector.EndSelection();
		if (combatUi.ItemMenu.IsOpen)
		{
			combatUi.ItemMenu.MenuList.SetLocked(false);
			return;
		}
		if (combatUi.LevelSelect.IsOpen)
		{
			combatUi.LevelSelect.MenuList.SetLocked(false);
			PreviewAction((BaseAction)combatUi.Menu.MenuList.CurrentSelected.Displayable);
			return;
		}
		combatUi.Menu.MenuList.SetLocked(false);
		combatUi.Menu.SetSelectingAction(true);
		combatUi.Menu.OnItemHovered(combatUi.Menu.MenuList.CurrentSelected);
		PreviewAction((BaseAction)combatUi.Menu.MenuList.CurrentSelected.Displayable);
	}

	public void StartEnemyInfo()
	{
		Instance.TargetSelector.StartEnemyInfo();
		combatUi.Menu.MenuList.SetLocked(true);
	}

	public void EndEnemyInfo()
	{
		Instance.TargetSelector.EndSelection();
		combatUi.Menu.MenuList.SetLocked(false);
	}

	public void StartLevelSelection()
	{
		combatUi.Menu.MenuList.SetLocked(true);
		combatUi.LevelSelect.Open((BaseAction)combatUi.Menu.MenuList.CurrentSelected.Displayable);
		combatUi.Menu.LevelSelectButton.gameObject.SetActive(false);
		combatUi.Menu.RearangeButton.gameObject.SetActive(false);
	}

	public void StartItemSelection()
	{
		combatUi.Tooltip.Close();
		combatUi.Menu.MenuList.SetLocked(true);
		combatUi.ItemMenu.Open();
	}

	public void CancelItemSelection()
	{
		combatUi.Menu.MenuList.SetLocked(false);
		combatUi.Menu.SetSelectingAction(true);
		combatUi.Menu.OnItemHovered(combatUi.Menu.MenuList.CurrentSelected);
	}

	public void CancelActionLevelSelection()
	{
		combatUi.Menu.MenuList.SetLocked(false);
		combatUi.Menu.SetSelectingAction(true);
		combatUi.Menu.OnItemHovered(combatUi.Menu.MenuList.CurrentSelected);
	}

	/// <summary>
	/// Any dead active monster on either side sends the battle into MonsterDyingDelay. Otherwise
	/// the trainer's script gets its end-of-turn hook, and a 0.3 second pause follows before the
	/// next turn.
	/// </summary>
	public void MonsterActionFinished()
	{
		foreach (Monster enemy in Instance.Enemies)
		{
			if (enemy.IsDead())
			{
				State.SetState(CombatStates.MonsterDyingDelay);
				return;
			}
		}
		foreach (Monster playerMonster in Instance.PlayerMonsters)
		{
			if (playerMonster.IsDead())
			{
				State.SetState(CombatStates.MonsterDyingDelay);
				return;
			}
		}
		if (CurrentEncounter.Trainer != null)
		{
			ScriptOwner trainerScript = CurrentEncounter.Trainer.GetComponent<ScriptOwner>();
			if (trainerScript != null)
			{
				trainerScript.MonsterEndCombatTurn();
			}
		}
		Time.timeScale = 1f;
		State.SetState(CombatStates.ActionFinishedDelay);
	}

	/// <summary>
	/// Enters MonsterTurn and picks the next actor. When the current side has no one left, the turn
	/// passes to the other side. TurnCount rises only when the side that moves second finishes, so
	/// offline it rises at the end of the enemy turn.
	/// </summary>
	protected void StartNextTurn()
	{
		if (RequestedToCancelCombat)
		{
			CancelCombatExecute();
			return;
		}
		State.SetState(CombatStates.MonsterTurn);
		if (playerTurn)
		{
			if (!AutoSelectMonster(PlayerMonsters, IsStartingPlayer()))
			{
				ClearConcealed(Enemies);
				if (!IsStartingPlayer())
				{
					TurnCount++;
				}
				StartEnemyTurn();
			}
		}
		else if (!CurrentEncounter.IsOnlineBattle)
		{
			if (!CurrentMonsterAI.StartMonsterAction())
			{
				ClearConcealed(PlayerMonsters);
				TurnCount++;
				StartPlayerTurn();
			}
		}
		else if (!MultiplayerController.Instance.StartMonsterTurn())
		{
			ClearConcealed(PlayerMonsters);
			if (IsStartingPlayer())
			{
				TurnCount++;
			}
			StartPlayerTurn();
		}
	}

	/// <summary>
	/// Called for the side about to act, just before its turn starts.
	/// </summary>
	private void ClearConcealed(List<Monster> monsters)
	{
		foreach (Monster monster in monsters)
		{
			monster.Concealed = false;
		}
	}

	/// <summary>
	/// Waits until no active monster is still in its dying animation, then resets game speed. It
	/// stops if the game has left the combat state, and otherwise either ends combat or starts the
	/// next turn.
	/// </summary>
	protected void UpdateMonsterDyingDelay()
	{
		foreach (Monster enemy in Instance.Enemies)
		{
			if (enemy.StateManager.IsDyingAnimation())
			{
				return;
			}
		}
		foreach (Monster playerMonster in Instance.PlayerMonsters)
		{
			if (playerMonster.StateManager.IsDyingAnimation())
			{
				return;
			}
		}
		Time.timeScale = 1f;
		if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat))
		{
			return;
		}
		if (!CheckEndCombat())
		{
			StartNextTurn();
		}
	}

	/// <summary>
	/// Acts once the 0.3 second delay is fully used. At that point CheckEndCombat runs only during
	/// the enemy turn.
	/// </summary>
	protected void UpdateStartTurnDelay()
	{
		if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat))
		{
			return;
		}
		float timePassedInPercent = State.GetTimePassedInPercent();
		if (timePassedInPercent >= 1f)
		{
			if (IsPlayerTurn || !CheckEndCombat())
			{
				StartNextTurn();
			}
		}
	}

	/// <summary>
	/// Offline the player always starts. Online it depends on MultiplayerController.
	/// </summary>
	public bool IsStartingPlayer()
	{
		return !CurrentEncounter.IsOnlineBattle || MultiplayerController.Instance.IsStartingPlayer;
	}

	/// <summary>
	/// On turn 0 of a keeper battle, the starting side stops after two of its monsters have acted,
	/// so the first round is shorter. Otherwise the first living, unfinished monster in list order
	/// is selected, and the turn timer starts for the player.
	/// </summary>
	public bool AutoSelectMonster(List<Monster> monsters, bool isStartingPlayer)
	{
		if (CurrentEncounter.IsKeeperBattle && TurnCount == 0 && isStartingPlayer)
		{
			int finishedCount = 0;
			foreach (Monster monster in monsters)
			{
				if (monster.FinishedTurn)
				{
					finishedCount++;
				}
			}
			if (finishedCount >= 2)
			{
				return false;
			}
		}
		foreach (Monster readyMonster in monsters)
		{
			if (!readyMonster.FinishedTurn && !readyMonster.IsDead())
			{
				SelectMonster(readyMonster);
				if (IsPlayerTurn)
				{
					CombatUIController.Instance.TurnTimer.StartMonsterTurn(true);
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Steps in dir and wraps around both ends, skipping dead or finished monsters recursively, so
	/// at least one viable monster must exist. Example: three monsters, index 2 and dir 1 move to
	/// 0, and if slot 0 is dead, on to 1.
	/// </summary>
	public Monster GetNextViableMonster(List<Monster> monsters, int currentIndex, int dir)
	{
		currentIndex += dir;
		if (currentIndex < 0)
		{
			currentIndex = monsters.Count - 1;
		}
		if (currentIndex >= monsters.Count)
		{
			currentIndex = 0;
		}
		if (monsters[currentIndex].IsDead() || monsters[currentIndex].FinishedTurn)
		{
			return GetNextViableMonster(monsters, currentIndex, dir);
		}
		return monsters[currentIndex];
	}

	/// <summary>
	/// Cancels at once when nothing is in progress: during the intro, while the action menu is
	/// choosing, or while waiting for the opponent. Otherwise it only sets the request flag.
	/// </summary>
	public void CancelCombat()
	{
		if (State.IsState(CombatStates.Intro) || CombatUIController.Instance.Menu.MenuList.IsSelecting || MultiplayerController.Instance.WaitingToReceiveAction)
		{
			CancelCombatExecute();
		}
		else
		{
			RequestedToCancelCombat = true;
		}
	}

	/// <summary>
	/// Does nothing once the battle has reached the victory screen or a later state. After closing
	/// UI and ending timers, an opponent forfeit or disconnect shows a message whose confirmation
	/// wins the battle. Any other cause ends the battle as a loss through EndCombat.
	/// </summary>
	public void CancelCombatExecute()
	{
		if (State.CurrentState.ID >= CombatStates.VictoryScreen)
		{
			return;
		}
		if (PopupController.Instance.IsOpen)
		{
			PopupController.Instance.Close();
		}
		if (CombatUIController.Instance.Menu.MenuList.IsSelecting)
		{
			CombatUIController.Instance.Menu.Close();
		}
		if (CombatUIController.Instance.ItemMenu.IsOpen)
		{
			CombatUIController.Instance.ItemMenu.Close();
		}
		if (CombatUIController.Instance.LevelSelect.IsOpen)
		{
			CombatUIController.Instance.LevelSelect.Close();
		}
		if (TargetSelector.IsSelecting)
		{
			TargetSelector.EndSelection();
		}
		combatUi.TurnTimer.Close();
		Timer.EndTimers(base.gameObject, false);
		Timer.EndTimers(UIController.Instance.CombatUI.StartMenu.gameObject, false);
		if (UIController.Instance.CombatUI.StartMenu.IsBackupSelect || UIController.Instance.CombatUI.StartMenu.IsSwitchSelect)
		{
			UIController.Instance.CombatUI.StartMenu.CloseBackupSelect();
		}
		else if (UIController.Instance.CombatUI.StartMenu.IsOpen)
		{
			UIController.Instance.CombatUI.StartMenu.Close();
		}
		if (MultiplayerController.Instance.CancelCombatType == MultiplayerController.ECancelCombatType.Forfeited)
		{
			PopupController.Instance.ShowMessage(Utils.LOCA("Combat Ended", ELoca.UI), Utils.LOCA("Opponent forfeited Battle!", ELoca.UI), ConfirmCombatEndedMessage);
			State.SetState(CombatStates.DisplayingOnlineMessage);
		}
		else if (MultiplayerController.Instance.CancelCombatType == MultiplayerController.ECancelCombatType.OpponentDisconnected)
		{
			PopupController.Instance.ShowMessage(Utils.LOCA("Combat Ended", ELoca.UI), Utils.LOCA("Opponent disconnected from the session!", ELoca.UI), ConfirmCombatEndedMessage);
			State.SetState(CombatStates.DisplayingOnlineMessage);
		}
		else
		{
			OnEndCombatStarted();
			WonCombat = false;
			combatUi.ComboView.Hide(false);
			CleanUp();
		}
	}

	private void ConfirmCombatEndedMessage()
	{
		WinCombat();
	}

	/// <summary>
	/// Returns true when it has taken over control flow. When a side is wiped out but has keeper
	/// backups, it starts that side's turn so UpkeepUpdate brings them in, adjusting TurnCount as
	/// if the other turn had ended. Enemies are checked first, so if both sides die at once the
	/// player wins or the enemy refills.
	/// </summary>
	public bool CheckEndCombat()
	{
		bool allEnemiesDead = true;
		foreach (Monster enemy in Enemies)
		{
			if (!enemy.IsDead())
			{
				allEnemiesDead = false;
				break;
			}
		}
		if (allEnemiesDead)
		{
			if (CurrentEncounter.IsKeeperBattle && BackupEnemies.Count > 0)
			{
				if (!IsStartingPlayer())
				{
					TurnCount++;
				}
				StartEnemyTurn();
			}
			else
			{
				if (CurrentEncounter.IsOnlineBattle)
				{
					MultiplayerController.Instance.CancelCombatType = MultiplayerController.ECancelCombatType.None;
				}
				WinCombat();
			}
			return true;
		}
		bool allPlayerMonstersDead = true;
		foreach (Monster playerMonster in PlayerMonsters)
		{
			if (!playerMonster.IsDead())
			{
				allPlayerMonstersDead = false;
				break;
			}
		}
		if (allPlayerMonstersDead)
		{
			if (CurrentEncounter.IsKeeperBattle && BackupPlayerMonsters.Count > 0)
			{
				if (IsStartingPlayer())
				{
					TurnCount++;
				}
				StartPlayerTurn();
			}
			else
			{
				LoseCombat();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resets battle-only state: game speed, the backup UI, player slot health bars, the turn
	/// timer, and the buffs of backup and dead player monsters. Active player monsters stay visible
	/// until OnEndCombatFinished.
	/// </summary>
	private void CleanUp()
	{
		Time.timeScale = 1f;
		if (CurrentEncounter.IsKeeperBattle)
		{
			CombatUIController.Instance.PlayerBackupMonsters.Clear();
			CombatUIController.Instance.EnemyBackupMonsters.Clear();
		}
		for (int i = 0; i < PlayerMonsters.Count; i++)
		{
			PlayerHealthBars[i].Cleanup();
		}
		CombatUIController.Instance.TurnTimer.Close();
		if (BackupPlayerMonsters != null)
		{
			foreach (Monster backupPlayerMonster in BackupPlayerMonsters)
			{
				backupPlayerMonster.BuffManager.RemoveAllBuffs();
			}
		}
		foreach (Monster deadPlayerMonster in DeadPlayerMonsters)
		{
			deadPlayerMonster.BuffManager.RemoveAllBuffs();
			deadPlayerMonster.gameObject.SetActive(false);
		}
		BackupPlayerMonsters.Clear();
		DeadPlayerMonsters.Clear();
		combatUi.TurnTitle.Hide();
	}

	/// <summary>
	/// Online battles open the online result screen, keeper battles skip the result screen and go
	/// to experience, and the rest calculate and show the normal result.
	/// </summary>
	private void StartResultScreen()
	{
		if (CurrentEncounter.IsOnlineBattle)
		{
			State.SetState(CombatStates.ResultScreen);
			combatUi.OnlineResultScreen.Open();
		}
		else if (CurrentEncounter.IsKeeperBattle)
		{
			State.SetState(CombatStates.ExpScreen);
			combatUi.ExpScreen.StartExpScreen();
		}
		else
		{
			State.SetState(CombatStates.ResultScreen);
			CombatResult.CalculateResult();
			combatUi.ResultScreen.StartResultScreen();
		}
		combatUi.ComboView.Hide(false);
		AchievementsManager.Instance.OnCombatEnded();
	}

	/// <summary>
	/// Infinity Arena, champion challenges and online battles skip the experience screen.
	/// </summary>
	public void ResultScreenClosed()
	{
		if (CurrentEncounter.IsInfinityArena || CurrentEncounter.IsChampionChallenge || CurrentEncounter.IsOnlineBattle)
		{
			ExpScreenClosed();
			return;
		}
		State.SetState(CombatStates.ExpScreen);
		combatUi.ExpScreen.StartExpScreen();
	}

	/// <summary>
	/// Returns the first enemy with a champion passive, or null if there is none.
	/// </summary>
	public Monster GetChampion()
	{
		foreach (Monster enemy in Enemies)
		{
			if (enemy.SkillManager.GetChampionPassive() != null)
			{
				return enemy;
			}
		}
		return null;
	}

	/// <summary>
	/// The reward popup's close also closes the result screen. Infinity Arena grants nothing here.
	/// </summary>
	public void GrantReward()
	{
		if (CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
		{
			combatUi.ResultScreen.Close();
			return;
		}
		if (CurrentEncounter.IsChampionChallenge)
		{
			Monster champion = GetChampion();
			// The previous best is read before ChampionKilled records the new result, so only
			// rewards past the old record are given. Example: old score 3 and 5 stars give commons
			// 3 and 4, and up to three rares from index 1 on.
			int championScore = ProgressManager.Instance.GetChampionScore(champion);
			ProgressManager.Instance.ChampionKilled(champion, CombatResult.StarsGained, CombatResult.TotalPoints);
			int commonRewardCount = Mathf.Min(CombatResult.StarsGained, champion.RewardsCommon.Count);
			int rareRewardCount = Mathf.Max(0, Mathf.Min(CombatResult.StarsGained - 2, champion.RewardsRare.Count));
			for (int i = 0; i < commonRewardCount; i++)
			{
				if (i >= championScore)
				{
					AddRewardItem(commonRewards, champion.RewardsCommon[i].GetComponent<BaseItem>());
					ProgressManager.Instance.ReceiveItemFromMonster(champion, champion.RewardsCommon[i].GetComponent<BaseItem>());
				}
			}
			for (int j = 0; j < rareRewardCount; j++)
			{
				if (j >= championScore - 2)
				{
					AddRewardItem(rareRewards, champion.RewardsRare[j].GetComponent<BaseItem>());
					ProgressManager.Instance.ReceiveItemFromMonster(champion, champion.RewardsRare[j].GetComponent<BaseItem>());
				}
			}
			if (CombatResult.StarsGained == 6 && championScore < 6)
			{
				PassiveChampion championPassive = champion.SkillManager.GetChampionPassive();
				AddRewardItem(rareRewards, championPassive.Reward6thStar.GetComponent<BaseItem>(), championPassive.RewardQuantity);
			}
			if (commonRewards.Count > 0 || rareRewards.Count > 0)
			{
				PopupController.Instance.ShowMessage(Utils.LOCA("New Record", ELoca.UI), Utils.LOCA("New Record score!", ELoca.UI), ShowNewRecordReward);
			}
			else
			{
				combatUi.ResultScreen.Close();
			}
			return;
		}
		else if (CurrentEncounter.IsChampion)
		{
			// A champion fight outside the challenge mode grants every reward up to the star
			// count. Six stars double each common reward and add the sixth-star item.
			Monster defeatedChampion = GetChampion();
			ProgressManager.Instance.ChampionKilled(defeatedChampion, CombatResult.StarsGained, CombatResult.TotalPoints);
			int championCommonCount = Mathf.Min(CombatResult.StarsGained, defeatedChampion.RewardsCommon.Count);
			int championRareCount = Mathf.Max(0, Mathf.Min(CombatResult.StarsGained - 2, defeatedChampion.RewardsRare.Count));
			for (int k = 0; k < championCommonCount; k++)
			{
				AddRewardItem(commonRewards, defeatedChampion.RewardsCommon[k].GetComponent<BaseItem>(), CombatResult.StarsGained == 6 ? 2 : 1);
				ProgressManager.Instance.ReceiveItemFromMonster(defeatedChampion, defeatedChampion.RewardsCommon[k].GetComponent<BaseItem>());
			}
			for (int l = 0; l < championRareCount; l++)
			{
				AddRewardItem(rareRewards, defeatedChampion.RewardsRare[l].GetComponent<BaseItem>());
				ProgressManager.Instance.ReceiveItemFromMonster(defeatedChampion, defeatedChampion.RewardsRare[l].GetComponent<BaseItem>());
			}
			if (CombatResult.StarsGained == 6)
			{
				PassiveChampion defeatedChampionPassive = defeatedChampion.SkillManager.GetChampionPassive();
				AddRewardItem(rareRewards, defeatedChampionPassive.Reward6thStar.GetComponent<BaseItem>(), defeatedChampionPassive.RewardQuantity);
			}
		}
		else
		{
			// A rare drop happens on a successful roll or in a guaranteed-egg encounter. The first
			// enemy with a non-zero shift gives its third rare entry with the shift as the
			// variation; otherwise a random rare is chosen. A second rare needs more than two
			// active monsters and excludes the first one.
			if (UnityEngine.Random.value <= CombatResult.RareLootChance || CurrentEncounter.EncounterType == EEncounterType.GuaranteedEggDrop)
			{
				bool addedShiftedReward = false;
				foreach (Monster enemy in Enemies)
				{
					if (enemy.Shift != 0)
					{
						AddRewardItem(rareRewards, enemy.RewardsRare[2].GetComponent<BaseItem>(), 1, (int)enemy.Shift);
						addedShiftedReward = true;
						break;
					}
				}
				if (!addedShiftedReward)
				{
					AddRewardItem(rareRewards, GetRandomReward(true));
				}
				if (UnityEngine.Random.Range(0f, 1f) < CombatResult.DoubleRareLootChance && PlayerController.Instance.Monsters.Active.Count > 2)
				{
					AddRewardItem(rareRewards, GetRandomReward(true, rareRewards[0].Item));
				}
			}
			// One common roll, or two when the double-loot roll succeeds.
			int commonRollCount = (!(UnityEngine.Random.Range(0f, 1f) < CombatResult.DoubleCommonLootChance)) ? 1 : 2;
			for (int m = 0; m < commonRollCount; m++)
			{
				AddRewardItem(commonRewards, GetRandomReward(false));
			}
		}
		// Gold is summed over the enemies in active slots, then multiplied by each living player
		// monster's multiplier with rounding at each step, then by GoldBonus. Example: 100 gold
		// with one living monster at 1.5 gives 150, and a 1.2 bonus gives 180.
		int goldReward = 0;
		foreach (Monster defeatedEnemy in Enemies)
		{
			goldReward += defeatedEnemy.GetGoldReward();
		}
		foreach (Monster playerMonster in PlayerMonsters)
		{
			if (!playerMonster.IsDead())
			{
				goldReward = Mathf.RoundToInt((float)goldReward * playerMonster.SkillManager.GetGoldMultiplicator());
			}
		}
		goldReward = Mathf.RoundToInt((float)goldReward * CombatResult.GoldBonus);
		PlayerController.Instance.Gold += goldReward;
		PopupController.Instance.ShowRewards(commonRewards, rareRewards, goldReward, combatUi.ResultScreen.Close, true);
		rareRewards.Clear();
		commonRewards.Clear();
	}

	private void ShowNewRecordReward()
	{
		PopupController.Instance.ShowRewards(commonRewards, rareRewards, 0, combatUi.ResultScreen.Close, true);
		rareRewards.Clear();
		commonRewards.Clear();
	}

	/// <summary>
	/// Adds to the inventory immediately; the list only feeds the popup. A repeat of an item
	/// already listed raises its quantity and is added without a variation.
	/// </summary>
	public void AddRewardItem(List<InventoryItem> items, BaseItem item, int quantity = 1, int variation = 0)
	{
		foreach (InventoryItem existingItem in items)
		{
			if (existingItem.Item == item)
			{
				existingItem.Quantity += quantity;
				PlayerController.Instance.Inventory.AddItem(item, quantity);
				return;
			}
		}
		InventoryItem inventoryItem = new InventoryItem();
		inventoryItem.Item = item;
		inventoryItem.Quantity = quantity;
		inventoryItem.Variation = variation;
		PlayerController.Instance.Inventory.AddItem(item, quantity, variation);
		items.Add(inventoryItem);
	}

	/// <summary>
	/// Weighted pick that keeps the highest roll. Each enemy rolls a random value times its weight,
	/// and later enemies win ties. For rare drops, uncaught enemies count double and Blob counts
	/// zero when the player has exactly two active monsters.
	/// </summary>
	private BaseItem GetRandomReward(bool rare, BaseItem excludeReward = null)
	{
		BaseItem result = null;
		Monster monster = null;
		float bestMonsterRoll = -1f;
		foreach (Monster enemy in Enemies)
		{
			float monsterWeight = 1f;
			if (rare && PlayerController.Instance.Monsters.Active.Count == 2 && enemy.Name == "Blob")
			{
				monsterWeight = 0f;
			}
			if (rare && !PlayerController.Instance.HasCatchedMonster(enemy))
			{
				monsterWeight *= 2f;
			}
			float monsterRoll = UnityEngine.Random.Range(0f, 1f) * monsterWeight;
			if (monsterRoll >= bestMonsterRoll)
			{
				monster = enemy;
				bestMonsterRoll = monsterRoll;
			}
		}
		// Rare item weights: with exactly two active monsters and a Blob source, eggs get zero.
		// With fewer than three active, and either a non-Blob source or a single active monster,
		// only eggs keep weight. The excluded item gets zero and an uncaught egg gets 2.5 times.
		// The best roll starts at -1, so a zero-weight item is still picked when every weight is
		// zero.
		if (rare)
		{
			float bestRareRoll = -1f;
			foreach (GameObject rarePrefab in monster.RewardsRare)
			{
				float rareWeight = 1f;
				BaseItem rareItem = rarePrefab.GetComponent<BaseItem>();
				Egg egg = rareItem as Egg;
				if (PlayerController.Instance.Monsters.Active.Count == 2 && egg != null && monster.Name == "Blob")
				{
					rareWeight = 0f;
				}
				else if (PlayerController.Instance.Monsters.Active.Count < 3 && (monster.Name != "Blob" || PlayerController.Instance.Monsters.Active.Count == 1))
				{
					rareWeight = ((egg == null) ? 0f : 1f);
				}
				if (rareItem == excludeReward)
				{
					rareWeight = 0f;
				}
				if (egg != null && !PlayerController.Instance.HasCatchedMonster(egg.Monster.GetComponent<Monster>()))
				{
					rareWeight *= 2.5f;
				}
				float rareRoll = UnityEngine.Random.Range(0f, 1f) * rareWeight;
				if (rareRoll >= bestRareRoll)
				{
					bestRareRoll = rareRoll;
					result = rareItem;
				}
			}
		}
		else
		{
			// The excluded item rolls -0.001, so any other item beats it, but it still wins when
			// it is the only entry.
			float bestCommonRoll = -1f;
			foreach (GameObject commonPrefab in monster.RewardsCommon)
			{
				BaseItem commonItem = commonPrefab.GetComponent<BaseItem>();
				float commonRoll = UnityEngine.Random.Range(0f, 1f);
				if (commonItem == excludeReward)
				{
					commonRoll = -0.001f;
				}
				if (commonRoll > bestCommonRoll)
				{
					result = commonItem;
					bestCommonRoll = commonRoll;
				}
			}
		}
		// The receipt is recorded for the chosen enemy. result stays null if that enemy's reward
		// list is empty.
		ProgressManager.Instance.ReceiveItemFromMonster(monster, result);
		return result;
	}

	/// <summary>
	/// Enters EndCombat and fades player monsters out over EndCombatDuration, the same span after
	/// which OnEndCombatFinished runs.
	/// </summary>
	public void ExpScreenClosed()
	{
		OnEndCombatStarted();
		combatUi.VictoryScreen.StopVictoryScreen();
		for (int i = 0; i < PlayerMonsters.Count; i++)
		{
			ColorTween.StartTween(PlayerMonsters[i].gameObject, Color.gray, new Color(0.5f, 0.5f, 0.5f, 0f), EndCombatDuration, ColorTween.Type.Linear, 0f, false);
		}
	}

	/// <summary>
	/// The EndCombat timeout set up in Start calls OnEndCombatFinished.
	/// </summary>
	private void OnEndCombatStarted()
	{
		if (CurrentEncounter.Trainer != null)
		{
			CurrentEncounter.Trainer.EndCombat();
		}
		State.SetState(CombatStates.EndCombat);
	}

	/// <summary>
	/// Marks the encounter won or failed, hides player monsters and frees enemy health bars, then
	/// handles enemies. An Infinity Arena battle goes on to its next round or finishes; an online
	/// battle that ended by disconnect or desync returns consumables first; all other battles go
	/// straight to CleanupCombat.
	/// </summary>
	public void OnEndCombatFinished()
	{
		if (CurrentEncounter != null)
		{
			if (WonCombat)
			{
				CurrentEncounter.SetCompleted();
			}
			else
			{
				CurrentEncounter.FailedCombat();
			}
		}
		foreach (Monster playerMonster in PlayerMonsters)
		{
			playerMonster.BuffManager.RemoveAllBuffs();
			playerMonster.gameObject.SetActive(false);
		}
		for (int i = 0; i < Mathf.Min(ACTIVE_MONSTER_COUNT, Enemies.Count); i++)
		{
			EnemyHealthBars[i].Cleanup();
		}
		ChampionHealthBar.Cleanup();
		foreach (Monster activeEnemy in Enemies)
		{
			// Enemies are destroyed unless the player lost an auto-start encounter. In that case
			// they stay, and dead ones are revived, as do the dead and backup enemies kept below.
			if (WonCombat || !CurrentEncounter.IsAutoStart)
			{
				GameController.Instance.EnemiesSpawned.Remove(activeEnemy);
				UnityEngine.Object.Destroy(activeEnemy.gameObject);
			}
			else if (activeEnemy.IsDead())
			{
				activeEnemy.StateManager.Revive();
			}
		}
		if (WonCombat || !CurrentEncounter.IsAutoStart)
		{
			foreach (Monster deadEnemy in DeadEnemies)
			{
				GameController.Instance.EnemiesSpawned.Remove(deadEnemy);
				UnityEngine.Object.Destroy(deadEnemy.gameObject);
			}
			if (BackupEnemies != null)
			{
				foreach (Monster backupEnemy in BackupEnemies)
				{
					GameController.Instance.EnemiesSpawned.Remove(backupEnemy);
					UnityEngine.Object.Destroy(backupEnemy.gameObject);
				}
			}
		}
		Enemies = null;
		bool isDisconnectedOrOutOfSync = MultiplayerController.Instance.CancelCombatType == MultiplayerController.ECancelCombatType.Disconnected || MultiplayerController.Instance.CancelCombatType == MultiplayerController.ECancelCombatType.WentOutOfSync;
		if (CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
		{
			if (WonCombat)
			{
				InfinityArenaNPC.CurrentLevel += CombatResult.InfinityLevelIncrease;
				InfinityArenaNPC.StartNewRound();
			}
			else
			{
				InfinityArenaNPC.FinishInfinityArena();
			}
		}
		else if (CurrentEncounter.IsOnlineBattle && isDisconnectedOrOutOfSync && UsedConsumables.Count > 0)
		{
			GiveBackConsumables(CleanupCombat);
		}
		else
		{
			CleanupCombat();
		}
	}

	/// <summary>
	/// Returns to exploring and reports the online outcome. On a win it shows rank-up news, and on
	/// a lost normal battle that was not a retreat it takes gold. TriggerPostCombatScript runs
	/// right away or after the popup closes, and it clears CurrentEncounter, so nothing after these
	/// branches may read CurrentEncounter.
	/// </summary>
	public void CleanupCombat()
	{
		UIController.Instance.Minimap.Show();
		GameController.Instance.Audio.EndCombat();
		GameController.Instance.GameState.SetState(GameStateManager.GameStates.Exploring);
		DeadEnemies.Clear();
		if (BackupEnemies != null)
		{
			BackupEnemies.Clear();
		}
		PlayerController.Instance.Physics.SetPlayerPosition(PlayerController.Instance.transform.position, true);
		if (CurrentEncounter.Trainer != null && CurrentEncounter.Trainer.GetComponent<DuelChallengeNPC>() != null)
		{
			CurrentEncounter.Trainer.GetComponent<DuelChallengeNPC>().OnEncounterCompleted(WonCombat);
		}
		if (CurrentEncounter.IsOnlineBattle)
		{
			switch (MultiplayerController.Instance.CancelCombatType)
			{
			case MultiplayerController.ECancelCombatType.None:
				GameController.Instance.Matchmaking.EndMatchmaking();
				break;
			case MultiplayerController.ECancelCombatType.Disconnected:
				PopupController.Instance.ShowMessage(Utils.LOCA("Error", ELoca.UI), Utils.LOCA("Disconnected from the session!", ELoca.UI));
				MultiplayerController.Instance.UpdateRating(false, false, null);
				break;
			case MultiplayerController.ECancelCombatType.WentOutOfSync:
				PopupController.Instance.ShowMessage(Utils.LOCA("Error", ELoca.UI), Utils.LOCA("Combat went out of sync!", ELoca.UI));
				AbstractPlatform.Instance.SetUserStat(Utils.GetUserStatName(EUserStat.OpponentRating), 0);
				break;
			}
		}
		if (WonCombat)
		{
			if (PlayerController.Instance.Rank.GetKeeperRank() != BeforeCombatRank)
			{
				string availableRankFeatures = PlayerController.Instance.Rank.GetNewAvailableRankFeature();
				string text = Utils.Format(Utils.LOCA("You ascended to {0} rank!", ELoca.UI), PlayerController.Instance.Rank.GetKeeperRankName(PlayerController.Instance.Rank.GetKeeperRank()));
				text = text + "\n- " + Utils.LOCA("New items available at Traders", ELoca.UI);
				if (availableRankFeatures != string.Empty)
				{
					text = text + "\n- " + Utils.Format(Utils.LOCA("{0} now available in the Keepers' Tower", ELoca.UI), availableRankFeatures);
				}
				DialogueView.Instance.Open(null, text, Utils.LOCA("Rank increased!", ELoca.UI), TriggerPostCombatScript);
				AchievementsManager.Instance.OnKeeperRankChanged();
			}
			else
			{
				TriggerPostCombatScript();
			}
		}
		else if (CurrentEncounter.IsNormalEncounter && !RetreatedCombat)
		{
			// Example: 30 gold against a LoseGoldAmount of 50 loses 30, never leaving gold
			// negative.
			int lostGold = Mathf.Min(PlayerController.Instance.Gold, CurrentEncounter.LoseGoldAmount);
			PlayerController.Instance.Gold -= lostGold;
			PopupController.Instance.ShowMessage(Utils.LOCA("Lost Battle!", ELoca.UI), string.Format(Utils.LOCA("Lost {0}", ELoca.UI), lostGold + GameDefines.FormatTextAsGold("G", false)), TriggerPostCombatScript);
		}
		else
		{
			TriggerPostCombatScript();
		}
		PlayerMonsters.Clear();
		RetreatedCombat = false;
		ForfeitedBattle = false;
		// After a win while exploring, a follower that was ridden before combat resumes its attack
		// action.
		if (GameStateManager.Instance.IsExploring() && WonCombat && PlayerController.Instance.Follower.RidingBeforeCombat)
		{
			PlayerController.Instance.Follower.StartAttackAction();
			PlayerController.Instance.Follower.RidingBeforeCombat = false;
		}
	}

	/// <summary>
	/// CurrentEncounter is cleared last because both script calls above still need it.
	/// </summary>
	private void TriggerPostCombatScript()
	{
		GameController.Instance.GlobalScript.FinishCombat(WonCombat);
		CurrentEncounter.TriggerEndCombatScript(WonCombat);
		CurrentEncounter = null;
	}

	/// <summary>
	/// Counts only player monsters, whichever side is acting.
	/// </summary>
	public int GetMonsterCountStillToAct()
	{
		int stillToActCount = 0;
		foreach (Monster playerMonster in PlayerMonsters)
		{
			if (!playerMonster.IsDead() && !playerMonster.FinishedTurn)
			{
				stillToActCount++;
			}
		}
		return stillToActCount;
	}

	/// <summary>
	/// Counts living monsters of the acting side that have already finished their turn.
	/// </summary>
	public int GetMonsterActedCount()
	{
		int actedCount = 0;
		if (IsPlayerTurn)
		{
			foreach (Monster playerMonster in PlayerMonsters)
			{
				if (!playerMonster.IsDead() && playerMonster.FinishedTurn)
				{
					actedCount++;
				}
			}
		}
		else
		{
			foreach (Monster enemy in Enemies)
			{
				if (!enemy.IsDead() && enemy.FinishedTurn)
				{
					actedCount++;
				}
			}
		}
		return actedCount;
	}

	/// <summary>
	/// Passing null clears every preview. Otherwise a side is previewed only if the action targets
	/// it, and the other side is cleared.
	/// </summary>
	public void PreviewAction(BaseAction action)
	{
		foreach (Monster enemy in Instance.Enemies)
		{
			if (action != null && (action.TargetType == ETargetType.AllEnemies || action.TargetType == ETargetType.SingleEnemy))
			{
				enemy.PreviewAction(action);
			}
			else
			{
				enemy.HealthBar.ClearPreview();
			}
		}
		foreach (Monster playerMonster in Instance.PlayerMonsters)
		{
			if (action != null && (action.TargetType == ETargetType.AllAllies || action.TargetType == ETargetType.SingleAlly))
			{
				playerMonster.PreviewAction(action);
			}
			else
			{
				playerMonster.HealthBar.ClearPreview();
			}
		}
	}

	/// <summary>
	/// Input is accepted only during MonsterTurn on the player's turn, with the current monster
	/// idle and the start menu closed.
	/// </summary>
	private bool IsInteractive()
	{
		if (State.IsState(CombatStates.MonsterTurn) && IsPlayerTurn && CurrentMonster.StateManager.State.IsState(MonsterStateManager.States.Idle) && !combatUi.StartMenu.IsOpen)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Left steps through the list in Direction order and right in the opposite order, so on-screen
	/// left follows the formation's facing.
	/// </summary>
	private void ChangeMonster(bool bSwitchingLeft)
	{
		combatUi.Menu.MenuList.SetLocked(false);
		combatUi.ItemMenu.MenuList.SetLocked(false);
		SelectMonster(GetNextViableMonster(PlayerMonsters, PlayerMonsters.IndexOf(CurrentMonster), bSwitchingLeft ? Direction : (-Direction)));
	}

	/// <summary>
	/// Opens the level picker only for actions with several levels. It first cancels a pending swap
	/// and any target selection.
	/// </summary>
	private void ProcessMonsterLevelSelection()
	{
		if (combatUi.Menu.ActionHasMultipleLevels((BaseAction)combatUi.Menu.MenuList.CurrentSelected.Displayable))
		{
			if (combatUi.Menu.SelectedSwitchAction != null)
			{
				combatUi.Menu.SelectedSwitchAction.GetComponent<CombatMenuItem>().SwitchArrow.gameObject.SetActive(false);
				combatUi.Menu.SelectedSwitchAction = null;
			}
			if (TargetSelector.IsSelecting)
			{
				TargetSelector.EndSelection();
			}
			StartLevelSelection();
		}
	}

	public void TryChangeMonster(bool bSwitchingLeft)
	{
		if (IsInteractive())
		{
			ChangeMonster(bSwitchingLeft);
		}
	}

	/// <summary>
	/// With Direction 1, portraits run opposite to list order. With three monsters, portrait 0 is
	/// monster 2. Dead or finished monsters play the cancel sound instead of being selected.
	/// </summary>
	public void SelectMonsterPortrait(int index)
	{
		if (!IsInteractive())
		{
			return;
		}
		int monsterIndex = (Direction == 1) ? (PlayerMonsters.Count - 1 - index) : index;
		if (PlayerMonsters[monsterIndex].IsDead() || PlayerMonsters[monsterIndex].FinishedTurn)
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
			return;
		}
		combatUi.Menu.MenuList.SetLocked(false);
		combatUi.ItemMenu.MenuList.SetLocked(false);
		SelectMonster(PlayerMonsters[monsterIndex]);
	}

	public void TrySelectMonsterLevel()
	{
		if (IsInteractive())
		{
			ProcessMonsterLevelSelection();
		}
	}
}
