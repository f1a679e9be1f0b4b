/*
 * Draws one slot of a skill tree tier: the icon, the level text, the outline, and the upper,
 * horizontal and lower connector bars. SkillTreeView.Init calls SetSkill for each skill. SetSkill
 * decides learnability from the prerequisite flag and the monster's level, picks connector colours
 * and z depths, and stretches the horizontal bar towards an icon in the tier above. Once the skill
 * is learned, Update re-applies the learned colour every frame. The ISelectionViewSelectable
 * methods give a selection view this slot's sprite and position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillTreeIcon : MonoBehaviour, ISelectionViewSelectable {

	public SkillTreeEntry Skill { get; set; }
	public SkillTreeView SkillTreeView { get; protected set; }
	public int Index { get; set; }
	public int IndexOfActive { get; set; }
	public bool IsLearnable { get; protected set; }
	public bool HasLowerConnector { get; protected set; }
	public bool HasLowerSkillLearned { get; protected set; }

	public tk2dSprite Icon;
	public tk2dTiledSprite UpperConnector, LowerConnector, HorizontalConnector;
	public tk2dSlicedSprite Outline;
	public tk2dTextMesh Level;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		float offset = Mathf.Sin (Time.time * 3 + Index);
		if ((Skill != null) && (Skill.Learned)) {
			Outline.color = GameDefines.GetLearnedSkillColor ();
			if (this.HasLowerSkillLearned) {
				LowerConnector.color = GameDefines.GetLearnedSkillColor ();
			}
		}
		if (UpperConnector.gameObject.activeSelf && this.IsLearnable) {
			if (Skill.Learned) {
				UpperConnector.color = GameDefines.GetLearnedSkillColor ();
				HorizontalConnector.color = GameDefines.GetLearnedSkillColor ();
			}
		}
	}

	public void SetSkill(SkillTreeView skillTreeView, SkillTreeEntry skill, int tier, bool hasLowerConnector, bool isLearnable) {
		this.SkillTreeView = skillTreeView;
		Skill = skill;
		// A tier 3 skill needs level 20, so a level 15 monster gets false here even when
		// isLearnable is true.
		IsLearnable = isLearnable && !(this.SkillTreeView.Monster.Level < this.GetRequiredLevel());
		HasLowerConnector = hasLowerConnector;
		HasLowerSkillLearned = false;
		BaseAction action = Skill.Skill as BaseAction;
		if (action != null) {
			Level.text = action.GetIconInfo ();
			Level.gameObject.SetActive (true);
		} else {
			Level.gameObject.SetActive(false);
		}
		if (tier == 0) {
			// Tier 0 is Monster Form
			LowerConnector.dimensions = new Vector2 (2, 6);
		}
		if (hasLowerConnector) {
			List<SkillTreeEntry> lowerTierSkills = this.SkillTreeView.SkillTree.GetSkillsByTier (tier + 1);
			foreach (SkillTreeEntry se in lowerTierSkills) {
				if (se.Learned) {
					this.HasLowerSkillLearned = true;
					break;
				}
			}
		}
		if (skill != null) {
			gameObject.SetActive (true);
			this.gameObject.SetActive (true);
			Icon.SetSprite (skill.Skill != null ? skill.Skill.GetIcon () : "icon_blank");
			UpdateColor ();
		}
		// Tier 0, or an empty tier above, leaves nothing to connect upwards, so both upper bars
		// are hidden.
		bool showUpperConnector = tier != 0 && this.SkillTreeView.SkillTree.GetSkillsByTier (tier - 1).Count > 0;
		UpperConnector.gameObject.SetActive (showUpperConnector);
		HorizontalConnector.gameObject.SetActive (showUpperConnector);
		LowerConnector.gameObject.SetActive (hasLowerConnector);
		// Lit only when the skill is learned and the level requirement is met; the two bars below
		// use the raw isLearnable argument and ignore the level check.
		LowerConnector.color = (Skill.Learned && this.SkillTreeView.Monster.Level >= this.GetRequiredLevel()) ? new Color (0.3f, 0.3f, 0.3f) : new Color (0.12f, 0.15f, 0.18f);
		HorizontalConnector.color = isLearnable ? new Color (0.3f, 0.3f, 0.3f) : new Color (0.12f, 0.15f, 0.18f);
		UpperConnector.color = isLearnable ? new Color (0.3f, 0.3f, 0.3f) : new Color (0.12f, 0.15f, 0.18f);
		// Learned bars get z 0.2, the others 0.25 or 0.26; the 0.001 * Index term separates
		// sibling horizontal bars, e.g. 0.203 for a learned icon with Index 3.
		if (Skill.Learned) {
			UpperConnector.transform.localPosition = Utils.VectorChangeZ (UpperConnector.transform.localPosition, 0.2f);
			HorizontalConnector.transform.localPosition = Utils.VectorChangeZ (HorizontalConnector.transform.localPosition, 0.2f + 0.001f * Index);
		} else if (isLearnable) {
			UpperConnector.transform.localPosition = Utils.VectorChangeZ (UpperConnector.transform.localPosition, 0.25f);
			HorizontalConnector.transform.localPosition = Utils.VectorChangeZ (HorizontalConnector.transform.localPosition, 0.25f + 0.001f * Index);
		} else {
			UpperConnector.transform.localPosition = Utils.VectorChangeZ (UpperConnector.transform.localPosition, 0.25f);
			HorizontalConnector.transform.localPosition = Utils.VectorChangeZ (HorizontalConnector.transform.localPosition, 0.26f + 0.001f * Index);
		}
		if (this.HasLowerSkillLearned) {
			LowerConnector.transform.localPosition = Utils.VectorChangeZ (LowerConnector.transform.localPosition, 0.2f);
		} else {
			LowerConnector.transform.localPosition = Utils.VectorChangeZ (LowerConnector.transform.localPosition, 0.25f);
		}
		if (showUpperConnector) {
			// Index 0 or 1 asks for the rightmost learned icon with a lower connector in the tier
			// above, the others ask for the leftmost; Vector3.zero comes back if there is none.
			Vector3 relatedVector = UIController.Instance.IngameMenu.Skills.GetFullSkillTreeView (this.SkillTreeView).GetByTier (tier - 1).GetRelatedIconWithConnector(Index < 2);
			// Width is the x gap plus 2, anchored on this icon's side: related x -20 and own x 20
			// give width 42, anchored MiddleRight at x 1, so the bar grows leftwards.
			HorizontalConnector.dimensions = new Vector2 (Mathf.Abs (relatedVector.x - this.transform.localPosition.x) + 2, 2);
			if (relatedVector.x < this.transform.localPosition.x) {
				HorizontalConnector.anchor = tk2dBaseSprite.Anchor.MiddleRight;
				HorizontalConnector.transform.localPosition = Utils.VectorChangeX (HorizontalConnector.transform.localPosition, 1);
			} else {
				HorizontalConnector.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
				HorizontalConnector.transform.localPosition = Utils.VectorChangeX (HorizontalConnector.transform.localPosition, -1);
			}
		}
	}

	/// <summary>
	/// Uses the owning view's Tier, not SetSkill's tier argument: tiers 2, 3 and 4 need levels 10,
	/// 20 and 30, and all others need 0.
	/// </summary>
	public int GetRequiredLevel() {
		switch (this.SkillTreeView.Tier) {
			case 0: return 0;
			case 1: return 0;
			case 2: return 10;
			case 3: return 20;
			case 4: return 30;
			default: return 0;
		}
	}

	/// <summary>
	/// The outline shows only for learned skills; learned icons are grey, learnable ones dark, and
	/// the rest dark and mostly transparent.
	/// </summary>
	public void UpdateColor() {
		this.Outline.gameObject.SetActive (this.Skill.Learned);
		if (this.Skill.Learned) {
			Icon.color = Color.gray;
			Level.color = Color.gray;
		} else if (this.IsLearnable == true) {
			Icon.color = new Color (0.25f, 0.25f, 0.25f);
			Level.color = new Color (0.25f, 0.25f, 0.25f);
		} else {
			Icon.color = new Color (0.25f, 0.25f, 0.25f, 0.15f);
			Level.color = new Color (0.25f, 0.25f, 0.30f, 0.2f);
		}
		ColorTweenOverwriter.Add (this.Icon.gameObject, false);
	}

	#region ISelectionViewSelectable implementation

	/// <summary>
	/// The selection view treats the icon sprite as this slot's bounds.
	/// </summary>
	public tk2dBaseSprite GetBoundingSprite () {
		return Icon;
	}

	public virtual Vector3 GetArrowOffset () {
		return Vector3.zero;
	}

	public Vector3 GetTargetPosition() {
		return transform.position;
	}
	#endregion
}
