using System.Collections.Generic;
using UnityEngine;

// Buff, debuff and special buff icons above a monster's health bar
public class BuffView : MonoBehaviour
{
	// a SpecialBuffView: icon and stack count
	public GameObject IconPrefab;
	// special buffs stack up in two columns from here (SpecialBuffView.UpdateVisuals)
	public GameObject SpecialBuffRoot;
	public float IconSpacing = 11f;

	protected Monster monster;
	protected List<SpecialBuffView> buffIcons = new List<SpecialBuffView>();
	protected List<SpecialBuffView> specialBuffIcons = new List<SpecialBuffView>();

	public void Init(Monster monster)
	{
		this.monster = monster;

		BuffManager buffManager = monster.BuffManager;
		buffManager.OnBuffAdded = OnBuffChanged;
		buffManager.OnBuffRemoved = OnBuffChanged;
		buffManager.OnDebuffAdded = OnDebuffChanged;
		buffManager.OnDebuffRemoved = OnDebuffChanged;
		buffManager.OnSpecialBuffsChanged = UpdateSpecialBuffIcons;
		buffManager.OnSpecialBuffRemovedVisual = OnSpecialBuffRemoved;
		buffManager.OnBuffsCleared = OnBuffsCleared;

		UpdateBuffIcons();
		UpdateSpecialBuffIcons();
	}

	public void CleanUp()
	{
		monster = null;
		HideIcons(buffIcons, 0);
		HideIcons(specialBuffIcons, 0);
	}

	protected void OnBuffChanged(BuffManager.BuffType buffType)
	{
		UpdateBuffIcons();
	}

	protected void OnDebuffChanged(BuffManager.DebuffType debuffType)
	{
		UpdateBuffIcons();
	}

	protected void OnBuffsCleared()
	{
		UpdateBuffIcons();
		UpdateSpecialBuffIcons();
	}

	protected void UpdateBuffIcons()
	{
		// the monster's events still point here after CleanUp
		if (monster == null)
		{
			return;
		}

		List<string> icons = new List<string>();
		List<int> stacks = new List<int>();
		for (int i = 0; i < BuffManager.BuffTypeCount; i++)
		{
			BuffManager.BuffType type = (BuffManager.BuffType)i;
			if (monster.BuffManager.HasBuff(type))
			{
				icons.Add(BuffManager.GetBuffIcon(type));
				stacks.Add(monster.BuffManager.GetBuffStacks(type));
			}
		}
		for (int i = 0; i < BuffManager.DebuffTypeCount; i++)
		{
			BuffManager.DebuffType type = (BuffManager.DebuffType)i;
			if (monster.BuffManager.HasDebuff(type))
			{
				icons.Add(BuffManager.GetDebuffIcon(type));
				stacks.Add(monster.BuffManager.GetDebuffStacks(type));
			}
		}

		for (int i = 0; i < icons.Count; i++)
		{
			SpecialBuffView icon = GetIcon(buffIcons, i, transform);
			icon.Icon.SetSprite(icons[i]);
			icon.Stacks.gameObject.SetActive(stacks[i] > 1);
			icon.Stacks.text = stacks[i].ToString();
			icon.transform.localPosition = new Vector3(Mathf.RoundToInt((i - (icons.Count - 1) / 2f) * IconSpacing), 0, -0.1f);
		}
		HideIcons(buffIcons, icons.Count);
	}

	protected void UpdateSpecialBuffIcons()
	{
		if (monster == null)
		{
			return;
		}

		List<SpecialBuff> specialBuffs = monster.BuffManager.SpecialBuffs;
		for (int i = 0; i < specialBuffs.Count; i++)
		{
			SpecialBuffView icon = GetIcon(specialBuffIcons, i, SpecialBuffRoot.transform);
			icon.SpecialBuff = specialBuffs[i];
			icon.UpdateVisuals(i, specialBuffs.Count);
		}
		HideIcons(specialBuffIcons, specialBuffs.Count);
	}

	protected void OnSpecialBuffRemoved(BuffManager.ESpecialBuff buff)
	{
		foreach (SpecialBuffView icon in specialBuffIcons)
		{
			if (icon.gameObject.activeSelf && icon.SpecialBuff.BuffType == buff)
			{
				AnimElement.PlayAnimElement(Prefabs.Instance.RemoveBuffVisual, icon.transform.position);
				return;
			}
		}
	}

	protected SpecialBuffView GetIcon(List<SpecialBuffView> icons, int index, Transform parent)
	{
		if (index >= icons.Count)
		{
			GameObject go = Instantiate(IconPrefab);
			go.transform.SetParent(parent, false);
			icons.Add(go.GetComponent<SpecialBuffView>());
		}
		icons[index].gameObject.SetActive(true);
		return icons[index];
	}

	protected void HideIcons(List<SpecialBuffView> icons, int firstHidden)
	{
		for (int i = firstHidden; i < icons.Count; i++)
		{
			icons[i].gameObject.SetActive(false);
		}
	}
}
