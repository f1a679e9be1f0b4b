/*
 * Plain serializable containers for saved options, player state and per-monster state.
 * OptionsSaveGameData implements ICloneable with a field-by-field copy; the player and monster
 * classes only carry data, and the monster class starts its lists empty so new instances can be
 * filled without null checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OptionsSaveGameData : ICloneable
{
    public int CombatSpeed;
    public float VolumeBGM;
    public float VolumeSFX;

    public int ScreenMode;
    public int ResolutionWidth;
    public int ResolutionHeight;
    public int ResolutionRefreshRate;

    public int Language;

    public int ControllerGlyphPreference;
    public float AxisTreshold;

    public bool DisableScreenShake;
    public bool AlternativeBattleTheme;

    public bool ShowDodgeChance;

    public object Clone()
    {
        // Copies all thirteen fields; each is a value type, so the clone shares no state with the
        // source.
        return new OptionsSaveGameData()
        {
            CombatSpeed = CombatSpeed,
            VolumeBGM = VolumeBGM,
            VolumeSFX = VolumeSFX,
            Language = Language,
            AxisTreshold = AxisTreshold,
            DisableScreenShake = DisableScreenShake,
            ControllerGlyphPreference = ControllerGlyphPreference,
            ScreenMode = ScreenMode,
            ResolutionWidth = ResolutionWidth,
            ResolutionHeight = ResolutionHeight,
            ResolutionRefreshRate = ResolutionRefreshRate,
            AlternativeBattleTheme = AlternativeBattleTheme,
            ShowDodgeChance = ShowDodgeChance
        };
    }
}

[Serializable]
public class PlayerSaveGameData
{
    public Vector3 Position;
    public int Direction;
    public int IsInWater;
    public int Gold;
}

[Serializable]
public class MonsterSaveGameData
{
    public int ID;
    public string Name;
    public bool CustomName;
    public int Level;
    public int CurrentExp;
    public int Shift;
    public int MonsterTeamId;
    /// <summary>
    /// Initialised at construction, so a freshly created instance can take Add calls immediately.
    /// </summary>
    public List<int> Actions = new List<int>();
    public List<int> ParentActions = new List<int>();
    public List<int> Passives = new List<int>();
    public List<PassiveSkillEntry> PassivesEntries = new List<PassiveSkillEntry>();
    public Equipment Weapon;
    public Equipment Weapon2;
    public Equipment Accessorie1;
    public Equipment Accessorie2;
    public Equipment Accessorie3;
    public Equipment Accessorie4;
    public int SkillPoints;
    public List<Food> RecentMeals = new List<Food>();
    public bool UsedSkillPotion;
}
