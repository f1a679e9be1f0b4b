/*
 * Runs the network side of an online monster battle between two players: each local decision is
 * packed bit by bit into one shared buffer behind a header and sent reliably to every remote
 * session user, and incoming bytes are decoded by message type and applied to the opponent's side
 * of combat. Setup messages rebuild the opponent's team as NPCKeeperMonster components and
 * validate it. Start and action messages carry 16-bit random seeds so both clients replay the same
 * rolls, and each action also carries health-plus-shield totals that are compared with local
 * values to detect a desync. Received actions and switches wait in a first-in-first-out queue that
 * StartMonsterTurn drains; if the queue is empty, the controller waits until a message arrives.
 * After a match, UpdateRating fetches the stored rating, applies the rating change and writes back
 * team and win/loss details.
 */
#define DEBUG_UTILS

using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Pellatia.Online;

public class MultiplayerController : MonoBehaviour
{
    /// <summary>
    /// Resolves through GameController rather than a static field, so it is only usable once
    /// GameController.Instance exists and holds this component.
    /// </summary>
    public static MultiplayerController Instance
    {
        get { return GameController.Instance.MultiplayerController; }
    }

    protected MatchmakingController match;


    /// <summary>
    /// Opponent actions and switches received ahead of their turn, consumed from index 0 by
    /// StartAction and StartDelayedAction.
    /// </summary>
    protected List<AttackData>  queuedAttackData    = new List<AttackData>();
    /// <summary>
    /// Opponent backup choices, each a 2-bit index into BackupEnemies, consumed oldest first by
    /// SelectBackupEnemy.
    /// </summary>
    protected List<int>         queuedBackupMonsters = new List<int>();

    public bool         ReceivedCombatStart
    { get; protected set; }
    public bool         IsStartingPlayer
    { get; set; }
    /// <summary>
    /// Three 3-bit indexes into the opponent's active team, filled by ReceiveCombatStart; Start
    /// must have run first, because the lists are created there.
    /// </summary>
    public List<int>    ReceivedActiveMonsters
    { get; protected set; }
    public List<int>    ReceivedBackupMonsters
    { get; protected set; }

    public ECancelCombatType    CancelCombatType
    { get; set; }
    /// <summary>
    /// Set when the opponent's turn begins with nothing queued; ReceiveAction and
    /// ReceiveSelectedSwitchMonster check it to start the action as soon as it arrives.
    /// </summary>
    public bool                 WaitingToReceiveAction
    { get; protected set; }
    public int                  Rating
    { get; set; }
    public int                  OpponentRating
    { get; set; }
    public bool                 CombatEnded
    { get; protected set; }

    protected OnlineMultiplayerSessionTransportMessageHeader m_messageHeader = new OnlineMultiplayerSessionTransportMessageHeader();
    /// <summary>
    /// One byte buffer backs the writer; every send clears and refills it, so only one outgoing
    /// message can be built at a time.
    /// </summary>
    private FastList<byte> m_messageData = new FastList<byte>((int)OnlineMultiplayerConfig.MaxTransportMessageSize);

    private BitStream.BitStreamWriter m_messageWriter;
    private BitStream.BitStreamReader m_messageReader;

    // Use this for initialization
    void Start ()
    {
        // Expects a MatchmakingController on the same GameObject; its IsHost flag decides who
        // rolls the starting player and seeds.
        match = GetComponent<MatchmakingController>();
        m_messageWriter = new BitStream.BitStreamWriter(m_messageData);
        m_messageReader = new BitStream.BitStreamReader(m_messageData);

        ReceivedActiveMonsters  = new List<int>();
        ReceivedBackupMonsters  = new List<int>();
    }
	
    /// <summary>
    /// Resets per-match state; ReceivedActiveMonsters and ReceivedBackupMonsters must already
    /// exist, so this is only valid after Start.
    /// </summary>
    public void Cleanup()
    {
        ReceivedCombatStart = false;
        CombatEnded = false;
        ReceivedActiveMonsters.Clear();
        ReceivedBackupMonsters.Clear();
        queuedAttackData.Clear();
        queuedBackupMonsters.Clear();
        WaitingToReceiveAction       = false;
        CancelCombatType = ECancelCombatType.None;
    }
    #region Sending Messages

    /// <summary>
    /// The host sends its setup first; the client answers with its own from ReceiveMonsterSetup
    /// once the host's team validates, so both teams are exchanged before combat starts.
    /// </summary>
    public void SendMonsterSetup()
    {
        InitSendMessage(EMessageType.MonsterSetup);

        if(match.IsHost)
        {
            // Only the host rolls a coin flip and writes the negated result, so the client reads
            // the opposite value and exactly one side is the starting player.
            IsStartingPlayer = UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f;
            m_messageWriter.WriteBit(!IsStartingPlayer); 
        }

        Debug.Log("Send Monster Count: " + PlayerController.Instance.Monsters.Active.Count);

        // Each monster entry is ID, level (6 bits, 0 to 63), shift (2 bits), meal count (2 bits, 0
        // to 3) with meal IDs, equipment count (3 bits, 0 to 7) with IDs, then skill count (6
        // bits) with IDs; ReceiveMonsterSetup reads these fields in exactly this order.
        foreach(Monster monster in PlayerController.Instance.Monsters.Active)
        {
            // Refreshes the shift passive before the skill lists are read below, so the passives
            // sent match the monster's current shift.
            monster.SkillManager.UpdateShiftPassive();
            WriteReferenceable(monster);
            m_messageWriter.WriteUInt32((uint)monster.Level, 6);
            m_messageWriter.WriteUInt32((uint)monster.Shift, 2);
            m_messageWriter.WriteUInt32((uint)monster.RecentMeals.Count, 2);
            foreach (Food food in monster.RecentMeals)
            {
                WriteReferenceable(food);
            }

            m_messageWriter.WriteUInt32((uint)monster.Equipment.EquipmentCount, 3);
            // Null slots are skipped; the receiver reads exactly the count written above, so that
            // count has to match the number of IDs written here.
            foreach (Equipment equipment in monster.Equipment.Equipment)
            {
                if (equipment != null)
                {
                    WriteReferenceable(equipment);
                }
            }

            // Counts base passives plus one for a shift skill, the same entries the passive loop
            // below leaves out, so the 6-bit skill count equals the number of skill IDs written.
            int baseSkillCount = 0;
            foreach (GameObject skill in monster.SkillManager.BaseSkills)
            {
                if (skill.GetComponent<PassiveSkill>() != null)
                {
                    baseSkillCount++;
                }
            }

            if (monster.Shift != EShift.None)
            {
                baseSkillCount++;
            }

            m_messageWriter.WriteUInt32((uint)(monster.SkillManager.Actions.Count + monster.SkillManager.ParentActions.Count + monster.SkillManager.Passives.Count - baseSkillCount), 6);
            foreach (BaseAction skill in monster.SkillManager.Actions)
            {
                WriteReferenceable(skill);
            }
            foreach (BaseAction skill in monster.SkillManager.ParentActions)
            {
                WriteReferenceable(skill);
            }
            foreach (PassiveSkill skill in monster.SkillManager.Passives)
            {
                if (!monster.SkillManager.BaseSkills.Contains(skill.gameObject) && skill.gameObject != monster.SkillManager.DarkSkill && skill.gameObject != monster.SkillManager.LightSkill)
                {
                    WriteReferenceable(skill);
                }
            }
        }

        SendMessage();
    }

    /// <summary>
    /// The host's seed comes first, then three active and three backup slots, each as a 3-bit
    /// position in the player's active team list; ReceiveCombatStart reads three of each.
    /// </summary>
    public void SendCombatStart()
    {
        InitSendMessage(EMessageType.CombatStart);

        if (match.IsHost)
        {
            // Only the host seeds; the client seeds its own generator from the same value in
            // ReceiveCombatStart, so both start combat with the same random sequence.
            WriteSeed();
        }

        foreach(Monster monster in CombatController.Instance.PlayerMonsters)
        {
            m_messageWriter.WriteUInt32((uint)PlayerController.Instance.Monsters.Active.IndexOf(monster), 3);
        }

        foreach (Monster monster in CombatController.Instance.BackupPlayerMonsters)
        {
            m_messageWriter.WriteUInt32((uint)PlayerController.Instance.Monsters.Active.IndexOf(monster), 3);
        }

        SendMessage();
    }

    /// <summary>
    /// Message layout is seed, six 16-bit health-plus-shield totals (own team first, then enemies),
    /// 2-bit caster index, action ID, then zero, one or two 2-bit target indexes depending on the
    /// action's target type.
    /// </summary>
    public void SendAction(Monster monster, BaseAction action, ITargetable target, ITargetable originalTarget)
    {
        InitSendMessage(EMessageType.MonsterAction);

        // Reseeds the local generator with the value being sent, so the sender's action and the
        // receiver's replay in StartAction draw identical random numbers.
        WriteSeed();

        foreach (Monster m in CombatController.Instance.PlayerMonsters)
        {
            // Health plus shield is sent as one 16-bit value, so totals from 0 to 65535 survive
            // intact.
            m_messageWriter.WriteUInt32((uint)(m.CurrentHealth + m.Shield), 16);
        }

        foreach (Monster m in CombatController.Instance.Enemies)
        {
            m_messageWriter.WriteUInt32((uint)(m.CurrentHealth + m.Shield), 16);
        }

        m_messageWriter.WriteUInt32((uint)CombatController.Instance.PlayerMonsters.IndexOf(monster), 2);
        WriteReferenceable(action);

        // SingleEnemy sends both the current and the original target; ally targets send one index,
        // and other target types send none, because the receiver derives them from the type.
        if (action.TargetType == ETargetType.SingleEnemy)
        {
            m_messageWriter.WriteUInt32((uint)CombatController.Instance.Enemies.IndexOf((Monster)target),2);
            m_messageWriter.WriteUInt32((uint)CombatController.Instance.Enemies.IndexOf((Monster)originalTarget), 2);
        }
        else if(action.TargetType == ETargetType.SingleAlly || action.TargetType == ETargetType.DeadAlly)
        {
            m_messageWriter.WriteUInt32((uint)CombatController.Instance.PlayerMonsters.IndexOf((Monster)target), 2);
        }

        SendMessage();
    }

    public void SendSelectedBackupMonster(Monster monster)
    {
        InitSendMessage(EMessageType.SelectBackupMonster);
        int monsterIndex = CombatController.Instance.BackupPlayerMonsters.IndexOf(monster);
        m_messageWriter.WriteUInt32((uint)monsterIndex, 2);
        SendMessage();
    }

    /// <summary>
    /// Carries a seed because the switch may roll random effects; the receiver applies it through
    /// MonsterEntersFromBackup in StartAction.
    /// </summary>
    public void SendSelectedSwitchMonster(Monster currentMonster, Monster monster)
    {
        InitSendMessage(EMessageType.SelectSwitchMonster);
        WriteSeed();
        m_messageWriter.WriteUInt32((uint)CombatController.Instance.PlayerMonsters.IndexOf(currentMonster), 2);
        m_messageWriter.WriteUInt32((uint)CombatController.Instance.BackupPlayerMonsters.IndexOf(monster), 2);
        SendMessage();
    }

    public void SendOutOfSync()
    {
        InitSendMessage(EMessageType.OutOfSync);
        SendMessage();
    }

    public void SendForfeitBattle()
    {
        InitSendMessage(EMessageType.ForfeitBattle);
        SendMessage();
    }

    public void SendEndBattle()
    {
        InitSendMessage(EMessageType.EndBattle);
        SendMessage();
    }

    #endregion

    #region Receiving Messages

    /// <summary>
    /// Entry point for raw bytes from the session layer; empty input and messages whose header is
    /// not flagged as a game message are dropped, and unknown type IDs fall through the switch
    /// unhandled.
    /// </summary>
    public void ReceivedData(byte[] receivedData, int receivedDataSize)
    {
        if (receivedData == null || receivedDataSize <= 0)
        {
            return;
        }

        InitReadMessage(receivedData, receivedDataSize);

        if (!m_messageHeader.IsGameMessage)
        {
            return;
        }

        Debug.Log("Multiplayer - ReceiveData: " + m_messageHeader.MessageTypeId + " size: " + receivedDataSize);

        switch ((EMessageType)m_messageHeader.MessageTypeId)
        {
            case EMessageType.MonsterSetup:
                ReceiveMonsterSetup();
                break;
            case EMessageType.CombatStart:
                ReceiveCombatStart();
                break;
            case EMessageType.MonsterAction:
                ReceiveAction();
                break;
            case EMessageType.SelectBackupMonster:
                ReceiveSelectedBackupMonster();
                break;
            case EMessageType.OutOfSync:
                ReceiveOutOfSync();
                break;
            case EMessageType.SelectSwitchMonster:
                ReceiveSelectedSwitchMonster();
                break;
            case EMessageType.ForfeitBattle:
                ReceiveForfeitBattle();
                break;
            case EMessageType.EndBattle:
                ReceiveEndBattle();
                break;
        }
    }

    /// <summary>
    /// Rebuilds the opponent's six monsters from the stream, then either starts combat or reports a
    /// desync and cancels the match.
    /// </summary>
    protected void ReceiveMonsterSetup()
    {
        if (!match.IsHost)
        {
            // Only the client reads the bit, because only the host's setup message contains it.
            IsStartingPlayer = m_messageReader.ReadBit();
        }

        GameObject encounterGameObject = CombatController.Instance.CurrentEncounter.gameObject;
        NPCKeeperMonster[] holder = encounterGameObject.GetComponents<NPCKeeperMonster>();
        List<NPCKeeperMonster> keeperMonsters = new List<NPCKeeperMonster>();


        // Existing keeper components are flagged as well as destroyed, because Unity's Destroy
        // takes effect only at the end of the frame and the old components would otherwise still
        // be found until then.
        foreach (NPCKeeperMonster keeperMonster in holder)
        {
            keeperMonster.MarkedForDestruction = true;
            Destroy(keeperMonster);
        }

        bool valid = true;
        // Every field of all six entries is read even after a bad ID, so the read position stays
        // aligned with the sender's layout; failures only clear valid.
        for (int i = 0; i < 6; i++)
        {
            NPCKeeperMonster keeperMonster = CombatController.Instance.CurrentEncounter.gameObject.AddComponent<NPCKeeperMonster>();
            keeperMonsters.Add(keeperMonster);

            keeperMonster.Foods = new List<GameObject>();
            keeperMonster.Skills = new List<GameObject>();
            keeperMonster.Equipment = new List<GameObject>();

            Referenceable monsterReferenceable = ReadReferenceable();
            // A non-monster or missing ID leaves a null prefab, which clears valid; the && below
            // then skips AreMonstersValid, which dereferences MonsterPrefab.
            GameObject monsterGameObject    = monsterReferenceable is Monster ? monsterReferenceable.gameObject : null;
            valid &= monsterGameObject != null;

            keeperMonster.MonsterPrefab     = monsterGameObject;
            // Six bits allow up to 63, so the level is clamped to the game's level cap.
            keeperMonster.Level             = Mathf.Clamp((int)m_messageReader.ReadUInt32(6), 0, GameController.LevelCap);
            keeperMonster.Shift             = (EShift)m_messageReader.ReadUInt32(2);

            int foodCount = (int)m_messageReader.ReadUInt32(2);
            for(int food = 0; food < foodCount; food++)
            {
                Referenceable foodReferenceable = ReadReferenceable();
                if (foodReferenceable is Food)
                {
                    keeperMonster.Foods.Add(foodReferenceable.gameObject);
                }
                else
                {
                    valid = false;
                }
            }

            int equipmentCount = (int)m_messageReader.ReadUInt32(3);
            for (int item = 0; item < equipmentCount; item++)
            {
                Referenceable equipmentReferenceable = ReadReferenceable();
                if (equipmentReferenceable is Equipment)
                {
                    keeperMonster.Equipment.Add(equipmentReferenceable.gameObject);
                }
                else
                {
                    valid = false;
                }
            }

            int skillCount = (int)m_messageReader.ReadUInt32(6);
            for (int skill = 0; skill < skillCount; skill++)
            {
                Referenceable skillReferenceable = ReadReferenceable();
                if (skillReferenceable is BaseAction || skillReferenceable is PassiveSkill)
                {
                    keeperMonster.Skills.Add(skillReferenceable.gameObject);
                }
                else
                {
                    valid = false;
                }
            }
        }

        if(valid && AreMonstersValid(keeperMonsters))
        {
            if (!match.IsHost)
            {
                // The client replies with its own team only after the host's team passed
                // validation.
                GetComponent<MultiplayerController>().SendMonsterSetup();
            }
            UIController.Instance.OnlineArena.MatchStart();
            CombatController.Instance.CurrentEncounter.StartCombat();

            // Stores the opponent's rating as a user stat once combat starts, so the value is
            // persisted before the result is known.
            AbstractPlatform.Instance.SetUserStat(Utils.GetUserStatName(EUserStat.OpponentRating), OpponentRating);
            AbstractPlatform.Instance.StoreStats();
        }
        else
        {
            SendOutOfSync();
            match.CancelMatch();
        }
    }

    /// <summary>
    /// Returns false on the first broken rule: too many skills for the level, the same monster ID
    /// twice, more than one copy of equipment marked available only once across the team, or two
    /// items of the same equipment type on one monster.
    /// </summary>
    public bool AreMonstersValid(List<NPCKeeperMonster> keeperMonsters)
    {
        //Skill count cannot be greater than maximum allowed skills. The opponent may have the skills, but is not allowed to equip them
        foreach (NPCKeeperMonster monster in keeperMonsters)
        {
            int maxSkillsAllowed = monster.MonsterPrefab.GetComponent<SkillManager>().GetSupposedSkillCount(monster.Level, true);
            if (monster.Skills.Count > maxSkillsAllowed)
            {
                return false;
            }
        }

        //No duplicate monsters
        foreach (NPCKeeperMonster monster in keeperMonsters)
        {
            foreach (NPCKeeperMonster keeperMonster in keeperMonsters)
            {
                // Compares every ordered pair of distinct entries, so a team with IDs 5, 9 and 5
                // fails when entry 0 meets entry 2.
                if (keeperMonster != monster && keeperMonster.MonsterPrefab.GetComponent<Monster>().ID == monster.MonsterPrefab.GetComponent<Monster>().ID)
                {
                    return false;
                }
            }
        }

        //No 2 duplicates in Equipment available only once
        foreach (GameObject equipmentOnlyOnceGO in GameController.Instance.EquipmentAvailableOnlyOnce)
        {
            // The count runs across the whole team, so one such item on each of two monsters gives
            // 2 and fails.
            int foundDuplicateCount = 0;
            foreach (NPCKeeperMonster monster in keeperMonsters)
            {
                foreach (GameObject equipmentGO in monster.Equipment)
                {
                    if (equipmentGO != null && equipmentGO.GetComponent<Equipment>().IsSameEquipmentType(equipmentOnlyOnceGO.GetComponent<Equipment>()))
                    {
                        foundDuplicateCount++;
                        if (foundDuplicateCount > 1)
                        {
                            return false;
                        }
                    }
                }
            }
        }
        // No same Equipment type on same monster
        foreach (NPCKeeperMonster monster in keeperMonsters)
        {
            // Pairwise check of index against each later otherIndex; with three items it tests
            // (0,1), (0,2) and (1,2).
            for (int index = 0; index < monster.Equipment.Count -1; index++)
            {
                for (int otherIndex = index + 1; otherIndex < monster.Equipment.Count; otherIndex ++)
                {
                    if (monster.Equipment[index].GetComponent<Equipment>().IsSameEquipmentType(monster.Equipment[otherIndex].GetComponent<Equipment>()))
                    {
                        return false;
                    }
                }
            }
        }


        return true;
    }

    protected void ReceiveCombatStart()
    {
        ReceivedCombatStart = true;

        if (!match.IsHost)
        {
            // The client adopts the host's seed; the host already seeded itself in WriteSeed when
            // sending.
            UnityEngine.Random.InitState(ReadSeed());
        }

        for (int i = 0; i < 3; i++)
        {
            ReceivedActiveMonsters.Add((int)m_messageReader.ReadUInt32(3));
        }

        for (int i = 0; i < 3; i++)
        {
            ReceivedBackupMonsters.Add((int)m_messageReader.ReadUInt32(3));
        }
    }

    /// <summary>
    /// Converts the sender's perspective into this client's: caster and 0-2 targets index into
    /// local PlayerMonsters or Enemies, ally targets are shifted by 3, 6 means all local player
    /// monsters and 7 means all local enemies.
    /// </summary>
    protected void ReceiveAction()
    {
        AttackData data = new AttackData();
        data.SyncHealthValues = new List<int>();
        data.Seed = ReadSeed();
        for (int i = 0; i < 6; i ++)
        {
            // The sender wrote its own team first, so the first three values belong to this
            // client's Enemies, matching the order StartAction checks them in.
            data.SyncHealthValues.Add((int)m_messageReader.ReadUInt32(16));
        }

        int castingMonsterIndex = (int)m_messageReader.ReadUInt32(2);
        data.Caster = castingMonsterIndex;
        data.Action = ReadReferenceable() as BaseAction;
        // -1 marks an ordinary action; switch messages set a 0 to 3 index instead, and StartAction
        // branches on that.
        data.SwitchMonsterIndex = -1;
        if (data.Action == null)
        {
            // An ID that does not resolve to a BaseAction leaves Action null, which
            // IsActionInRange later rejects as out of sync.
            data.TargetIndex = 6;
        }
        else if (data.Action.TargetType == ETargetType.SingleEnemy)
        {
            int targetMonsterIndex = (int)m_messageReader.ReadUInt32(2);
            data.TargetIndex = targetMonsterIndex;

            int originalMonsterIndex = (int)m_messageReader.ReadUInt32(2);
            data.OriginalTargetIndex = originalMonsterIndex;
        }
        else if(data.Action.TargetType == ETargetType.SingleAlly || data.Action.TargetType == ETargetType.DeadAlly)
        {
            int targetMonsterIndex = (int)m_messageReader.ReadUInt32(2);
            // The sender's ally is a local enemy, so index 1 becomes TargetIndex 4, which
            // StartDelayedAction maps back to Enemies[1].
            data.TargetIndex = targetMonsterIndex + 3;
        }
        else if(data.Action.TargetType == ETargetType.AllAllies)
        {
            data.TargetIndex = 7;
        }
        else if(data.Action.TargetType == ETargetType.Self)
        {
            // Self targets the caster among local enemies, so caster 2 becomes TargetIndex 5.
            data.TargetIndex = castingMonsterIndex + 3;
        }
        else
        {
            // Any remaining target type falls back to 6, the whole local player team.
            data.TargetIndex = 6;
        }

        queuedAttackData.Add(data);

        if (WaitingToReceiveAction)
        {
            StartAction();
        }
    }

    protected void ReceiveSelectedBackupMonster()
    {
        queuedBackupMonsters.Add((int)m_messageReader.ReadUInt32(2));
    }

    protected void ReceiveSelectedSwitchMonster()
    {
        AttackData data = new AttackData();
        data.Seed = ReadSeed();
        data.Caster = (int)m_messageReader.ReadUInt32(2);
        data.SwitchMonsterIndex = (int)m_messageReader.ReadUInt32(2);
        queuedAttackData.Add(data);

        if (WaitingToReceiveAction)
        {
            StartAction();
        }
    }

    /// <summary>
    /// The opponent detected the desync first; this side only records the cause, logs its state and
    /// cancels, without sending OutOfSync back.
    /// </summary>
    protected void ReceiveOutOfSync()
    {
        CancelCombatType = ECancelCombatType.WentOutOfSync;
        LogOutOfSync();
        match.CancelMatch();
    }

    protected void ReceiveForfeitBattle()
    {
        CancelCombatType = ECancelCombatType.Forfeited;
        match.CancelMatch();
    }


    protected void ReceiveEndBattle()
    {
        CombatEnded = true;
    }

    #endregion

    #region Out Of Sync Logging

    /// <summary>
    /// The host logs its own team first and the client logs its enemies first, so both logs list
    /// the host's monsters before the client's and can be read side by side.
    /// </summary>
    protected void LogOutOfSync()
    {
        Debug.Log("Game went out of sync!");

        if (match.IsHost)
        {
            LogMonsterData(CombatController.Instance.PlayerMonsters, true);
            LogMonsterData(CombatController.Instance.Enemies, false);
        }
        else
        {
            LogMonsterData(CombatController.Instance.Enemies, false);
            LogMonsterData(CombatController.Instance.PlayerMonsters, true);
        }
    }

    protected void LogMonsterData(List<Monster> monsters, bool isPlayerMonster)
    {
        foreach (Monster monster in monsters)
        {
            Debug.Log(" ------------------- " + monster.OriginalMonsterName + (isPlayerMonster ? "(Player)" : "(Opponent)") + " -------------------");
            Debug.Log("Health:" + monster.CurrentHealth + "/" + monster.MaxHealth + " Shield: " + monster.Shield + "Mana: " + monster.CurrentMana);

            string buffs = string.Empty;
            // Walks every buff type by its integer value up to BuffTypeCount and appends only
            // those present, with their stack counts.
            for (int buff = 0; buff < BuffManager.BuffTypeCount; buff++)
            {
                BuffManager.BuffType buffType = (BuffManager.BuffType)buff;
                if (monster.BuffManager.HasBuff(buffType))
                {
                    buffs += " " + buffType + "(" + monster.BuffManager.GetBuffStacks(buffType) + ")";
                }
            }
            Debug.Log("Buffs:" + buffs);

            string debuffs = string.Empty;
            for (int debuff = 0; debuff < BuffManager.DebuffTypeCount; debuff++)
            {
                BuffManager.DebuffType debuffType = (BuffManager.DebuffType)debuff;
                if (monster.BuffManager.HasDebuff(debuffType))
                {
                    debuffs += " " + debuffType + "(" + monster.BuffManager.GetDebuffStacks(debuffType) + ")";
                }
            }
            Debug.Log("Debuffs:" + debuffs);

            string passives = string.Empty;
            foreach (PassiveSkill skill in monster.SkillManager.Passives)
            {
                // Stat-boost and element-modifier passives are left out of the log.
                if (!(skill is PassiveImproveStat) && !(skill is PassiveElementModifier))
                {
                    passives += " " + skill.Name;
                }
            }
            Debug.Log("Passives:" + passives);
        }
    }

    #endregion

    #region Action Flow

    /// <summary>
    /// Returns false when no enemy could be auto-selected; otherwise it starts the turn timer and
    /// either plays a queued action now or waits for the next one to arrive.
    /// </summary>
    public bool StartMonsterTurn()
    {
        if (CombatController.Instance.AutoSelectMonster(CombatController.Instance.Enemies, !IsStartingPlayer))
        {
            CombatUIController.Instance.TurnTimer.StartMonsterTurn(false);

            if (queuedAttackData.Count > 0)
            {
                StartAction();
            }
            else
            {
                WaitingToReceiveAction = true;
            }

            return true;
        }

        return false;
    }

    public void SelectBackupEnemy()
    {
        // A pending cancel request wins over swapping in a backup, unless a popup is open.
        if (CombatController.Instance.RequestedToCancelCombat && !PopupController.Instance.IsOpen)
        {
            CombatController.Instance.CancelCombatExecute();
            return;
        }

        if (queuedBackupMonsters.Count > 0)
        {
            int backupIndex = queuedBackupMonsters[0];
            queuedBackupMonsters.RemoveAt(0);
            // Indexes are 2 bits, so 0 to 3 can arrive; anything past the backup list is treated
            // as a desync, handled like a failed action.
            if (backupIndex < 0 || backupIndex >= CombatController.Instance.BackupEnemies.Count)
            {
                SendOutOfSync();
                LogOutOfSync();
                CancelCombatType = ECancelCombatType.WentOutOfSync;
                if (GameStateManager.Instance.IsCombat())
                {
                    CombatController.Instance.CancelCombat();
                }
                return;
            }
            CombatController.Instance.MonsterEntersFromBackup(CombatController.Instance.GetFirstDeadMonster(CombatController.Instance.Enemies), CombatController.Instance.BackupEnemies[backupIndex], false, false);
        }
    }

    /// <summary>
    /// Peeks at the oldest queued action without removing it; the switch path removes it here, and
    /// the normal path leaves it for StartDelayedAction after the delay.
    /// </summary>
    protected void StartAction()
    {
        AttackData data = queuedAttackData[0];

        // Seeding happens before any validation or effects, so the replay draws from the same
        // random sequence the sender used.
        UnityEngine.Random.InitState(data.Seed);

        bool valid = IsActionInRange(data);

        if (valid && data.SwitchMonsterIndex >= 0)
        {
            WaitingToReceiveAction = false;
            // Data.Caster is passed as a slot index in Enemies, and the chosen backup replaces
            // that slot.
            CombatController.Instance.MonsterEntersFromBackup(data.Caster, CombatController.Instance.BackupEnemies[data.SwitchMonsterIndex], false, true);
            CombatUIController.Instance.TurnTimer.Close();
            queuedAttackData.RemoveAt(0);
            return;
        }

        int i = 0;
        if (valid)
        {
            foreach (Monster monster in CombatController.Instance.Enemies)
            {
                // Values arrive in sender order, so entries 0 to 2 are compared with local Enemies
                // and 3 to 5 with local PlayerMonsters; any mismatch fails the whole action.
                valid &= CheckMonsterHealth(monster, data.SyncHealthValues[i]);
                i++;
            }

            foreach (Monster monster in CombatController.Instance.PlayerMonsters)
            {
                valid &= CheckMonsterHealth(monster, data.SyncHealthValues[i]);
                i++;
            }
        }

        if(valid)
        {
            WaitingToReceiveAction = false;
            CombatController.Instance.SelectMonster(CombatController.Instance.Enemies[data.Caster]);
            
            
            // Schedules the action 0.30 seconds after the caster is selected; StartDelayedAction
            // then dequeues the same entry.
            Timer.StartTimer(gameObject, 0.30f, StartDelayedAction);
        }
        else
        {
            SendOutOfSync();
            LogOutOfSync();
            CancelCombatType = ECancelCombatType.WentOutOfSync;
            if (GameStateManager.Instance.IsCombat())
            {
                CombatController.Instance.CancelCombat();
            }
        }
    }

    /// <summary>
    /// Decodes TargetIndex: 6 targets all player monsters, 7 all enemies, 3 to 5 a single enemy,
    /// and 0 to 2 a single player monster plus its original target.
    /// </summary>
    protected void StartDelayedAction()
    {
        AttackData data = queuedAttackData[0];
        queuedAttackData.RemoveAt(0);
        ITargetable target;
        ITargetable originalTarget = null;

        Monster monster = CombatController.Instance.Enemies[data.Caster];

        if (data.TargetIndex == 6)
        {
            target = CombatController.Instance.TargetPlayerMonsters;
        }
        else if(data.TargetIndex == 7)
        {
            target = CombatController.Instance.TargetEnemies;
        }
        else if (data.TargetIndex >= 3)
        {
            target = CombatController.Instance.Enemies[data.TargetIndex - 3];
        }
        else
        {
            target = CombatController.Instance.PlayerMonsters[data.TargetIndex];
            originalTarget = CombatController.Instance.PlayerMonsters[data.OriginalTargetIndex];
        }

        monster.StartAction(data.Action, target, originalTarget);
    }

    /// <summary>
    /// Range-checks every index before StartAction uses it; the switch case returns early because
    /// switch messages carry no health values or action.
    /// </summary>
    private bool IsActionInRange(AttackData data)
    {
        List<Monster> enemies = CombatController.Instance.Enemies;
        List<Monster> players = CombatController.Instance.PlayerMonsters;
        if (data.Caster < 0 || data.Caster >= enemies.Count)
        {
            return false;
        }
        if (data.SwitchMonsterIndex >= 0)
        {
            return data.SwitchMonsterIndex < CombatController.Instance.BackupEnemies.Count;
        }
        // Requires at least one health value per monster on both sides, so with three enemies and
        // three players it needs six.
        if (data.Action == null || data.SyncHealthValues == null || data.SyncHealthValues.Count < enemies.Count + players.Count)
        {
            return false;
        }
        if (data.TargetIndex == 6 || data.TargetIndex == 7)
        {
            return true;
        }
        if (data.TargetIndex >= 3)
        {
            return data.TargetIndex - 3 < enemies.Count;
        }
        // Only single-enemy actions reach this line, so both the target and the original target
        // must index into PlayerMonsters.
        return data.TargetIndex >= 0 && data.TargetIndex < players.Count && data.OriginalTargetIndex >= 0 && data.OriginalTargetIndex < players.Count;
    }

    protected bool CheckMonsterHealth(Monster monster, int health)
    {
        if (health != monster.CurrentHealth + monster.Shield)
        {
            Debug.Log("Health out of sync: " + monster.GetName() + " - " + monster.CurrentHealth + "(" + monster.Shield + ") <-> " + health);
            return false;
        }
        return true;
    }

    #endregion

    #region Message Helpers

    /// <summary>
    /// The header is serialized first, so every message begins with the game flag and type ID that
    /// ReceivedData reads back.
    /// </summary>
    protected void InitSendMessage(EMessageType messageType)
    {
        m_messageHeader.IsGameMessage   = true;
        m_messageHeader.MessageTypeId   = (byte)messageType;

        // Clears the shared buffer and rewinds the writer, discarding any earlier message.
        m_messageData.Clear();
        m_messageWriter.Reset(m_messageData);
        m_messageHeader.Serialize(m_messageWriter);
    }

    protected void SendMessage()
    {
        IOnlineMultiplayerSessionCoordinator sessionCoordinator = match.PlatformManager.OnlineMultiplayerSessionCoordinator();
        DebugUtils.Assert(sessionCoordinator != null, "invalid session coordinator");

        // Sends reliably to every non-local session user; a failed send marks the combat as
        // disconnected and cancels the match.
        for (int index = 0; index < match.ActiveSessionUsers.Count; ++index)
        {
            IOnlineMultiplayerSessionUserId userId = match.ActiveSessionUsers[index];

            if (!userId.IsLocal)
            {
                Debug.Log("Multiplayer - Send Data - size: " + m_messageData.Count);
                bool reliable = true;
                if (!sessionCoordinator.SendData(userId, m_messageData._items, m_messageData.Count, reliable))
                {
                    match.LogMessageToDisplay("Failed to send data.", false);
                    CancelCombatType = ECancelCombatType.Disconnected;
                    match.CancelMatch();
                }                    
            }
        }
    }

    protected void InitReadMessage(byte[] receivedData, int receivedDataSize)
    {
        // The reader is given a length in bits, so a 10-byte message allows 80 bits of reads.
        m_messageReader.Reset(receivedData, (uint)(receivedDataSize * 8));
        m_messageHeader.Deserialize(m_messageReader);
    }

    protected void WriteSeed()
    {
        // Picks a value from 0 to 65535, since Random.Range with integers excludes the maximum of
        // 2^16, so it fits the 16 bits written below.
        int seed = UnityEngine.Random.Range(0, (int)Mathf.Pow(2,16));
        UnityEngine.Random.InitState(seed);
        m_messageWriter.WriteUInt32((uint)seed, 16);
    }

    protected int ReadSeed()
    {
        return (int)m_messageReader.ReadUInt32(16);
    }

    protected void WriteReferenceable(Referenceable referenceable)
    {
        // IDs are written in 12 bits, so only IDs from 0 to 4095 survive the trip.
        m_messageWriter.WriteUInt32((uint)referenceable.ID, 12);
    }

    protected Referenceable ReadReferenceable()
    {
        uint id = m_messageReader.ReadUInt32(12);
        // Looks the ID up in the world data; callers check the resulting type and treat an
        // unexpected type as invalid.
        return GameController.Instance.WorldData.GetReferenceable((int)id);
    }
    #endregion

    #region Rating
    /// <summary>
    /// Arguments of UpdateRating are cached in these fields, because the result arrives later in
    /// OnReceiveRating, which takes only the platform's values.
    /// </summary>
    protected AbstractPlatform.OnGetUserRating ratingUpdatedDelegate = null;
    protected bool cacheWin;
    protected bool cacheKeepOldDetails;
    /// <summary>
    /// Starts an asynchronous rating fetch; the stored rating is only changed inside
    /// OnReceiveRating.
    /// </summary>
    public void UpdateRating(bool win, bool keepOldDetails = false, AbstractPlatform.OnGetUserRating updateRatingDelegate = null)
    {
        ratingUpdatedDelegate = updateRatingDelegate;
        cacheWin = win;
        cacheKeepOldDetails = keepOldDetails;
        AbstractPlatform.Instance.GetUserRating(OnReceiveRating);
    }

    private void OnReceiveRating(int rating, int[] details)
    {
        // Details slots 7 and 8 hold win and loss counts; a request to keep old details with no
        // games recorded only clears the opponent-rating stat and reports the unchanged rating.
        if (cacheKeepOldDetails && details[7] == 0 && details[8] == 0)
        {
            AbstractPlatform.Instance.SetUserStat(Utils.GetUserStatName(EUserStat.OpponentRating), 0);
            if (ratingUpdatedDelegate != null)
            {
                ratingUpdatedDelegate(rating, details);
            }
            return;
        }

        // A nonzero local Rating that differs from the fetched value stops the update, and nothing
        // is stored or reported.
        if (Rating != 0 && rating != Rating)
        {
            return;
        }

        int ratingUpdated = rating;
        if (rating >= 1200)
        {
            // At or above 1200 the rating moves by the rating change computed against
            // OpponentRating but can never drop below 1200; below 1200 a separate rule is used.
            ratingUpdated = Mathf.Max(1200,rating + Utils.GetEloRatingChange(rating, OpponentRating, cacheWin));
        }
        else
        {
            ratingUpdated = Utils.GetUpdatedRatingSub1200(rating, cacheWin);
        }

        int[] ratingUpdatedDetails = details;
        //Simple update on victory or loss
        if (!cacheKeepOldDetails)
        {
            for (int i = 0; i < 6; i++)
            {
                if (i < PlayerController.Instance.Monsters.Active.Count)
                {
                    // Slots 0 to 5 store each active monster as ID plus 10000 times its shift
                    // value, so ID 42 with shift value 2 is stored as 20042; empty slots get -1.
                    ratingUpdatedDetails[i] = PlayerController.Instance.Monsters.Active[i].ID + 10000 * (int)PlayerController.Instance.Monsters.Active[i].Shift;
                }
                else
                {
                    ratingUpdatedDetails[i] = -1;
                }
            }
        }

        // Slot 6 holds the character visuals, and slots 7 and 8 add one to the win or loss count
        // for this match.
        ratingUpdatedDetails[6] = (int)PlayerController.Instance.CharacterVisuals;
        ratingUpdatedDetails[7] = ratingUpdatedDetails[7] + (cacheWin ? 1 : 0);
        ratingUpdatedDetails[8] = ratingUpdatedDetails[8] + (cacheWin ? 0 : 1);

        AbstractPlatform.Instance.SetUserStat(Utils.GetUserStatName(EUserStat.OpponentRating), 0);
        AbstractPlatform.Instance.SetUserRating(ratingUpdated, ratingUpdatedDetails);
        AbstractPlatform.Instance.StoreStats();

        if (ratingUpdatedDelegate != null )
        {
            ratingUpdatedDelegate(ratingUpdated, ratingUpdatedDetails);
        }
    }
    #endregion

    /// <summary>
    /// Holds one queued opponent move; an action has SwitchMonsterIndex -1, and a switch has a 0 to
    /// 3 index with no Action or health values.
    /// </summary>
    protected struct AttackData
    {
        /// <summary>
        /// Six health-plus-shield totals, local Enemies first and local PlayerMonsters second.
        /// </summary>
        public List<int>    SyncHealthValues;
        public int          Seed;
        public int          SwitchMonsterIndex;
        public BaseAction   Action;
        public int          Caster;
        /// <summary>
        /// Encoded target: 0 to 2 player monsters, 3 to 5 enemies, 6 all player monsters, 7 all
        /// enemies.
        /// </summary>
        public int          TargetIndex;
        public int          OriginalTargetIndex;
    }

    /// <summary>
    /// Values are sent as the header's byte type ID, so both clients need the same order;
    /// reordering entries changes the meaning of messages on the wire.
    /// </summary>
    public enum EMessageType
    {
        MonsterSetup,
        CombatStart,
        MonsterAction,
        SelectBackupMonster,
        OutOfSync,
        ForfeitBattle,
        SelectSwitchMonster,
        EndBattle,
    }

    /// <summary>
    /// Records why combat ended; it is set before CancelMatch or CancelCombat and reset to None by
    /// Cleanup.
    /// </summary>
    public enum ECancelCombatType
    {
        None,
        WentOutOfSync,
        Disconnected,
        OpponentDisconnected,
        Forfeited,
    }
}
