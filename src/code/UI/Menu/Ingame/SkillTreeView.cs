/*
 * Lays out one tier row of a skill tree. Init sizes the background from the maximum skill count
 * and places the pooled icons 20 units apart around the centre, hiding them all. It then hands
 * each skill of the tier to an icon chosen outward from the middle via SetSkill, which reactivates
 * that icon. The other methods let icons and menus query the row for the outermost learned icon
 * with a lower connector and for the outermost active icons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillTreeView : MonoBehaviour {

	public List<SkillTreeIcon> Icons;
	public tk2dSlicedSprite Background;

	public int Tier { get; protected set; }
	public int SkillCount { get; protected set; }
	public SkillTree SkillTree { get; protected set; }
	public int MaxSkills { get; protected set; }
	public Monster Monster { get; protected set; }

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	public float TotalWidth {
		get {
			return Background.dimensions.x;
		}
	}

	public Vector3 GetRelatedIconWithConnector(bool mostRight) {
		if (mostRight) {
			for (int i=Icons.Count - 1; i>=0; i--) {
				if ((Icons [i].Skill != null) && (Icons [i].Skill.Learned) && (Icons [i].HasLowerConnector)) {
					return Icons [i].transform.localPosition;
				}
			}
		} else {
			for (int i=0; i<Icons.Count; i++) {
				if ((Icons [i].Skill != null) && (Icons [i].Skill.Learned) && (Icons [i].HasLowerConnector)) {
					return Icons [i].transform.localPosition;
				}
			}
		}
		return Vector3.zero;
	}
		
	public void Init(Monster monster, SkillTree tree, int tier, int maxSkills) {
		this.Monster = monster;
		gameObject.SetActive (true);
		Tier = tier;
		this.SkillTree = tree;
		MaxSkills = maxSkills;
		ClearSkills ();
		Vector2 dimensions = Background.dimensions;
		// For example, maxSkills 3 gives a width of 70.
		dimensions.x = maxSkills * 20 + 10;
		if (tier == 0) {
			dimensions.y = 52;
			Background.transform.localPosition = new Vector3 (0, -15, 0);
		} else if (tier == 1) {
			Background.gameObject.SetActive (false);
		}
		Background.dimensions = dimensions;

		List<SkillTreeEntry> skills = tree.GetSkillsByTier (tier);
		SkillCount = skills.Count;
		// An even skill count shifts all slots 10 units left so the filled slots stay centred:
		// with five icons and two skills, x becomes -50, -30, -10, 10, 30, and the skills land on
		// -10 and 10.
		float shift = 10 * ((skills.Count + 1)%2);
		for (int i=0; i<Icons.Count; i++) {
			Vector3 position = Icons [i].transform.localPosition;
			position.x = (i - Icons.Count / 2) * 20 - shift;
			Icons [i].transform.localPosition = position;
			Icons [i].gameObject.SetActive (false);
			Icons [i].Index = i;
			Icons [i].IndexOfActive = i - ((Icons.Count - SkillCount + 1) / 2);
		}
		if (SkillCount > 0) {
			for (int i = 0; i < skills.Count; i++) {
				SkillTreeIcon icon = GetIconForSkill (i);

				bool isLearnable = tier == 0 ? true : tree.HasPrerequisiteSkill(skills[i].Skill, tier - 1);
				bool isUpgradeable = i == 0 ? true : tree.HasNextLevelSkill(skills[i].Skill, i, tier + 1);
				// Tier 4 and above never get a lower connector, and the first skill counts as
				// upgradeable without asking the tree.
				bool hasLowerConnector = tier < 4 && tree.GetSkillsByTier(tier + 1).Count > 0 && isUpgradeable == true;
				icon.SetSkill (this, skills [i], tier, hasLowerConnector, isLearnable);
			}
		}
	}

	private void ClearSkills() {
		for (int i=0; i<Icons.Count; i++) {
			Icons [i].Skill = null;
		}
	}

	private SkillTreeIcon GetIconForSkill(int index) {
		// Even indices go left and odd ones right, filling outward from the centre: with five
		// icons, skills 0 to 4 get slots 2, 3, 1, 4, 0.
		int direction = index % 2 * 2 - 1;
		int target = (Icons.Count / 2) + (index + 1) / 2 * direction;
		return Icons [target];
	}

	public SkillTreeIcon GetLeftmostActiveSkill() {
		for (int i=0; i<Icons.Count; i++) {
			if (Icons[i].gameObject.activeSelf) {
				return Icons[i];
			}
		}
		return null;
	}

	public SkillTreeIcon GetRightmostActiveSkill() {
		for (int i=Icons.Count - 1; i >= 0; i--) {
			if (Icons[i].gameObject.activeSelf) {
				return Icons[i];
			}
		}
		return null;
	}
}
