/*
 * Holds the live state of one monster object: its stats, health, mana, shield, level and
 * experience, shift and per-combat flags. It works with the sibling components that Awake looks
 * up: state manager, skill manager, equipment, behavior and a newly added buff manager.
 * CalculateCurrentStats is the central pipeline: shift and base stats, then level formulas,
 * wild-monster scaling, modifiers from equipment, skills, buffs, food and other combatants, then
 * multipliers, with health and mana clamped at the end. In combat, StartCombat resets flags and
 * refills the monster, and MonsterEntersCombat uses fades and timers to schedule
 * PositionForCombat. StartAction records the action and spends mana, while Hit, Heal, AddShield
 * and ModifyMana change resources and spawn floating numbers. SaveGame and LoadGame copy identity,
 * progress, meals and shift, and hand equipment and skills to their managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// this class holds all data pertaining to a specific monster that is visible somewhere. it doesnt hold the data for a monster encounter! 
// it could be a team monster or a team member (from the battle deck)
public class Monster : Referenceable, ITargetable, ISelectionViewSelectable, IMenuListDisplayable
{
    /// <summary>
    /// Used by GetGoldReward and GetExpReward as DifficultyRating /
    /// GameDefines.DifficultyRatingCount, the interpolation factor of a Lerp, so only the ratio to
    /// that count matters and Lerp clamps it to 0..1.
    /// </summary>
    public int DifficultyRating = 1;
    public float ArmyRating = 1f;

    public string Name;
    /// <summary>
    /// Raw stats that CalculateBaseStats adds on top of the shift stats; exposed read-only through
    /// BaseStats.
    /// </summary>
    public MonsterBaseStats baseStats;
    /// <summary>
    /// Additive stat deltas that GetShiftStats picks when Shift is Light or Dark; a normal shift
    /// uses a freshly constructed MonsterBaseStats instead.
    /// </summary>
    public MonsterBaseStats lightShift;
    public MonsterBaseStats darkShift;
    public int StartLevel = 1;
    
    public Vector2 PortraitOffset;
    /// <summary>
    /// RewardsRare may mix egg prefabs and item prefabs: GetEggReward returns the first Egg, and
    /// GetRareReward indexes only the non-egg slots.
    /// </summary>
    public List<GameObject> RewardsCommon;
    public List<GameObject> RewardsRare;

    /// <summary>
    /// Any positive value makes IsFlying return true.
    /// </summary>
    public float FlyingOffset;
    public bool FlyingWaveMovement = true;

    public float MenuOffset;

    public float JumpOffset;
    public float JumpFrequence = 0.3f;

    // the action to explore with the monster
    public GameObject ExploreAction;
    
    // specific center position used for second turn buff effects etc. Corresponds to (0.5, 0.5) in the middle of the sprite and (0,0) in the bottom left corner
    public Vector2 CenterOffset;

    /// <summary>
    /// When true, GetName returns Name verbatim; otherwise Name is passed through LocalizeString.
    /// </summary>
    public bool CustomName { get; set; }

    public GameObject PortraitAnimation;

    /// <summary>
    /// Returned by GetArrowOffset and added twice to the sprite size in GetBounds, padding the
    /// bounds on both sides.
    /// </summary>
    public Vector3 TargetArrowOffest;
    
    //General Type for monster
    public List<EMonsterType> MonsterTypes;

    /// <summary>
    /// UpdateParticles activates exactly one of these three lists, chosen by Shift, and deactivates
    /// the other two.
    /// </summary>
    public List<ParticleSystem> NormalParticles;
    public List<ParticleSystem> LightParticles;
    public List<ParticleSystem> DarkParticles;

    public bool ShowParticlesInMenus = true;
    
    #region stats
    /// <summary>
    /// Backed by currentStats, which CalculateCurrentStats rebuilds from scratch, so values written
    /// through this setter last only until the next recalculation.
    /// </summary>
    public MonsterStats CurrentStats
    {
        get { return currentStats; }
        set { currentStats = value; }
    }

    public MonsterBaseStats BaseStats
    {
        get { return baseStats; }
    }

    /// <summary>
    /// Shift stats plus BaseStats, written by CalculateBaseStats and read by the level formulas in
    /// CalculateCurrentStats.
    /// </summary>
    public MonsterBaseStats CalculatedBaseStats { get; set; }

    /// <summary>
    /// ModifyHealth keeps this within 0..MaxHealth; CalculateCurrentStats raises it by any growth
    /// in MaxHealth.
    /// </summary>
    public int CurrentHealth { get; set; }
    /// <summary>
    /// Absorbs damage in Hit before health does; AddShield caps each addition so the result does
    /// not pass MaxHealth.
    /// </summary>
    public int Shield { get; set; }
    public int MaxHealth
    {
        get { return currentStats.health; }
    }
    /// <summary>
    /// Allowed to reach twice MaxMana: both ModifyMana and CalculateCurrentStats clamp it to
    /// MaxMana * 2.
    /// </summary>
    public int CurrentMana { get; set; } // for skill conflux etc.
    public int MaxMana
    {
        get { return currentStats.mana; }
    }
    public int ManaRegeneration
    {
        get { return currentStats.manaRegeneration; }

    }

    /// <summary>
    /// Looks up the referenceable registered under ID in WorldData and returns the Name of its
    /// Monster, so it ignores any rename made through NameMonster.
    /// </summary>
    public string OriginalMonsterName
    { 
        get
        {
            return GameController.Instance.WorldData.GetReferenceable(ID).GetComponent<Monster>().Name;
        }
    }
    #endregion

    // our combat manager will set this position when a combat starts
    public Vector3 CombatPos { get; set; }    // local position
    
    public MonsterStateManager StateManager { get; protected set; }
    public SkillManager SkillManager { get; protected set; }
    public EquipmentManager Equipment { get; protected set; }
    public bool FinishedTurn { get; set; }
    /// <summary>
    /// Reset by StartCombatRound and incremented by StartAction, which sets FinishedTurn once it
    /// reaches currentStats.actionCount.
    /// </summary>
    public int ActionCount { get; set; } // amount of actions this monster did this turn

    public bool BelongsToPlayer { get; set; }
    public bool IsKeeperMonster { get; set; }
    /// <summary>
    /// Written to transform.localScale.x by SetDirection, so it acts as the horizontal mirror sign;
    /// GetCenterOffset, damage numbers and the double-strike offset also use it. Awake starts it at
    /// 1.
    /// </summary>
    public int Direction { get; set; }
    /// <summary>
    /// StartAction stores the action the monster chose in CurrentActionClassOriginal and the one it
    /// executes in CurrentActionClass; the two differ when a counterfeit copies the target's
    /// current action. The mana cost is always read from the original.
    /// </summary>
    public BaseAction CurrentActionClassOriginal { get; set; }
    public BaseAction CurrentActionClass { get; set; }

    public BaseAction CurrentAction { get; set; }
    /// <summary>
    /// ActionTarget is the resolved target and OriginalTarget the one first chosen; when a
    /// single-enemy action has different values, StartAction starts a taunt redirect.
    /// </summary>
    public ITargetable ActionTarget { get; protected set; }
    public ITargetable OriginalTarget { get; protected set; }
    public tk2dClippedSprite Sprite { get; protected set; }
    public HealthBar HealthBar { get; set; }

    // character progress reference
    // all Monsters need to have a level assigned (when loading a save, when adding new monsters etc.)
    public int Level { get; set; }
    public int CurrentExp { get; set; }
    public int ExpNeeded { get; set; }

    public tk2dSpriteAnimator Animator { get; protected set; }
    public MonsterSelectedView SelectedView { get; protected set; }

    public BuffManager BuffManager { get; protected set; }

    public MonsterAI AI { get; set; }
    public KeeperMonsterAI KeeperAI { get; set; }
    public List<ParticleSystem> ParticleEffects { get; set; }

    /// <summary>
    /// Feed keeps at most three meals, newest at index 0, and each meal applies its modifiers late
    /// in CalculateCurrentStats.
    /// </summary>
    public List<Food> RecentMeals { get; set; }

    /// <summary>
    /// true if this monster triggered a skill with the phoenix affinity skill trigger. It can only trigger this skill once per combat
    /// </summary>
    /// <value>since this monster triggered the phoenix affinity skill</value>
    public bool TriggeredPhoenixAffinity { get; set; }

    /// <summary>
    /// Set by StartAction when an action costs mana but has no ActionDamage component; cleared in
    /// StartCombat.
    /// </summary>
    public bool TriggeredJollySpirit { get; set; }

    /// <summary>
    /// Cleared at the start of every TriggerUpkeepEffects call.
    /// </summary>
    public bool TriggeredEquipmentHeal { get; set; }

    // relates to action selection logic for AI and Players
    public List<BaseAction> UsedActions { get; set; }

    // start combat effects
    public MonsterEncounter Encounter { get; set; }

    /// <summary>
    /// Cleared in StartCombat.
    /// </summary>
    public bool TriggeredStartCombatEffects { get; set; }

    public bool EnteredFromBackup { get; set; }

    /// <summary>
    /// Dereferences CombatController.Instance.CurrentEncounter, so it needs an active encounter. It
    /// is only true for enemy monsters whose skill manager has a champion passive.
    /// </summary>
    public bool IsChampion {
        get {
           return  CombatController.Instance.CurrentEncounter.IsChampion && SkillManager.GetChampionPassive() != null && !BelongsToPlayer;
        }
    }
    public EElement LastUsedActionElement {
        get; set;
    }

    /// <summary>
    /// Set through SetShift so that the sprite, the shift passive and the particles follow;
    /// assigning the property directly skips all three.
    /// </summary>
    public EShift Shift { get;  set; }

    /// <summary>
    /// Both counters are zeroed by Recover.
    /// </summary>
    public int ManaConfluxCounter { get; set; }
    public int ManaChargingCounter { get; set; }

    /// <summary>
    /// A non-null value is all that IsVisibleInsideMonsterFarm checks.
    /// </summary>
    public GameObject FarmRoot { get; set; }
    public int Index { get; set; }

    public int MonsterTeamId { get; set; }

    /// <summary>
    /// Makes IsFlying true even when FlyingOffset is zero.
    /// </summary>
    public bool FlyingGroundedMonster { get; set; }
    public MonsterBehavior Behavior
    {
        get; set;
    }
    /// <summary>
    /// Forwards to Behavior.PhysObject; Behavior is fetched in Awake, and PositionForCombat moves
    /// the monster through this object.
    /// </summary>
    public PhysicalObject Physics
    {
        get { return Behavior.PhysObject; }
    }


    /// <summary>
    /// Serialized so it can be set on the prefab; the IsEvolved property exposes it read-only.
    /// </summary>
    [SerializeField]
    private bool _IsEvolved;
    public bool IsEvolved { get { return _IsEvolved; } }

    /// <summary>
    /// Set by StartAction and cleared by StartCombat; upkeep mana regeneration is queued only while
    /// it is true.
    /// </summary>
    public bool MonsterActed { get; set; }

    /// <summary>
    /// Set to true by StartCombat.
    /// </summary>
    public bool Concealed { get; set; }

    private MonsterStats currentStats;
    /// <summary>
    /// Countdown in seconds that Hit sets to 0.5; Update switches back to idle when it runs out.
    /// </summary>
    private float hitTime;

    /// <summary>
    /// Caches the sibling components that later code uses without null checks, so the state
    /// manager, skill manager, sprite, animator, equipment and behavior must already be on this
    /// game object.
    /// </summary>
    private void Awake()
    {
        StateManager = GetComponent<MonsterStateManager>();
        SkillManager = GetComponent<SkillManager>();
        Sprite = GetComponent<tk2dClippedSprite>();
        Animator = GetComponent<tk2dSpriteAnimator>();
        Equipment = GetComponent<EquipmentManager>();
        Behavior = GetComponent<MonsterBehavior>();
        // The buff manager is added here rather than looked up, so each monster gets a new one
        // when Awake runs.
        BuffManager = gameObject.AddComponent<BuffManager>();
        
        RecentMeals = new List<Food>();

        UsedActions = new List<BaseAction>();

        Direction = 1;

        // Normal particles are the default until SetShift runs; the animation callback chains
        // "startFalling" and "startWalk" into their loops.
        ParticleEffects = NormalParticles;
        Animator.AnimationCompleted += OnAnimationCompleted;
    }

    public bool IsFlying()
    {
        // A monster counts as flying either by a positive FlyingOffset or by the
        // FlyingGroundedMonster flag.
        return FlyingOffset > 0 || FlyingGroundedMonster;
    }

    public void SetShift(EShift shift)
    {
        // Shift is stored first, because UpdateShiftPassive and UpdateParticles read it
        // afterwards.
        Shift = shift;
        Sprite.Shift = shift;

        SkillManager.UpdateShiftPassive();
        UpdateParticles();
    }

    /// <summary>
    /// If NormalParticles is null, ParticleEffects becomes an empty list and nothing is toggled.
    /// Otherwise all three lists are switched off and the list matching Shift is switched on, so
    /// LightParticles and DarkParticles must also be non-null.
    /// </summary>
    public void UpdateParticles()
    {
        if (NormalParticles == null)
        {
            ParticleEffects = new List<ParticleSystem>();
            return;
        }
        DisableParticles(NormalParticles);
        DisableParticles(LightParticles);
        DisableParticles(DarkParticles);
        if (Shift == EShift.Light)
        {
            ParticleEffects = LightParticles;
        }
        else if (Shift == EShift.Dark)
        {
            ParticleEffects = DarkParticles;
        }
        else
        {
            ParticleEffects = NormalParticles;
        }

        foreach (ParticleSystem particle in ParticleEffects)
        {
            particle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates the game object of each particle system in the list.
    /// </summary>
    private void DisableParticles(List<ParticleSystem> particles)
    {
        foreach (ParticleSystem particle in particles)
        {
            particle.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds the champion visual only when this monster's own Encounter is a champion encounter and
    /// the monster has a champion passive.
    /// </summary>
    public void InitEnemy()
    {
        if (Encounter != null && Encounter.IsChampion && SkillManager.GetChampionPassive() != null)
        {
            this.gameObject.AddComponent<ChampionVisual>();
        }
    }

    // local position
    void Start()
    {
        // Each monster starts on its idle clip on its first frame.
        Animator.Play("idle");
    }

    void Update()
    {
        // Counts hitTime down each frame and returns the monster to idle once it reaches zero.
        if (hitTime > 0)
        {
            hitTime -= Time.deltaTime;
            // When health is zero, idle is not played, so the hit or dying animation stays.
            if (hitTime <= 0 && CurrentHealth > 0)
                Animator.Play("idle");
        }
    }

    /// <summary>
    /// Replaces the x scale with Direction, so a value of -1 mirrors the sprite; any other x scale
    /// magnitude is overwritten.
    /// </summary>
    public void SetDirection(int direction)
    {
        Direction = direction;

        Vector3 scale = transform.localScale;
        scale.x = Direction;
        transform.localScale = scale;
    }

    /// <summary>
    /// If the clip exists it is played. Otherwise the request falls back along a chain:
    /// startFalling to falling, startWalk to walk to idle, attackSpecial to attack. For example, a
    /// monster with neither "startWalk" nor "walk" clips ends up playing idle. Other names with no
    /// clip play nothing.
    /// </summary>
    public void PlayAnimation(string animation)
    {
        // is there a direct animation for this
        if (Animator.GetClipByName(animation) != null)
        {
            Animator.Play(animation);
        }
        else if (animation == "startFalling")
        {
            // switch to air
            PlayAnimation("falling");
        }
        else if (animation == "startWalk")
        {
            // switch to ground
            PlayAnimation("walk");
        }
        else if (animation == "walk")
        {
            PlayAnimation("idle");
        }
        else if (animation == "attackSpecial")
        {
            PlayAnimation("attack");
        }
    }

    public float GetStat(EStat stat)
    {
        // Reads from the stats of the last CalculateCurrentStats call.
        return currentStats.GetStat(stat);
    }

    /// <summary>
    /// Resets per-combat flags and the action history, refills health and mana, and faces player
    /// monsters along the combat direction and enemies against it. The selected view is created
    /// once, for player monsters only.
    /// </summary>
    public void StartCombat()
    {
        if (GetComponent<LightAffectedObject>() != null )
        {
            Sprite.color = GameDefines.Gray; // reset during battle
        }
        TriggeredStartCombatEffects = false;
        TriggeredPhoenixAffinity = false;
        TriggeredJollySpirit = false;
        MonsterActed = false;
        Concealed = true;
        CurrentActionClass = null;
        CurrentActionClassOriginal = null;
        LastUsedActionElement = EElement.Neutral;
        UsedActions.Clear();
        // Recover reads MaxHealth and MaxMana from currentStats without recalculating, so stats
        // must have been computed before combat starts.
        StateManager.StartCombat();
        Recover();
        SetDirection(BelongsToPlayer ? CombatController.Instance.Direction : -CombatController.Instance.Direction);

        // StartAction calls SelectedView.Select for player monsters, so StartCombat must run
        // before a player monster acts.
        if (SelectedView == null && BelongsToPlayer)
        {
            SelectedView = this.gameObject.AddComponent<MonsterSelectedView>();
            SelectedView.Init(this);
        }
    }

    /// <summary>
    /// The index staggers timing. Player monsters start idle offset by index * 0.2 s, turn
    /// transparent and are positioned after 0.1 s. Enemies bind a health bar: the champion bar, or
    /// the bar at their index. Keeper-battle enemies are positioned at once. In normal encounters,
    /// enemies pause, flash from gray to white to transparent over 0.5 s, and are positioned after
    /// 0.5 + 0.2 * index seconds; index 2 gives 0.9 s. Other encounters wait 2 + 0.2 * index
    /// seconds.
    /// </summary>
    public void MonsterEntersCombat(int index, bool isNormalEncounter = true)
    {
        if (BelongsToPlayer)
        {
            Animator.PlayFrom("idle", index*0.2f);
            Sprite.color = GameDefines.WhiteZeroA;
            Timer.StartTimer(gameObject, 0.1f, PositionForCombat, false);

            // set CombatUI
            CombatController.Instance.PlayerHealthBars[index].Init(this);
        }
        else
        {
            if(IsChampion)
            {
                CombatController.Instance.ChampionHealthBar.Init(this);
            }
            else
            {
                CombatController.Instance.EnemyHealthBars[index].Init(this);
            }

            // set CombatUI
            if(CombatController.Instance.CurrentEncounter.IsKeeperBattle)
            {
                Sprite.color = GameDefines.WhiteZeroA;
                PositionForCombat();
            }
            else
            {
                if (isNormalEncounter)
                {
                    Animator.Pause();
                    ColorTween.StartTween(gameObject, GameDefines.Gray, GameDefines.White, 0.2f, ColorTween.Type.Linear, 0.0f, false);
                    ColorTween.QueueTween(gameObject, GameDefines.White, GameDefines.WhiteZeroA, 0.3f, ColorTween.Type.Linear, 0.0f);
                    Timer.StartTimer(gameObject, 0.5f + 0.2f * index, PositionForCombat, false);

                }
                else
                {
                    Sprite.color = GameDefines.WhiteZeroA;
                    Timer.StartTimer(gameObject, 2f + 0.2f * index, PositionForCombat, false);
                }
            }
        }
        
    }

    /// <summary>
    /// Moves to CombatPos through the physics object, then fades from transparent to white to gray
    /// over 0.6 s. Enemies resume the animator that MonsterEntersCombat paused and return to idle.
    /// </summary>
    public void PositionForCombat()
    {
        // local position
        Physics.SetPosition(CombatPos);
        ColorTween.StartTween(gameObject, GameDefines.WhiteZeroA, GameDefines.White, 0.3f, ColorTween.Type.Linear, 0, false);
        ColorTween.QueueTween(gameObject, GameDefines.White, GameDefines.Gray, 0.3f, ColorTween.Type.Linear, 0);
        if (!BelongsToPlayer)
        {
            Animator.Resume();
            Animator.Play("idle");
        }
    }

    public void StartCombatEffects(bool isBackup)
    {
        // Skills get their combat-start hooks before equipment does.
        SkillManager.OnCombatStart(isBackup);
        Equipment.OnCombatStart();
    }

    public void EndCombatRound()
    {
        // trigger passive skill: reduce 'ended turn' buffs durations
        BuffManager.EndCombatRound();
    }

    /// <summary>
    /// Clears the per-round turn state that StartAction uses to decide FinishedTurn.
    /// </summary>
    public void StartCombatRound()
    {
        FinishedTurn = false;
        ActionCount = 0;

    }

    /// <summary>
    /// The order of upkeep is fixed: recalculate stats, early buff effects, queue mana
    /// regeneration, skill upkeep, then queue infinity stacks, then regular buff and equipment
    /// upkeep. Mana regeneration is queued only after the monster has acted since StartCombat. Each
    /// queued trigger uses a 0.5 s delay.
    /// </summary>
    public void TriggerUpkeepEffects(float delay, bool regenerateMana, bool isSwitch = false)
    {
        CalculateCurrentStats(); // stats from buffs should be up to date for upkeep triggers
        TriggeredEquipmentHeal = false;
        BuffManager.TriggerEarlyUpkeepEffects();

        if (MonsterActed && regenerateMana)
        {
            AddUpkeepTrigger(UpkeepRegenerateMana, 0.5f);
        }

        SkillManager.OnMonsterUpkeep();

        // In infinity arena encounters, every upkeep queues one infinity stack.
        if(CombatController.Instance.CurrentEncounter.IsInfinityArena)
        {
            AddUpkeepTrigger(AddInfinityBuff, 0.5f);
        }

        // In keeper battles, except during a switch, infinity stacks begin late in the fight.
        // Online, they begin at turn 7, or at turn 6 for the side that is not the starting player.
        // Offline, they begin at turn 10.
        if(CombatController.Instance.CurrentEncounter.IsKeeperBattle && !isSwitch)
        {
            if(CombatController.Instance.CurrentEncounter.IsOnlineBattle)
            {
                Debug.Log("Add Upkeep Infinity Stack: " + Name);
                // For example, at TurnCount 6 a monster on the non-starting side gets a stack,
                // while the starting side waits until turn 7.
                if (CombatController.Instance.TurnCount >= 7 ||
                   (CombatController.Instance.TurnCount >= 6 && BelongsToPlayer != CombatController.Instance.IsStartingPlayer()))
                {
                    AddUpkeepTrigger(AddInfinityBuff, 0.5f);
                }
            } else if (CombatController.Instance.TurnCount >= 10)
            {
                AddUpkeepTrigger(AddInfinityBuff, 0.5f);
            }
        }
        BuffManager.TriggerUpkeepEffects();
        Equipment.TriggerUpkeepEffects();
        
    }

    /// <summary>
    /// Regenerates this monster's ManaRegeneration through ModifyMana, showing the number and
    /// letting skills react to the gain.
    /// </summary>
    public void UpkeepRegenerateMana(Monster monster)
    {
        ModifyMana(ManaRegeneration, true);
    }
    /// <summary>
    /// Adds one Infinity special buff stack, then spawns a self-destroying particle effect at the
    /// monster's center, shifted by -3 on z.
    /// </summary>
    protected void AddInfinityBuff(Monster monster)
    {
        this.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Infinity, 1, true);

        // show particle effect
        GameObject effect = (GameObject)GameObject.Instantiate(Prefabs.Instance.InfinityBuffEffect);
        effect.transform.position = monster.GetCenterPosition() + new Vector3(0, 0, -3);
        effect.AddComponent<ParticleAutoDestroyer>();
    }

    /// <summary>
    /// convenience helper, which adds an upkeep trigger with a function as trigger (syntactic sugar)
    /// </summary>
    /// <param name="trigger">delegate, which does the skill implementation</param>
    /// <param name="delay">delay between triggering upkeep effects of monsters (half a second is a good value)</param>
    public void AddUpkeepTrigger(UpkeepTrigger.UpkeepTriggerFunction trigger, float delay)
    {
        // Wraps the function in an UpkeepTrigger and queues it for this monster with the upkeep
        // manager.
        CombatController.Instance.UpkeepManager.AddUpkeepTrigger(new UpkeepTrigger(trigger), this, delay);
    }

    /// <summary>
    /// Queues an existing trigger object for this monster without wrapping it.
    /// </summary>
    public void AddUpkeepTrigger(AbstractUpkeepTrigger trigger, float delay)
    {
        CombatController.Instance.UpkeepManager.AddUpkeepTrigger(trigger, this, delay);
    }


    /// <summary>
    /// Description: Support Ability, changing for example the target, for monster equipment overview. Also this method checks every mana cost increase of the monster. Call this method once in your own action implementation if the target selection is now different from the one in the Action.
    /// </summary>
    /// note: ActionDamage must be present for skills that change target selection when AI potential is checked and other skills that care about damage dealt 
    public void StartAction(BaseAction action, ITargetable target, ITargetable originalTarget)
    {
        // Stored before the counterfeit check, so the mana cost and the SingleAlly check below use
        // the action the monster chose, not the one it copies.
        CurrentActionClassOriginal = action;

        //ActionCounterfeit ist not a good name, because those Abilites copy an action from your oppoent
        if (CurrentActionClassOriginal.GetComponent<ActionCounterfeit>() != null)
        {
            action = ((Monster)target).CurrentActionClass;
            if (action.TargetType == ETargetType.AllEnemies)
                target = CombatController.Instance.GetOppositeTargets(this);
            else if (action.TargetType == ETargetType.AllAllies)
                target = CombatController.Instance.GetAlliedTargets(this);
            else if (action.TargetType == ETargetType.SingleAlly || action.TargetType == ETargetType.DeadAlly || action.TargetType == ETargetType.Self)
                target = this;
            else if (CurrentActionClassOriginal.TargetType == ETargetType.SingleAlly)
            {
                Monster chosenTarget = ((Monster)target).OriginalTarget as Monster;
                if (chosenTarget == null || chosenTarget.IsDead() || !CombatController.Instance.GetOppositeMonsters(this).Contains(chosenTarget))
                {
                    // Each living opponent draws a uniform random number and the highest draw
                    // wins, so every living opponent is equally likely. If none are alive, the
                    // target stays the ally.
                    float randomStuff = -1;
                    foreach (Monster monster in CombatController.Instance.GetOppositeMonsters(this))
                    {
                        if (!monster.IsDead())
                        {
                            float temp = Random.Range(0f, 1f);
                            if (temp > randomStuff)
                            {
                                target = monster;
                                originalTarget = monster;
                                randomStuff = temp;
                            }
                        }
                    }
                }
                else
                {
                    target = chosenTarget;
                    originalTarget = chosenTarget;
                }
            }
        }

        CombatUIController.Instance.TurnTimer.Close(); 

        Debug.Log(ToString() + " Start Action: " + action.GetName() + " target: " + target.ToString());
        // Hit adds fractions of enemy health to this value during the player's turn, so it is
        // zeroed for each new action.
        CombatController.Instance.CombatResult.PreExecutionDamage = 0;
        CurrentActionClass = action;
        // Recalculated after CurrentActionClass is set, so mana modifiers apply to the action
        // actually executed.
        CalculateCurrentStats(); // to get mana modifiers
        ActionTarget = target;
        OriginalTarget = originalTarget;
        StateManager.StartAction();
        ActionCount++;
        MonsterActed = true;

        //AI Animation
        if (!BelongsToPlayer && CombatController.Instance.CurrentEncounter.IsOnlineBattle)
        {
            UIController.Instance.OnlineArena.NPC.Opponent.PlayAnimation("order");
        }

        if (action.TargetType == ETargetType.SingleEnemy && target != originalTarget)
        {
            ((Monster)target).StateManager.StartTauntRedirect((Monster)originalTarget);
        }

        // With the default actionCount of 1, the first action already finishes the turn.
        if (ActionCount >= currentStats.actionCount)
            FinishedTurn = true;

        // Snapshot of mana before the cost is paid. The cost is taken without a floating number,
        // and because the delta is negative, OnManaRegenerated is not triggered.
        SkillManager.ManaStartOfAction = CurrentMana;
        int manaCost = CurrentActionClassOriginal.GetManaCost(this);
        ModifyMana(-manaCost, false);


        // An action that costs mana but deals no damage marks the Jolly Spirit trigger for this
        // combat.
        if (action.GetComponent<ActionDamage>() == null && action.Mana > 0)
        {
            TriggeredJollySpirit = true;
        }

        // Each living monster returned as an ally is told the actual cost and the action's listed
        // mana value.
        foreach (Monster monster in CombatController.Instance.GetAlliedMonsters(this))
        {
            if (!monster.IsDead())
            {
                monster.SkillManager.OnAllyManaSpent(manaCost, action.Mana, this, true);
            }
        }

        if (BelongsToPlayer)
        {
            SelectedView.Select(false);
        }

        // Only player actions are reported to the combat result.
        if (BelongsToPlayer)
            GameController.Instance.Combat.CombatResult.ActionStarted(this);
    }

    public float GetDamageReduction()
    {
        // Defense measured against a level-scaled constant. For example, Level 10 with defense 150
        // gives (150 + 10) / ((20 * 8) + 150) = 160 / 310, about 0.52. More defense moves the
        // result toward 1.
        return (CurrentStats.defense + 10.0f) / ((((Level + 10f) * 8) + CurrentStats.defense));
    }

    /// <summary>
    /// Returns darkShift or lightShift for those shifts; any other shift gets a new
    /// MonsterBaseStats.
    /// </summary>
    public MonsterBaseStats GetShiftStats()
    {
        MonsterBaseStats sBaseStats = new MonsterBaseStats();
        if (Shift == EShift.Dark)
        {
            sBaseStats = darkShift;
        }
        else if (Shift == EShift.Light)
        {
            sBaseStats = lightShift;
        }
        return sBaseStats;
    }

    /// <summary>
    /// Adds attack, magic, health, defense and mana from BaseStats onto the shift stats; any other
    /// fields come from the shift stats alone. The skill manager then gets its own base-stat pass.
    /// </summary>
    public void CalculateBaseStats()
    {
        MonsterBaseStats sBaseStats = GetShiftStats();

        sBaseStats.attack += BaseStats.attack;
        sBaseStats.magic += BaseStats.magic;
        sBaseStats.health += BaseStats.health;
        sBaseStats.defense += BaseStats.defense;
        sBaseStats.mana += BaseStats.mana;

        CalculatedBaseStats = sBaseStats;

        SkillManager.CalculateBaseStats();

    }

    public void CalculateCurrentStats()
    {
        // The old maximum is captured before the rebuild, so growth in max health can be added to
        // current health at the end.
        int maxHealth = MaxHealth;
        CalculateBaseStats();

        // For example, at Level 10 levelBonus is 20. Base health 5 gives round(10 * 20 * 4.5 *
        // 1.1) = 990, base attack 6 gives 6 * 20 / 2 = 60, and base defense 5 gives 5 * 20 * 7 /
        // 10 = 70. Attack, magic and defense use integer division, which truncates.
        int levelBonus = 10 + Level;
        currentStats.health = Mathf.RoundToInt((5 + CalculatedBaseStats.health) * levelBonus * 4.5f * (1 + (Level / 100f)));
        currentStats.attack = CalculatedBaseStats.attack * levelBonus / 2;
        currentStats.magic = CalculatedBaseStats.magic * levelBonus / 2;
        currentStats.defense = CalculatedBaseStats.defense * levelBonus * 7 / 10;
        currentStats.critChance = 0.1f;
        currentStats.critDamage = 0.5f;
        // For example, base mana 5 at Level 10 gives (8 + 6.5) * 60 / 8 = 108.75, rounded to 109
        // mana, and the same product over 16 rounds to 54 regeneration.
        currentStats.mana = Mathf.RoundToInt((8 + CalculatedBaseStats.mana * 1.3f) * (40 + Level * 2) / 8);
        currentStats.manaRegeneration = Mathf.RoundToInt((8 + CalculatedBaseStats.mana * 1.3f) * (40 + Level * 2) / 16);
        // Every multiplier and chance is reset to neutral, so the modifiers applied below count
        // once per recalculation instead of piling up across calls.
        currentStats.damageMultiplicator = 1.0f;
        currentStats.damageReduction = 1.0f;
        currentStats.wildMonsterDamageReduction = 1.0f;
        currentStats.massAttackReduction = 1.0f;
        currentStats.healthMulti = 1.0f;
        currentStats.manaMulti = 1.0f;
        currentStats.attackMulti = 1.0f;
        currentStats.magicMulti = 1.0f;
        currentStats.defenseMulti = 1.0f;
        currentStats.critChanceMulti = 1.0f;
        currentStats.critDamageMulti = 1.0f;
        currentStats.healMultiplicator = 1.0f;
        currentStats.receiveHealMultiplicator = 1.0f;
        currentStats.shieldMultiplicator = 1.0f;
        currentStats.receiveShieldMultiplicator = 1.0f;
        currentStats.manaRegenerationMulti = 1.0f;
        currentStats.actionCount = 1;
        currentStats.poisonMultiplicator = 1.0f;
        currentStats.congealMultiplicator = 1.0f;
        currentStats.shockMultiplicator = 1.0f;
        currentStats.debuffMultiplicator = 1.0f;
        currentStats.regenMultiplicator = 1.0f;
        currentStats.burnMultiplicator = 1.0f;
        currentStats.ExpMultiplicator = 1.0f;
        currentStats.GoldMultiplicator = 1.0f;
        currentStats.DifficultyRatingBonus = 0.0f;

        currentStats.dodgeChance = 0.0f;
        currentStats.DefenseBypass = 1f;
        currentStats.ChargeMultiplicator = 1f;
        currentStats.BuffMultiplier = 1f;
        currentStats.ElementalModifier = 0f;
        currentStats.DebuffProbability = 1f;
        currentStats.DamageReductionBypass = 1f;

        // Extra scaling for non-keeper monsters, interpolated by Level / 40 clamped to 0..1. At
        // Level 30 the factor is 0.75 and the band bonus is 3, so attack and magic gain 120.
        // Defense gains 90 + 30 = 120, and damageMultiplicator is multiplied by 1.9. healthMulti
        // is multiplied by 2.05 * about 1.133, about 2.32, and wildMonsterDamageReduction becomes
        // 0.6375.
        if (!IsKeeperMonster)
        {
            int monsterCountBonus;
            float keeperInterpolationFactor = Mathf.Clamp01(Level / 40.0f);

            if (Level > 35)
                monsterCountBonus = 4;
            else if (Level > 25)
                monsterCountBonus = 3;
            else if (Level > 5)
                monsterCountBonus = 2;
            else
                monsterCountBonus = 1;

            currentStats.attack += levelBonus * monsterCountBonus;
            currentStats.magic += levelBonus * monsterCountBonus;

            currentStats.manaMulti += Mathf.Lerp(0f, 0.25f, keeperInterpolationFactor);
            currentStats.manaRegenerationMulti += Mathf.Lerp(0f, 0.35f, keeperInterpolationFactor);
            currentStats.defense += Level * 3 + Mathf.Max(0, Level - 20) * 3;
            currentStats.damageMultiplicator *= 1.6f + keeperInterpolationFactor * 0.4f;

            currentStats.wildMonsterDamageReduction *= Mathf.Lerp(1.05f, 0.5f, keeperInterpolationFactor);
            currentStats.damageReduction *= Mathf.Lerp(1.0f, 0.65f, keeperInterpolationFactor);

            // Below Level 10, (Level - 10) / 30 is negative, and Lerp clamps the second factor to
            // 1.0.
            currentStats.healthMulti *= Mathf.Lerp(0.4f, 2.6f, keeperInterpolationFactor) * Mathf.Lerp(1.0f, 1.2f, (Level - 10) / 30.0f);

        }

        // Modifiers come from equipment, skills and buffs, in that order, before food.
        Equipment.CalculateMonsterStats();
        SkillManager.CalculateCurrentStats();
        BuffManager.CalculateCurrentStats();

        // do this stuff after adding individual modifiers in case we want to affect modifiers
        foreach (Food food in RecentMeals)
        {
            food.CalculateMonsterStats(this);
        }

        // In combat, living allies' skills add team modifiers to this monster, and living
        // opponents' equipment and skills add enemy modifiers; UniqueTriggerStats is then cleared.
        // Outside combat, only this monster's own skill manager applies team modifiers, with
        // itself as the subject.
        if (GameController.Instance.GameState.State.IsState(GameStateManager.GameStates.Combat))
        {
            if (GameController.Instance.Combat.GetAlliedMonsters(this) != null)
            {
                foreach (Monster monster in GameController.Instance.Combat.GetAlliedMonsters(this))
                {
                    if (!monster.IsDead())
                    {
                        monster.SkillManager.CalculateTeamMonsterStats(this);
                    }
                }
            }

            if (GameController.Instance.Combat.GetOppositeMonsters(this) != null)
            {
                foreach (Monster monster in GameController.Instance.Combat.GetOppositeMonsters(this))
                {
                    if (!monster.IsDead())
                    {
                        monster.Equipment.CalculateEnemyStats(this);
                        monster.SkillManager.CalculateEnemyStats(this);
                    }
                }
            }

            CombatController.Instance.UniqueTriggerStats.Clear();
        }
        else
        {
            SkillManager.CalculateTeamMonsterStats(this);
        }

        // multiply everything
        currentStats.health = Mathf.RoundToInt(currentStats.health * currentStats.healthMulti);
        // Each multiplier is applied once here, and all values except the crit values are rounded
        // to integers.
        currentStats.mana = Mathf.RoundToInt(currentStats.mana * currentStats.manaMulti);
        currentStats.attack = Mathf.RoundToInt((currentStats.attack) * currentStats.attackMulti);
        currentStats.magic = Mathf.RoundToInt((currentStats.magic) * currentStats.magicMulti);
        currentStats.defense = Mathf.RoundToInt((currentStats.defense) * currentStats.defenseMulti);
        currentStats.critChance = (currentStats.critChance) * currentStats.critChanceMulti;
        currentStats.critDamage = (currentStats.critDamage) * currentStats.critDamageMulti;
        currentStats.manaRegeneration = Mathf.RoundToInt((currentStats.manaRegeneration) * currentStats.manaRegenerationMulti);

        // These hooks run after multiplication, so they see and can adjust the final values.
        SkillManager.CalculateCurrentStatsPostMultiplication();
        BuffManager.CalculateCurrentStatsPostMultiplication();

        // In keeper battles, damage falls with level: at Level 20 the factor is Lerp(0.8, 0.33,
        // 0.5) = 0.565. Infinity-arena enemies deal 30% poison.
        if (CombatController.Instance.CurrentEncounter != null)
        {
            if (CombatController.Instance.CurrentEncounter.IsKeeperBattle)
            {
                currentStats.damageMultiplicator *= Mathf.Lerp(0.8f, 0.33f, Level / 40.0f);
            }
            if (BelongsToPlayer == false && CombatController.Instance.CurrentEncounter.IsInfinityArena)
            {
                currentStats.poisonMultiplicator *= 0.3f;
            }
        }

        // Growth in max health is given to current health. For example, a maximum rising from 900
        // to 1000 with 500 current gives 600. A drop in max health only clamps. Mana is capped at
        // twice the new maximum.
        if (MaxHealth > maxHealth)
        {
            CurrentHealth += MaxHealth - maxHealth;
        }
        CurrentHealth = Mathf.Min(CurrentHealth, MaxHealth);
        CurrentMana = Mathf.Min(CurrentMana, MaxMana * 2);
    }

    // recovers health, mana and removes buffs
    public void Recover()
    {
        // Buffs are removed first; health and mana then refill from the stats as last calculated,
        // without recalculating.
        BuffManager.RemoveAllBuffs();

        CurrentHealth = MaxHealth;
        CurrentMana = MaxMana;
        Debug.Log("Set Current Mana: " + MaxMana);
        ManaConfluxCounter = 0;
        ManaChargingCounter = 0;
    }

    // returns true if the monster was able to gain experience
    // in infinity mode this will return false if the monster is max level already
    // starts a new level if level cap is reached and gains the rest of the exp in the new level
    public bool AddExp(int expAmount)
    {
        // A monster at or above the level cap gains nothing and reports false.
        if (Level >= GameController.LevelCap)
        {
            return false;
        }

        int restExp = 0;

        // Exp beyond the current level is split off. For example, with ExpNeeded 100 and
        // CurrentExp 90, adding 25 adds 10, levels up, then recursively adds the remaining 15 at
        // the new level.
        if (CurrentExp + expAmount > ExpNeeded)
        {
            restExp = expAmount - (ExpNeeded - CurrentExp);
            expAmount = (ExpNeeded - CurrentExp);
        }

        CurrentExp += expAmount;

        if (CurrentExp == ExpNeeded)
        {
            LevelUp();
        }

        if (restExp > 0)
        {
            AddExp(restExp);
        }

        return true;
    }

    public void SetLevel(int level)
    {
        // Skill points are reset to Level - 1 and ExpNeeded recomputed; CurrentExp is left
        // unchanged.
        Level = level;
        SkillManager.SkillPoints = Level - 1;
        ExpNeeded = CalculateNeededExperience(Level);
    }


    void LevelUp()
    {
        // Exp restarts at zero; AddExp passes any overflow back in afterwards.
        Level += 1;
        SkillManager.SkillPoints += 1;
        CurrentExp = 0;
        ExpNeeded = CalculateNeededExperience(Level);
    }

    public static int CalculateNeededExperience(int level)
    {
        // The value is truncated to an integer; below level 5 it is then reduced by a quarter and
        // rounded. Level 3 gives 40 * 1.906624 = 76, then 57; level 5 gives 117.
        int neededExperience = (int)(40 * Mathf.Pow(1.24f, level));
        if (level < 5)
        {
            neededExperience = Mathf.RoundToInt(neededExperience * 0.75f);
        }
        return neededExperience;
    }

    public int GetGoldReward()
    {
        // For example, Level 10 with a GoldMultiplicator of 1 and DifficultyRating equal to
        // DifficultyRatingCount gives round(10 * 1.8) = 18.
        return Mathf.RoundToInt((5 + Level / 2.0f) * CurrentStats.GoldMultiplicator * Mathf.Lerp(1.5f, 1.8f, DifficultyRating / (float)GameDefines.DifficultyRatingCount));
    }

    public int GetExpReward(int overrideLevel = -1)
    {
        // Without an override, the level is min(Level, max(10, highest player level)). For
        // example, a level 20 enemy against a party whose highest is 5 counts as level 10.
        int lvl = overrideLevel;
        if (lvl == -1)
        {
            lvl = Mathf.Min(Level, Mathf.Max(10, PlayerController.Instance.Monsters.GetHighestLevel()));
        }
        // At an effective level 10 with every other factor 1, this is 3.5 * 7.425, about 25.99,
        // returned as 25 after truncation.
        float expReward = 3.5f * Mathf.Pow(1.222f, lvl);
        if (lvl == 1)
        {
            expReward *= 1.5f;
        }
        else if (lvl < 10)
        {
            expReward *= 1.2f;
        }

        // A party with fewer than three active monsters gets a 1.5x bonus; this and
        // ExpMultiplicator apply only when no level override is given.
        if (overrideLevel == -1 && PlayerController.Instance.Monsters.Active.Count < 3)
        {
            expReward *= 1.5f;
        }

        expReward *= Mathf.Lerp(0.8f, 1.2f, DifficultyRating / (float)GameDefines.DifficultyRatingCount);

        if (overrideLevel == -1)
        {
            expReward *= CurrentStats.ExpMultiplicator;
        }
        return (int)expReward;
    }

    /// <summary>
    /// Applies the delta and clamps health to 0..MaxHealth.
    /// </summary>
    public void ModifyHealth(int healthDelta)
    {
        CurrentHealth += healthDelta;
        if (CurrentHealth > MaxHealth)
        {
            CurrentHealth = MaxHealth;
        }
        if (CurrentHealth < 0)
        {
            CurrentHealth = 0;
        }
    }

    /// <summary>
    /// Scales the amount by the target's shield multiplier and the source's, notifies both skill
    /// managers with that amount, then caps it. For example, MaxHealth 1000 with Shield 800 and 300
    /// incoming adds 200. source must not be null.
    /// </summary>
    public void AddShield(Monster source, int shield, bool wildMonsterShieldMultiplicator = true)
    {
        int wasZero = Shield;

        shield = Mathf.RoundToInt(CurrentStats.GetShieldMultiplicator(this, wildMonsterShieldMultiplicator) * shield * source.CurrentStats.shieldMultiplicator);

        source.SkillManager.OnApplyShield(this, shield);
        this.SkillManager.OnReceiveShield(source, shield);

        // If Shield already exceeds MaxHealth, this cap is negative.
        shield = Mathf.Min(shield, MaxHealth - Shield);	// shield can't scale above max health, so we'll cap at their max health minus their current shield

        // show number for shield
        GameObject go = GameObject.Instantiate(Prefabs.Instance.DamageShield) as GameObject;
        go.GetComponent<DamageNumber>().InitDamage(shield, -Direction);
        Vector3 position = GetCenterPosition();
        position.z -= 50;
        go.transform.position = position;

        GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXHealApply, 0.8f, 1.0f);

        Shield += shield;

        AnimElement.PlayAnimElement(Prefabs.Instance.ShieldProc, GetCenterPosition());

        // wasZero holds the shield before the addition; stats are recalculated only when the
        // shield rises from zero, matching the recalculation in Hit when it drops back to zero.
        if (wasZero == 0)
        {
            CalculateCurrentStats();
        }
    }
    public void Heal(Monster source, int healValue, bool playSFX = true, bool isCritical = false, bool isHealingLink = false)
    {
        // The heal is first scaled by this monster's receive multiplier; the source and living
        // allies are told that scaled value before it is applied.
        healValue = Mathf.RoundToInt(healValue * currentStats.receiveHealMultiplicator);

        // it could also be the default before we start combat
        if (source != null)
        {
            source.SkillManager.OnHealTarget(this, healValue, isCritical);
        }

        foreach (Monster monster in CombatController.Instance.GetAlliedMonsters(this))
        {
            if (!monster.IsDead())
            {
                monster.SkillManager.OnAllyHeal(this, healValue, isHealingLink);
            }
        }

        // ModifyHealth clamps at MaxHealth, but the floating number below still shows the full
        // scaled value.
        ModifyHealth(healValue);

        SkillManager.OnHeal(this); // this happens after increasing the monsters health so that any passive skill affects can trigger correctly
        CombatController.Instance.UniqueTrigger.Clear();

        GameObject go = GameObject.Instantiate(isCritical ? Prefabs.Instance.DamageHealCritical : Prefabs.Instance.DamageHeal) as GameObject;
        go.GetComponent<DamageNumber>().InitDamage(healValue, -Direction, 1, true);
        Vector3 position = GetCenterPosition();
        position.z -= 50;
        go.transform.position = position;

        BuffManager.OnHeal();

        if (playSFX)
        {
            GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXHealApply, 0.8f, 1.0f);
        }
    }

    /// <summary>
    /// Rolls the dice for the skills, buffs and stats (in this order) whether the monster tries to dodge an attack from the attacker
    /// </summary>
    /// <returns><c>true</c>, if it's successful, <c>false</c> if it failed</returns>
    /// <param name="attacker">Attacker.</param>
    public bool TryDodging(Monster attacker, EDamageType damageType)
    {
        // One uniform roll in 0..1 is compared against the combined chance.
        return Random.Range(0f, 1f) < GetDodgeChance(attacker, damageType);
    }

    /// <summary>
    /// Each source applies to the chance that is left. For example, base 0.1, skill 0.2 and buff
    /// 0.5 give 0.1 + 0.9 * 0.2 = 0.28, then 0.28 + 0.72 * 0.5 = 0.64. The result is floored at
    /// zero.
    /// </summary>
    public float GetDodgeChance(Monster attacker, EDamageType damageType)
    {
        float dodge = CurrentStats.dodgeChance;

        dodge += (1 - dodge) * SkillManager.GetDodgeChance(attacker);
        dodge += (1 - dodge) * BuffManager.GetDodgeChance(damageType);

        return Mathf.Max(0, dodge);
    }

    /// <summary>
    /// The number is shown for any delta, but the sound only plays for gains. Skills hear positive
    /// deltas before clamping, so they get the requested amount rather than the amount actually
    /// gained. The clamp keeps mana within 0..2 * MaxMana.
    /// </summary>
    public void ModifyMana(int manaDelta, bool showNumber = true, bool triggerSkills = true)
    {
        Debug.Log(OriginalMonsterName + " ~~~~~ Modify Mana ~~~~~ current: " + CurrentMana + "/" + MaxMana + " delta: " + manaDelta);
        if (showNumber)
        {
            if (manaDelta > 0)
            {
                SFXController.Instance.PlaySFX(SFXController.Instance.SFXRecoverMana, 0.7f);
            }

            GameObject go = (GameObject)GameObject.Instantiate(Prefabs.Instance.DamageMana);
            go.GetComponent<DamageNumber>().InitDamage(manaDelta, -Direction, 1, true);
            Vector3 position = GetCenterPosition();
            position.z -= 50;
            go.transform.position = position;
        }

        if (manaDelta > 0 && triggerSkills)
        {
            SkillManager.OnManaRegenerated(manaDelta); // only triggered for regeneration and not for spent mana costs
        }

        CurrentMana = Mathf.Clamp(CurrentMana + manaDelta, 0, MaxMana * 2);
    }

    public int Hit(int damage, bool isCritical, EElement element = EElement.NoElement, EElement type = EElement.NoElement, float flashDuration = 0.4f, bool triggerCombo = true, bool playHitAnim = true, EProcType procType = EProcType.None, EElement ignoreElement = EElement.NoElement)
    {
        GameObject go = null; //Damage number
        Debug.Log(OriginalMonsterName + " hit " + damage + (isCritical ? " (crit) " : " ") + element + " " + type);
        if (isCritical && damage > 0)
        {
            go = GameObject.Instantiate(Prefabs.Instance.DamageCritical) as GameObject;
        }
        else
        {
            go = GameObject.Instantiate(Prefabs.Instance.DamageNormal) as GameObject;
        }

        // The skill manager's elemental multiplier scales the incoming damage; the scaled value is
        // what is shown, absorbed and returned.
        float damageMultiplier = SkillManager.GetDamageMultiplier(element, type, ignoreElement);
        damage = Mathf.RoundToInt(damage * damageMultiplier);

		DamageNumber dmgNumber = go.GetComponent<DamageNumber>();
        dmgNumber.InitDamage(damage, -Direction, damageMultiplier, true);
        Vector3 position = GetCenterPosition();
        position.z -= 50;
        // On a double strike the number is offset by 14 units along Direction and rises faster, so
        // it does not overlap the first hit's number.
        if (procType == EProcType.DoubleStrike)
        {
            position.x += 14 * Direction;
            dmgNumber.CurrentSpeed = new Vector2(dmgNumber.CurrentSpeed.x, dmgNumber.CurrentSpeed.y * 1.2f);      
        }
        go.transform.position = position;

        // process damage
        if (damage > 0)
        {
		    Color color = Color.white;
		    switch (element) {
			    case EElement.Neutral:	color = new Color(0.85f, 0.85f, 0.85f, 1.0f); break;
			    case EElement.Fire:		color = new Color(1.00f, 0.75f, 0.50f, 1.0f); break;
			    case EElement.Water:	color = new Color(0.50f, 0.75f, 1.00f, 1.0f); break;
			    case EElement.Wind:		color = new Color(0.75f, 1.00f, 0.50f, 1.0f); break;
			    case EElement.Earth:	color = new Color(0.90f, 0.90f, 0.60f, 1.0f); break;//light yellow
		    }
            if (flashDuration > 0.0f && playHitAnim)
            {
                ColorTween.StartTween(gameObject, Color.gray, color, flashDuration, ColorTween.Type.PulseOnce, 0.0f, false);
            }

            if(isCritical)
            {
                SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterHitCritical);
            }
            else
            {
                SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterHit);
            }

		}
        else // dodge
        {
            SFXController.Instance.PlaySFX(SFXController.Instance.SFXDodge);
        }

        // During the player's turn, each hit on an enemy adds the damage as a fraction of its max
        // health to the combat result. Hits go to execution damage once no monster is left to act
        // and to pre-execution damage before that; champions count double.
        if (BelongsToPlayer == false && CombatController.Instance.IsPlayerTurn)
        {
            float fraction = damage / (float)MaxHealth;
            if(IsChampion)
            {
                fraction *= 2.0f; // the enemy still went all in in this case and gets punished more for getting hit
            }

            if (CombatController.Instance.GetMonsterCountStillToAct() == 0)
                CombatController.Instance.CombatResult.ExecutionDamage += fraction;
            else
                CombatController.Instance.CombatResult.PreExecutionDamage += fraction;
        }

        // update hp / death
        int oldDamage = damage;
        // The shield absorbs first. For example, Shield 50 against 80 damage costs 30 health and
        // breaks the shield, which triggers a recalculation. Shield 100 against 80 leaves 20
        // shield and no health loss.
        if (Shield > 0)
        {
            int shieldDamage = damage;
            oldDamage = Mathf.Max(0, damage - Shield);
            Shield = Mathf.Max(0, Shield - shieldDamage);
            if (Shield == 0)
                CalculateCurrentStats();
        }
        ModifyHealth(-oldDamage);

        if (playHitAnim && Animator.GetClipByName("hit") != null)
        {
            Animator.Play("hit");
        }

        // Every hit restarts the half-second countdown that Update uses to return to idle.
        hitTime = 0.5f;

        return damage;

    }

    public void CheckDeath()
    {
        // While upkeep still holds this monster's phoenix affinity trigger, death is left to that
        // trigger and the method returns without the jump-back below.
        PassivePhoenixAffinity testphoenix = SkillManager.GetPassiveSkill(typeof(PassivePhoenixAffinity)) as PassivePhoenixAffinity;
        if(testphoenix != null && ((CombatController.Instance.State.IsState(CombatController.CombatStates.Upkeep) && CombatController.Instance.UpkeepManager.HasUpkeepTrigger(this, testphoenix.PhoenixAffinityTrigger))))
        {
            // let the phoenix do it's thing
            return;
        }
        else if (CurrentHealth <= 0 && !IsDead() && !SkillManager.PreventDeath())
        {
            StateManager.StartDying();
            CombatController.Instance.UpkeepManager.RemoveTriggersOfMonster(this);
        }

        // monster did redirect but did not die, so jump back
        StateManager.JumpBackAfterRedirect();
    }

    public void Revive(ActionRevive reviveAction)
    {
        // Only dead monsters revive; they regain ManaRegeneration without a number, with skills
        // notified, before the revive skill hooks run.
        if (IsDead())
        {
            StateManager.Revive();
            ModifyMana(ManaRegeneration, false);
            SkillManager.OnRevive(reviveAction);
        }
    }

    /// <summary>
    /// Enemies preview damage from the current monster. Player monsters preview heals. Any other
    /// case clears the health bar preview.
    /// </summary>
    public void PreviewAction(BaseAction action, ITargetable target = null)
    {
        ActionDamage actionDamage = action.GetComponent<ActionDamage>();
        ActionHeal actionHeal = action.GetComponent<ActionHeal>();

        if (actionDamage != null && !BelongsToPlayer)
        {

            // For damage previews, the passed target is replaced: this monster, or all enemies for
            // area attacks.
            target = this;
            if (action.TargetType == ETargetType.AllEnemies)
            {
                target = CombatController.Instance.TargetEnemies;
            }

            int damage = actionDamage.PrecalculateDamage(action, false, CombatController.Instance.CurrentMonster, target,this);
            int critDamage = actionDamage.PrecalculateDamage(action, true, CombatController.Instance.CurrentMonster, target,this);
            float critChance = CombatController.Instance.CurrentMonster.currentStats.critChance;

            //chance the monster dodges the attack because of the attack accuracy/precision
            float missChance = actionDamage.GetDodgeChance(CombatController.Instance.CurrentMonster, this);
            SkillManager playerSM = CombatController.Instance.CurrentMonster.SkillManager;
            // The Precision passive's crit bonus is added on top of the attacker's crit chance.
            critChance += playerSM.HasPassiveSkill(typeof(PassivePrecision)) ? ((PassivePrecision)playerSM.GetPassiveSkill(typeof(PassivePrecision))).critChance : 0;


            float multiplier = this.SkillManager.GetDamageMultiplier(actionDamage.GetElement(CombatController.Instance.CurrentMonster), actionDamage.TypeElement, playerSM.GetIgnoreElement(actionDamage));
            
            // The multiplier is reduced to two flags: above 1 counts as effective and below 0.7 as
            // resisted.
            HealthBar.ShowDamagePreview(damage, critDamage, critChance, multiplier > 1, multiplier < 0.7f, missChance);
        }
        else if (actionHeal != null && BelongsToPlayer)
        {
            if (target == null)
            {
                target = this;
            }
            if (action.TargetType == ETargetType.AllAllies)
            {
                target = CombatController.Instance.TargetPlayerMonsters;
            }

            int healValue = actionHeal.PrecalculateHeal(action, CombatController.Instance.CurrentMonster, target,this);
            HealthBar.ShowHealPreview(healValue);
        }
        else
        {
            HealthBar.ClearPreview();
        }
        
    }

    public Monster TryToTarget(Monster attacker)
    {
        // An existing Redirect buff decides the target outright.
        if(BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.Redirect) != null)
        {
            // normally there can only ever be ONE redirect per monster
            return ((RedirectBuff)BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.Redirect)).RedirectTo;
        }

        float redirectionChance = -1;
        Monster target = this;

        // Each living ally other than this monster can redirect onto any living ally. Every pair
        // rolls independently, and among the rolls below their chance the highest roll wins; with
        // no success, this monster stays the target.
        foreach (Monster origMonster in GameController.Instance.Combat.GetAlliedMonsters(this))
        {
            if (origMonster == this)
            {
                continue;
            }

            if (origMonster.IsDead())
            {
                continue;
            }

            foreach (Monster monster in GameController.Instance.Combat.GetAlliedMonsters(this))
            {
                if (monster.IsDead())
                {
                    continue;
                }

                float temp = origMonster.SkillManager.GetRedirectAttackChance(this, monster, attacker);
                float cosmicAlignment = Random.Range(0f, 1f);

                // we only redirect to the monster with the highest chance
                if (cosmicAlignment < temp && cosmicAlignment > redirectionChance)
                {
                    redirectionChance = cosmicAlignment;
                    target = monster;
                }
            }
        }
        return target;
    }

    // this is only used when the target is switched
    public void ClearRedirects()
    {
        // Removes this monster's own Redirect, then every ally's Redirect that points at it.
        BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Redirect, 0); // that does not matter at this point
        foreach(Monster monster in CombatController.Instance.GetAlliedMonsters(this))
        {
            RedirectBuff redirectBuff = (monster.BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.Redirect) as RedirectBuff);
            if (redirectBuff != null && redirectBuff.RedirectTo == this)
            {
                monster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Redirect, 0);
            }
        }
    }

    public bool IsDead()
    {
        // A monster in its dying animation already counts as dead.
        return StateManager.IsDyingAnimation() || StateManager.State.IsState(MonsterStateManager.States.Dead);
    }

    public tk2dBaseSprite GetBoundingSprite()
    {
        return Sprite;
    }

    public Vector3 GetTargetPosition()
    {
        // Unlike GetCenterOffset, this offset is not mirrored by Direction; it is rounded to whole
        // units and set to -1 on z.
        return transform.position + new Vector3(Mathf.RoundToInt(Sprite.GetUntrimmedBounds().size.x * CenterOffset.x), Mathf.RoundToInt(Sprite.GetUntrimmedBounds().size.y * CenterOffset.y), -1);
    }

    public virtual Vector3 GetArrowOffset()
    {
        // Virtual, so subclasses can supply a different arrow offset.
        return TargetArrowOffest;
    }

    public void Feed(Food food)
    {
        // Newest meal first; a fourth meal pushes out the oldest, and stats are recalculated right
        // away.
        RecentMeals.Insert(0, food);
        if (RecentMeals.Count > 3)
            RecentMeals.RemoveAt(RecentMeals.Count - 1);
        CalculateCurrentStats();
    }

    private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // Chains one-shot intro clips into their looping counterparts.
        if (clip.name == "startFalling")
        {
            PlayAnimation("falling");
        }
        else if (clip.name == "startWalk")
        {
            PlayAnimation("walk");
        }
    }


    public void NameMonster(string name)
    {
        // Entering exactly the localized prefab name restores the prefab's key and clears
        // CustomName, so GetName localizes it again.
        if(name != GameController.Instance.WorldData.GetReferenceable(ID).GetComponent<Monster>().Name.LocalizeString())
        {
            CustomName = true;
            Name = name;
        }
        else
        {
            CustomName = false;
            Name = GameController.Instance.WorldData.GetReferenceable(ID).GetComponent<Monster>().Name;
        }
    }

    public bool CanGiveawayMonster()
    {

        // Monsters that carry a MonsterFamiliar component are never given away.
        if(GetComponent<MonsterFamiliar>() != null)
        {
            // never give away evolution mates
            return false;
        }

        // A monster whose explore action is swimming may be given away only if another owned
        // monster, active or inactive, also swims. The same rule applies to improved flying below;
        // ExploreAction must be set.
        if (ExploreAction.GetComponent<SwimmingAbility>() != null) //Check if we are a one monster
        {
            foreach (Monster monster in PlayerController.Instance.Monsters.Active)
            {
                if (monster != this &&
                   monster.ExploreAction.GetComponent<SwimmingAbility>() != null)
                {
                    return true;
                }
            }
            foreach (Monster monster in PlayerController.Instance.Monsters.Inactive)
            {
                if (monster != this &&
                   monster.ExploreAction.GetComponent<SwimmingAbility>() != null)
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            FlyingAbility flyingAbility = ExploreAction.GetComponent<FlyingAbility>();
            if (flyingAbility != null && flyingAbility.IsImprovedFlying) //Check if we are a zima
            {
                foreach (Monster monster in PlayerController.Instance.Monsters.Active)
                {
                    if (monster != this &&
                       monster.ExploreAction.GetComponent<FlyingAbility>() != null &&
                       monster.ExploreAction.GetComponent<FlyingAbility>().IsImprovedFlying)
                    {
                        return true;
                    }
                }
                foreach (Monster monster in PlayerController.Instance.Monsters.Inactive)
                {
                    if (monster != this &&
                       monster.ExploreAction.GetComponent<FlyingAbility>() != null &&
                       monster.ExploreAction.GetComponent<FlyingAbility>().IsImprovedFlying)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                // Monsters with any other explore action can always be given away.
                return true;
            }
        }
    }

    public void SaveGame(MonsterSaveGameData saveGameData)
    {
        // ExpNeeded is not saved; LoadGame recomputes it from the level.
        saveGameData.Name = Name;
        saveGameData.CustomName = CustomName;
        saveGameData.ID = ID;
        saveGameData.Level = Level;
        saveGameData.CurrentExp = CurrentExp;
        saveGameData.RecentMeals.AddRange(RecentMeals);
        saveGameData.Shift = (int)Shift;
        saveGameData.MonsterTeamId = MonsterTeamId;

        Equipment.SaveGame(saveGameData);
        SkillManager.SaveGame(saveGameData);
    }

    public void LoadGame(MonsterSaveGameData saveGameData)
    {
        Name = saveGameData.Name;
        CustomName = saveGameData.CustomName;
        ID = saveGameData.ID;
        // The loaded level is clamped to the cap before ExpNeeded is derived from it.
        Level = Mathf.Min(GameController.LevelCap, saveGameData.Level);
        CurrentExp = saveGameData.CurrentExp;
        ExpNeeded = CalculateNeededExperience(Level);
        // Saved meals are appended to the current list and anything after the third entry is
        // removed.
        if (saveGameData.RecentMeals != null)
        {
            RecentMeals.AddRange(saveGameData.RecentMeals);
            while (RecentMeals.Count > 3)
                RecentMeals.RemoveAt(3);
        }

        // Equipment and skills load before SetShift, so the shift passive update sees the loaded
        // skills; equipment is validated afterwards.
        Equipment.LoadGame(saveGameData);
        SkillManager.LoadGame(saveGameData);
        SetShift((EShift)saveGameData.Shift);

        Equipment.ValidateEquipment();
        MonsterTeamId = saveGameData.MonsterTeamId;
    }

    // used to decide what defensive item will be the best (only dependent on the monsters)
    // arguably this should be in targetingHelper, but that class can't access the equipment manager. Maybe we should make an IEquippable interface lol
    public float GetTypeStatRelativeToOpposite(EDamageType damageType)
    {
        // Ratio of the matching offensive stat to the other one. For example, attack 120 and magic
        // 60 give 2.0 for physical damage and 0.5 otherwise.
        return damageType == EDamageType.Physical ? (float)CurrentStats.attack / CurrentStats.magic : (float)CurrentStats.magic / CurrentStats.attack;
    }

    public string GetName()
    {
        if (CustomName)
        {
            return Name;
        }
        else
        {
            return Name.LocalizeString();
        }

    }

    public Vector3 GetCenterPosition()
    {
        // World position plus the direction-mirrored center offset.
        return transform.position + GetCenterOffset();
    }

    public Vector3 GetCenterOffset()
    {
        // CenterOffset is a fraction of the untrimmed sprite size. A 40 by 60 sprite with (0.5,
        // 0.5) and Direction -1 gives (-20, 30, 0).
        Vector2 centerOffset = Sprite.GetUntrimmedBounds().size;

        return new Vector3(centerOffset.x * CenterOffset.x * Direction, centerOffset.y * CenterOffset.y, 0);
    }

    public Rect GetBounds()
    {
        // The rect is centered on the monster's center and padded by TargetArrowOffest on each
        // side; converting to Rect drops z.
        Vector3 size = Sprite.GetUntrimmedBounds().size + TargetArrowOffest * 2;
        return new Rect(GetCenterPosition()-size/2, size);
    }

    public bool CheckMonsterValidity()
    {
        // A monster is invalid if its level exceeds the cap, or if it has more skills than its
        // level and skill-potion use allow.
        if(Level > GameController.LevelCap)
        {
            return false;
        }

        if(SkillManager.GetSkillCount() > SkillManager.GetSupposedSkillCount(Level, SkillManager.UsedSkillPotion))
        {
            return false;
        }

        //Trees consist of two or three branches with same prices.
        // If one skill of a branch is no leaf, then the skill bevor has to be bought
        foreach (SkillTree skillTree in SkillManager.SkillTrees)
        {
            // Starting from tier 1, every learned skill needs its prerequisite in the tier below.
            for (int tier = 1; tier < SkillTree.TierCount; tier++)
            {
                foreach (SkillTreeEntry entry in skillTree.GetSkillsByTier(tier))
                {
                    if (entry.Learned && !skillTree.HasPrerequisiteSkill(entry.Skill, tier - 1))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public bool IsType(EMonsterType type)
    {
        // EMonsterType.All matches any monster; other types must appear in MonsterTypes.
        if (type == EMonsterType.All)
        {
            return true;
        }
        else
        {
            return MonsterTypes.Contains(type);
        }
    }

    public string GetMonsterTypeString()
    {
        string typeString = string.Empty;
        foreach (EMonsterType type in MonsterTypes)
        {
            // Adds a separator only between names, so a single type has none and an empty list
            // gives an empty string.
            if(typeString != string.Empty)
            {
                typeString += GameDefines.GetSpaceChar();
            }
            typeString += GameDefines.GetMonsterTypeString(type);
        }

        return typeString;
    }

    public bool IsVisibleInsideMonsterFarm()
    {
        return FarmRoot != null;
    }

    public Egg GetEggReward()
    {
        // Returns the first non-null rare reward that has an Egg component, or null.
        foreach (GameObject reward in RewardsRare)
        {
            if (reward != null)
            {
                Egg egg = reward.GetComponent<Egg>();
                if (egg != null)
                {
                    return egg;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The index counts rare slots without an Egg, null slots included. With [Egg, ItemA, null,
    /// ItemB], index 0 gives ItemA and index 2 gives ItemB, while index 1 lands on the null slot
    /// and returns null.
    /// </summary>
    public BaseItem GetRareReward(int index)
    {
        int counter = 0;
        foreach (GameObject reward in RewardsRare)
        {
            if (reward == null || reward.GetComponent<Egg>() == null)
            {
                if (reward != null && index == counter)
                {
                    return reward.GetComponent<BaseItem>();
                }
                counter++;
            }
        }
        return null;
    }

    public BaseItem GetCommonReward(int index)
    {
        // Indexes past the end of the list return null.
        if (RewardsCommon.Count > index)
        {
            return RewardsCommon[index].GetComponent<BaseItem>();
        }
        return null;
    }

    /// <summary>
    /// These menu-list members all return empty text for monsters.
    /// </summary>
    public string GetInfoText()
    {
        return string.Empty;
    }

    public string GetIcon()
    {
        return string.Empty;
    }

    public string GetIconInfo()
    {
        return string.Empty;
    }
}
