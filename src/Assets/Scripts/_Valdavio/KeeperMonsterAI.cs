/*
 * Scores each skill its monster can pay for, plus the first default action, and keeps the best
 * rating for each of three turn slots: first, middle and last. KeeperMonsterAIManager reads these
 * slots when it chooses an order. The action's components pick the scoring branch, checked in the
 * order heal, damage, shield, buff, and the first match is used. The Best properties are reset on
 * every RateActions call.
 */
using UnityEngine;

public class KeeperMonsterAI : MonoBehaviour {
	
	/// <summary>
	/// A default value has a null action, a null target and a rating of 0.
	/// </summary>
	public struct RatedAction {
		public BaseAction action;
		public float Rating;
		public Monster Target;
	}
	
	public Monster Monster { get; protected set; }
	
	public RatedAction BestFirstAction { get; protected set; }
	
	public RatedAction BestMiddleAction { get; protected set; }
	
	public RatedAction BestLastAction { get; protected set; }
	
	void Awake() {
		Monster = GetComponent<Monster>();
	}
	
	public void RateActions() {
		BestFirstAction = new RatedAction();
		BestMiddleAction = new RatedAction();
		BestLastAction = new RatedAction();
		foreach (BaseAction action in Monster.SkillManager.Actions) {
			// Skills costing more mana than the monster has are skipped, but the default action
			// below is rated whatever its cost.
			if (action.GetManaCost(Monster) <= Monster.CurrentMana) {
				RateAction(action);
			}
		}
		RateAction(CombatController.Instance.DefaultActions[0].GetComponent<BaseAction>());
	}
	
	/// <summary>
	/// Builds one rating per slot. Only damage actions set the last-slot rating beyond the
	/// mana-cost term, and heal and shield actions set only the first slot.
	/// </summary>
	private void RateAction(BaseAction action) {
		RatedAction rating = new RatedAction();
		RatedAction mbPrioRating = new RatedAction();
		RatedAction lbPrioRating = new RatedAction();
		rating.action = action;
		mbPrioRating.action = action;
		lbPrioRating.action = action;
		if (action.GetComponent<ActionHeal>() != null) {
			ActionHeal heal = action.GetComponent<ActionHeal>();
			ActionRemoveDebuff rebuff = action.GetComponent<ActionRemoveDebuff>();
			ActionBuff buff = action.GetComponent<ActionBuff>();
			// (base + ScaleMagic × magic) × heal ticks × healMultiplicator; for example, (20 + 0.5
			// × 40) × 2 × 1 = 80.
			float healAmount = (heal.HealAmount + heal.ScaleMagic * Monster.CurrentStats.magic) * heal.HealTimings.Count * Monster.CurrentStats.healMultiplicator;
			//10 * necessary heal percent + 2 * number of debuffs removed + sum of buff ratings
			if (action.TargetType == ETargetType.SingleAlly) {
				float score = 0;
				foreach (Monster m in CombatController.Instance.GetAlliedMonsters(Monster)) {
					if (!m.IsDead()) {
						// Missing health, capped at the heal amount, scaled to 10 per full bar:
						// MaxHealth 200 and current 120 with a heal of 80 gives 80 × 10 / 200 = 4.
						// If no ally scores above 0, the target stays unset.
						float tempScore = Mathf.Min(m.MaxHealth - m.CurrentHealth, healAmount) * 10 / m.MaxHealth;
						if (rebuff != null) {
							tempScore += Mathf.Min(m.BuffManager.GetTotalDebuffCount(), rebuff.Count) * 2;
						}
						if (buff != null) {
							foreach (BuffManager.BuffType buffType in buff.Buffs) {
								tempScore += GetBuffRating(m, buffType);
							}
						}
						if (tempScore > score) {
							score = tempScore;
							rating.Target = m;
						}
					}
				}
				rating.Rating = score;
			} else {
				float debuffRem = 0;
				float healthSum = 0;
				foreach (Monster m in CombatController.Instance.GetAlliedMonsters(Monster)) {
					if (!m.IsDead()) {
						float diff = Mathf.Min(m.MaxHealth - m.CurrentHealth, healAmount);
						// Adds each living ally's useful heal as a fraction of its MaxHealth.
						healthSum += diff / m.MaxHealth;
						if (rebuff != null) {
							debuffRem = Mathf.Min(m.BuffManager.GetTotalDebuffCount(), rebuff.Count);
						}
					}
				}
				rating.Rating = healthSum * 10 + debuffRem * 2;
			}
		} else if (action.GetComponent<ActionDamage>() != null) {
			
			ActionDamage damage = action.GetComponent<ActionDamage>();
			ActionDebuff debuff = action.GetComponent<ActionDebuff>();
			ActionShield shield = action.GetComponent<ActionShield>();
			ActionBuff buff = action.GetComponent<ActionBuff>();
			ActionRemoveDebuff removeDebuff = action.GetComponent<ActionRemoveDebuff>();
			
			
			// Bonus for the extras the action applies to the acting monster itself, added to every
			// target's score.
			float generalRating = 0;
			if (removeDebuff != null) {
				generalRating += Mathf.Min(Monster.BuffManager.GetTotalDebuffCount(), removeDebuff.Count) * 0.2f;
			}
			if (buff != null) {
				if (buff.RandomBuffCount > 0) {
					generalRating += 0.75f *  Monster.CurrentHealth / Monster.MaxHealth;
				} else {
					generalRating += GetBuffRating(Monster, buff.Buffs[0]);
				}
			}
			
			if (action.TargetType == ETargetType.SingleEnemy) {
				float multiplicator = damage.DamageMultiplicator * damage.HitTimings.Count;
				// The acting monster's power in the action's damage type, divided by the highest
				// attack or magic power on its side.
				float powerRelation = GetPower(damage.Type == EDamageType.Physical ? Monster.CurrentStats.attack : Monster.CurrentStats.magic, Monster) / GetStrongestPowerAmongAllies();
				foreach (Monster m in CombatController.Instance.GetOppositeMonsters(Monster)) {
					if (!m.IsDead()) {
						// Hits × multiplier, scaled by the target's damage multiplier for the
						// action's element.
						float damageRating = multiplicator * m.SkillManager.GetDamageMultiplier(damage.GetElement(Monster), damage.TypeElement, EElement.NoElement);
						float debuffRating = 0;
						if (debuff != null) {
							foreach (BuffManager.DebuffType debuffType in debuff.Debuffs) {
								if (m.BuffManager.CanApplyDebuff(debuffType, Monster)) {
									// Each debuff that can land adds twice its apply chance.
									debuffRating += debuff.ApplyChance * 2;
								}
							}
						}
						// The slots weight raw damage and hit count differently. For example,
						// damageRating 2, powerRelation 0.8 and 2 hits with no extras give 2.8 for
						// the first slot, 4.2 for the middle slot and 4.8 for the last slot.
						float mbPrio = damageRating * 0.5f * powerRelation + debuffRating + generalRating + damage.HitTimings.Count;
						float sndPrio = damageRating * 2 * powerRelation + debuffRating + generalRating + damage.HitTimings.Count * 0.5f;
						float lbPrio = damageRating * 3 * powerRelation + debuffRating + generalRating;
						if (mbPrio > rating.Rating) {
							rating.Rating = mbPrio;
							rating.Target = m;
						}
						if (sndPrio > mbPrioRating.Rating) {
							mbPrioRating.Rating = sndPrio;
							mbPrioRating.Target = m;
						}
						if (lbPrio > lbPrioRating.Rating) {
							lbPrioRating.Rating = lbPrio;
							lbPrioRating.Target = m;
						}
					}
				}
			} else {
				float maxFF = 0;
				
				float multiplicator = damage.DamageMultiplicator * damage.HitTimings.Count;
				float powerRelation = GetPower(damage.Type == EDamageType.Physical ? Monster.CurrentStats.attack : Monster.CurrentStats.magic, Monster) / GetStrongestPowerAmongAllies();
				
				float debuffRating = 0;
				
				foreach (Monster m in CombatController.Instance.GetOppositeMonsters(Monster)) {
					if (!m.IsDead()) {
						// Area attacks add up the damage ratings of all living foes instead of
						// picking one.
						maxFF += multiplicator * m.SkillManager.GetDamageMultiplier(damage.GetElement(Monster), damage.TypeElement, EElement.NoElement);
						
						if (debuff != null) {
							foreach (BuffManager.DebuffType debuffType in debuff.Debuffs) {
								if (m.BuffManager.CanApplyDebuff(debuffType, Monster)) {
									debuffRating += debuff.ApplyChance * 2;
								}
							}
						}
					}
				}
				if (removeDebuff != null) {
					generalRating += Mathf.Min(Monster.BuffManager.GetTotalDebuffCount(), removeDebuff.Count) * 0.2f;
				}
				maxFF *= powerRelation;
				
				// Hit count is weighted 3, 1.5 and 0 for the first, middle and last slots.
				rating.Rating = maxFF * 0.5f + damage.HitTimings.Count * 3 + debuffRating + generalRating;
				mbPrioRating.Rating = maxFF * 2 + damage.HitTimings.Count * 1.5f + debuffRating + generalRating;
				lbPrioRating.Rating = maxFF * 3 + debuffRating + generalRating;
			}
			if (shield != null) {
				// The shield amount is capped at MaxHealth minus the current shield, then taken as
				// a fraction of MaxHealth.
				float shieldRating = Mathf.Min((shield.ShieldAmount + shield.ScaleDefense * Monster.CurrentStats.defense) 
				                               * shield.ShieldTimings.Count, Monster.MaxHealth - Monster.Shield) / Monster.MaxHealth;
				rating.Rating += shieldRating * 6;
				mbPrioRating.Rating += shieldRating * 4;
				lbPrioRating.Rating += shieldRating * 3;
			}
		} else if (action.GetComponent<ActionShield>() != null) {
			ActionShield shield = action.GetComponent<ActionShield>();
			ActionBuff buff = action.GetComponent<ActionBuff>();
			ActionDebuff debuff = action.GetComponent<ActionDebuff>();
			
			if (action.TargetType == ETargetType.SingleAlly) {
				float maxShield = (shield.ShieldAmount + shield.ScaleDefense * Monster.CurrentStats.defense) * shield.ShieldTimings.Count;
				foreach (Monster m in CombatController.Instance.GetAlliedMonsters(Monster)) {
					if (!m.IsDead()) {
						float shieldAmount = Mathf.Min(maxShield, m.MaxHealth - m.Shield);
						
						float buffRating = 0;
						if (buff != null) {
							foreach (BuffManager.BuffType buffType in buff.Buffs) {
								buffRating += GetBuffRating(m, buffType);
							}
						}
						
						// 10 per full bar of usable shield, plus the buff ratings.
						float score = shieldAmount / m.MaxHealth * 10 + buffRating;
						if (score > rating.Rating) {
							rating.Rating = score;
							rating.Target = m;
						}
					}
				}
				
			} else {
				float shieldRating = 0;
				float maxShield = (shield.ShieldAmount + shield.ScaleDefense * Monster.CurrentStats.defense) * shield.ShieldTimings.Count;
				
				float debuffRating = 0;
				
				foreach (Monster m in CombatController.Instance.GetAlliedMonsters(Monster)) {
					if (!m.IsDead()) {
						float shieldAmount = Mathf.Min(maxShield, m.MaxHealth - m.Shield);
						shieldRating += shieldAmount / m.MaxHealth;
					}
				}
				if (debuff != null) {
					// Any attached debuff adds a flat 2, whatever its content.
					debuffRating += 2;
				}
				rating.Rating = shieldRating * 10 + debuffRating;
			}
		} else if (action.GetComponent<ActionBuff>() != null) {
			ActionBuff buff = action.GetComponent<ActionBuff>();
			if (action.TargetType == ETargetType.SingleAlly) {
				float score = 0;
				foreach (Monster m in CombatController.Instance.GetAlliedMonsters(Monster)) {
					if (!m.IsDead()) {
						float tempScore = 0;
						foreach (BuffManager.BuffType buffType in buff.Buffs) {
							tempScore += GetBuffRating(m, buffType);
						}
						if (tempScore > score) {
							score = tempScore;
							rating.Target = m;
							mbPrioRating.Target = m;
						}
					}
				}
				// Single-ally buffs score ×3 for the first slot and ×2.5 for the middle slot.
				rating.Rating = score * 3;
				mbPrioRating.Rating = score * 2.5f;
			} else {
				int appliableBuffs = 0;
				float mainBuffSum = 0;
				float secBuffSum = 0;
				foreach (Monster m in CombatController.Instance.GetAlliedMonsters(Monster)) {
					if (!m.IsDead()) {
						for (int i = 0; i < buff.Buffs.Count; i++) {
							BuffManager.BuffType buffType = buff.Buffs[i];
							float buffRating = GetBuffRating(m, buffType);
							// The first listed buff counts as the main buff; the others count as
							// secondary.
							if (i == 0) {
								mainBuffSum += buffRating;
							} else {
								secBuffSum += buffRating;
							}
							if (m.BuffManager.CanApplyBuff(buffType, Monster)) {
								appliableBuffs += 1;
							}
						}
					}
				}
				// Buff and ally pairs that can still be applied, divided by 3 +
				// SecondaryBuffCount; for example, 4 pairs with 1 secondary buff gives 1.
				float canApply = (float)appliableBuffs / (3 + buff.SecondaryBuffCount);
				rating.Rating = (mainBuffSum + secBuffSum * buff.SecondaryBuffCount / 3 + canApply) * 2.5f;
				mbPrioRating.Rating = rating.Rating * 0.8f;
			}
		}
		
		// Costlier actions lose points: a cost of 50 adds 1.0, while a cost of 200 adds -0.5.
		rating.Rating += 1.5f - action.GetManaCost(Monster) / 100f;
		mbPrioRating.Rating += 1.5f - action.GetManaCost(Monster) / 100f;
		lbPrioRating.Rating += 1.5f - action.GetManaCost(Monster) / 100f;
		// Strict comparison against a starting rating of 0: earlier actions win ties, and totals
		// of 0 or less are never kept.
		if (rating.Rating > BestFirstAction.Rating) {
			BestFirstAction = rating;
		}
		if (mbPrioRating.Rating > BestMiddleAction.Rating) {
			BestMiddleAction = mbPrioRating;
		}
		if (lbPrioRating.Rating > BestLastAction.Rating) {
			BestLastAction = lbPrioRating;
		}
	}
	
	private float GetStrongestPowerAmongAllies() {
		float maxPower = 0;
		foreach (Monster monster in CombatController.Instance.GetAlliedMonsters(Monster)) {
			maxPower = Mathf.Max(maxPower, GetPower(monster.CurrentStats.magic, monster), GetPower(monster.CurrentStats.attack, monster));
		}
		return maxPower;
	}
	
	/// <summary>
	/// stat × damageMultiplicator × (1 + critChance × critDamage); for example, 50 × 1 × (1 + 0.2 ×
	/// 1.5) = 65.
	/// </summary>
	private float GetPower(float stat, Monster monster) {
		float damageMultiplyer = monster.CurrentStats.damageMultiplicator * (1 + monster.CurrentStats.critChance * monster.CurrentStats.critDamage);
		return stat * damageMultiplyer;
	}
	
	/// <summary>
	/// Returns 0 when the buff cannot be applied. Might or Sorcery drops to 0.25 when the matching
	/// stat is below 0.7 relative to the opposite stat, and the result is scaled by the fraction of
	/// health left: 0.25 × 60/100 = 0.15.
	/// </summary>
	private float GetBuffRating(Monster monster, BuffManager.BuffType buffType) {
		if (!monster.BuffManager.CanApplyBuff(buffType, Monster)) {
			return 0;
		}
		
		float val = 1;
		if (buffType == BuffManager.BuffType.Might && monster.GetTypeStatRelativeToOpposite(EDamageType.Physical) < 0.7f) {
			val = 0.25f;
		} else if (buffType == BuffManager.BuffType.Sorcery && monster.GetTypeStatRelativeToOpposite(EDamageType.Magical) < 0.7f) {
			val = 0.25f;
		}
		
		return val * monster.CurrentHealth / monster.MaxHealth;
	}
}
