/*
 * Inspector-filled registry of effect prefabs, damage-number objects, character animations, fonts,
 * a filter text asset and a monster portrait collection, for other code to instantiate or read.
 * The static Instance forwards to the GameController's Prefabs field on every access, so it is
 * usable only once GameController.Instance exists, and this component itself holds no logic.
 */
using UnityEngine;
using System.Collections.Generic;

public class Prefabs : MonoBehaviour {
	public GameObject PoisonProcEffect;
	public GameObject BurnProcEffect;
	public GameObject CongealProcEffect;
	public GameObject BleedProcEffect;
	public GameObject SidekickProcEffect;
	public GameObject ShieldProc;
	public GameObject MonsterDyingEffectNormal;
	public GameObject InfinityBuffEffect;
	public GameObject ShockProcAnimElement;
	public GameObject StartCombatEffect;
	public GameObject SmokeBomb;
	public GameObject SelectionArrow;
	public GameObject DamageNormal;
	public GameObject DamageHeal;
	public GameObject DamageHealCritical;
	public GameObject DamageShield;
	public GameObject DamageMana;
	public GameObject DamageCritical;
	public GameObject Tanuki;
	public GameObject TanukiAppearEffect;

	public tk2dSpriteAnimation FemaleAnimation;
	public tk2dSpriteAnimation MaleAnimation;
	public tk2dFontData NormalFont;
	public tk2dFontData SmallFont;
	public TextMesh AsianFont;

	public List<GameObject> LevelBadgesToBeReplaced;
	public GameObject LevelBadgeToReplaceWith;

	public TextAsset FilterList;
	
	public GameObject Pager;
	public GameObject RemoveBuffVisual;
	
	public tk2dSpriteCollectionData MonsterPortraitCollection;

	public static Prefabs Instance {
		get { return GameController.Instance.Prefabs; }
	}
}
