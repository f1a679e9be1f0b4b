/*
 * Shows a monster's mana as a regular bar plus an overcharge bar for mana above MaxMana. Behind
 * these, a pulsing preview pair shows the current mana, while the front bars show what remains
 * after a previewed action's cost. SetMonster must run before UpdateMana, which reads Monster.
 */
using UnityEngine;

public class ManaBar : MonoBehaviour {
	
	[SerializeField] tk2dSlicedSprite Mana = null;
	[SerializeField] tk2dSlicedSprite Preview = null;
	[SerializeField] tk2dSlicedSprite DispensableMana = null;
	[SerializeField] tk2dSlicedSprite DispensablePreview = null;
	[SerializeField] tk2dTextMesh Text = null;
	
	public Monster Monster { get; protected set; }
	
	void Start() {
	
	}
	
	public void SetMonster(Monster monster) {
		Monster = monster;
		
		UpdateMana();
		
		//previewAni
		ColorTween.StartTween(Preview.gameObject, new Color(0.2f, 0.25f, 0.5f), new Color(0.5f, 0.4f, 0.2f), 
			0.75f, ColorTween.Type.PulseEndless);
		ColorTween.StartTween(DispensablePreview.gameObject, new Color(0.2f, 0.25f, 0.5f), new Color(0.5f, 0.4f, 0.2f), 
			0.75f, ColorTween.Type.PulseEndless);
	}
	
	public void SetSelected(bool isSelected) {
		if (isSelected) {
			Text.color = Color.gray;
			Mana.color = new Color(0.125f, 0.19f, 0.5f);
		} else {
			Text.color = new Color(0.125f, 0.125f, 0.125f);
			Mana.color = new Color(0.0625f, 0.125f, 0.3f);
		}
	}
	
	/// <summary>
	/// For example, MaxMana 100, current 130 and cost 50 give Mana 0.8, DispensableMana 0, Preview
	/// 1 and DispensablePreview 0.3.
	/// </summary>
	public void UpdateMana(BaseAction previewAction = null) {
		float regularPercent = (float)Monster.CurrentMana / Monster.MaxMana;
		float overchargedPercent = Mathf.Clamp((float)Monster.CurrentMana / Monster.MaxMana - 1, 0, 1);
		//when action is active
		float manaPercent = regularPercent;
		if (previewAction != null) {
			manaPercent = (float)(Monster.CurrentMana - previewAction.GetManaCost(Monster)) / Monster.MaxMana;
		}
		
		ScaleBar(Mathf.Clamp(manaPercent, 0, 1), Mana);
		ScaleBar(Mathf.Clamp(manaPercent - 1, 0, 1), DispensableMana);
		ScaleBar(Mathf.Clamp(regularPercent, 0, 1), Preview);
		ScaleBar(overchargedPercent, DispensablePreview);
		Text.text = Monster.CurrentMana.ToString();
	}
	
	private void ScaleBar(float percent, tk2dSlicedSprite bar) {
		Vector3 scale = bar.scale;
		scale.x = percent;
		// Every bar uses the Mana sprite's width for its minimum nonzero width of 1/dimensions.x.
		if (percent > 0 && percent < 1f / Mana.dimensions.x) {
			scale.x = 1f / Mana.dimensions.x;
		}
		bar.scale = scale;
	}
}
