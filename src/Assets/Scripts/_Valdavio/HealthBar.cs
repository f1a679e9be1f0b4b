/*
 * Draws a bar that floats over one monster and, each frame, redraws its health, shield, a pulsing
 * damage or heal preview, a delayed "damage" trail that shrinks toward the current values, and an
 * eased mana bar. Init binds the monster and sets starting widths. Update does nothing until Init
 * has run, and Cleanup unbinds the monster again. Preview values set by ShowDamagePreview or
 * ShowHealPreview stay until ClearPreview resets them, and a damage preview wins over a heal
 * preview in Update.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour {
	/// <summary>
	/// Fraction of the full bar width per second that the trailing damage layers shrink once
	/// AdjustmentDelay has passed; at 10 and 60 fps each frame removes about 0.167.
	/// </summary>
	[SerializeField] float AdjustmentSpeed = 10;
	[SerializeField] float AdjustmentDelay = 0.2f;
	[SerializeField] Vector3 Offset = new Vector3(0, 15, -40);
	
	[SerializeField] tk2dSlicedSprite ShieldBorder = null;
	[SerializeField] tk2dSlicedSprite ShieldBackground = null;
	
	[SerializeField] tk2dSlicedSprite Health = null;
	[SerializeField] tk2dSlicedSprite Shield = null;
	[SerializeField] tk2dSlicedSprite Preview = null;
	[SerializeField] tk2dSlicedSprite ShieldPreview = null;
	[SerializeField] tk2dSlicedSprite CriticalShieldPreview = null;
	[SerializeField] tk2dSlicedSprite CriticalPreview = null;
	[SerializeField] tk2dSlicedSprite Damage = null;
	[SerializeField] tk2dSlicedSprite ShieldDamage = null;
	
	[SerializeField] tk2dSlicedSprite Mana = null;
	[SerializeField] tk2dSlicedSprite DispensableMana = null;
	
	public BuffView BuffView = null;
	
	public bool IsChampion = false;
	
	public tk2dSprite WeaknessPreview = null;
	public tk2dSprite ResistancePreview = null;
	
	public GameObject DodgeIcon = null;
	public tk2dTextMesh DodgeText = null;
	
	Monster monster = null;
	/// <summary>
	/// Seconds the trail has been lagging; reset to 0 once the trail matches the current values.
	/// </summary>
	float damageAdjustmentTime = 0;
	
	int previewDamage = 0;
	int previewCritDamage = 0;
	float previewCritChance = 0;
	int previewHeal = 0;
	
	/// <summary>
	/// Shown mana as a fraction of MaxMana; it can exceed 1 and is eased toward the real value in
	/// Update.
	/// </summary>
	float currentlyDisplayedMana = 0;
	
	Vector3 originalResistPos;
	
	void Awake() {
		// Cached once so the -8 shift in ShowDamagePreview is applied to the starting spot and
		// does not build up over repeated calls.
		originalResistPos = ResistancePreview.transform.localPosition;
	}
	
	public void Init(Monster monster) {
		this.monster = monster;
		monster.HealthBar = this;
		UpdatePosition();
		// The trail layers start equal to the real values so nothing animates on the first frame.
		Health.scale = new Vector3((float)monster.CurrentHealth / monster.MaxHealth, 1, 1);
		Damage.scale = new Vector3((float)monster.CurrentHealth / monster.MaxHealth, 1, 1);
		Shield.scale = new Vector3((float)monster.Shield / monster.MaxHealth, 1, 1);
		ShieldDamage.scale = new Vector3((float)monster.Shield / monster.MaxHealth, 1, 1);
		
		BuffView.Init(monster);
		currentlyDisplayedMana = (float)monster.CurrentMana / monster.MaxMana;
		
		WeaknessPreview.gameObject.SetActive(false);
		ResistancePreview.gameObject.SetActive(false);
		DodgeIcon.SetActive(false);
	}
	
	public void Hide() {
		gameObject.SetActive(false);
		damageAdjustmentTime = 0;
		// With the trail at 0, the next Update takes its final else branch and snaps the trail to
		// the current health rather than animating.
		Damage.scale = new Vector2(0, 1);
	}
	
	public void Cleanup() {
		if (monster != null) {
			monster.HealthBar = null;
		}
		monster = null;
		gameObject.SetActive(false);
		BuffView.CleanUp();
	}
	
	public void ShowDamagePreview(int damage, int critDamage, float critChance, bool isWeak, bool isResistant, float dodgeChance) {
		previewDamage = damage;
		previewCritDamage = critDamage;
		previewCritChance = critChance;
		ResistancePreview.gameObject.SetActive(isResistant);
		WeaknessPreview.gameObject.SetActive(isWeak);
		// Both icons are placed from the resistance icon's starting position, 8 units lower
		// whenever the dodge chance is positive.
		ResistancePreview.transform.localPosition = originalResistPos + (dodgeChance > 0 ? new Vector3(0, -8, 0) : Vector3.zero);
		WeaknessPreview.transform.localPosition = originalResistPos + (dodgeChance > 0 ? new Vector3(0, -8, 0) : Vector3.zero);
		// With the option off, the dodge icon keeps its last state, which Init and ClearPreview
		// set to hidden.
		if (OptionsManager.Instance.OptionsData.ShowDodgeChance) {
			DodgeIcon.SetActive(dodgeChance > 0);
			// For example, 0.237 becomes "24%".
			DodgeText.text = Mathf.RoundToInt(dodgeChance * 100) + "%";
		}
	}
	
	public void ShowHealPreview(int heal) {
		previewHeal = heal;
	}
	
	public void ClearPreview() {
		previewDamage = 0;
		previewCritDamage = 0;
		previewCritChance = 0;
		previewHeal = 0;
		ResistancePreview.gameObject.SetActive(false);
		WeaknessPreview.gameObject.SetActive(false);
		DodgeIcon.SetActive(false);
	}
	
	protected void Update() {
		
		if (monster == null) {
			return;
		}
		
		//Update Health
		float percent = (float)monster.CurrentHealth / monster.MaxHealth;
		float shieldPercent = (float)monster.Shield / monster.MaxHealth;
		// Any nonzero fraction is widened to at least 1/dimensions.x; with a width of 100, a
		// shield of 0.004 is drawn as 0.01.
		if (shieldPercent > 0 && shieldPercent < 1f / Shield.dimensions.x) {
			shieldPercent = 1f / Shield.dimensions.x;
		}
		Vector3 scale = Health.scale;
		scale.x = percent;
		if (percent > 0 && percent < 1f / Health.dimensions.x) {
			scale.x = 1f / Health.dimensions.x;
		}
		// The shield absorbs first. For example, MaxHealth 200, health 150, shield 20, damage 50
		// and crit 80 give percent 0.75 and shield 0.1. The normal hit leaves 0.6
		// (CriticalPreview) and the crit leaves 0.45 (Health), while the shield drops to 0 in both
		// cases.
		if (previewDamage > 0) {
			float previewPercent = (float)previewDamage / monster.MaxHealth;
			float previewShield = Mathf.Min(shieldPercent, previewPercent);
			previewPercent -= previewShield;
			if (previewPercent > 0 && previewPercent < 1f / Preview.dimensions.x) {
				previewPercent = 1f / Preview.dimensions.x;
			}
			
			Preview.scale = Utils.VectorChangeX(scale, percent);
			// Pulses the green channel by up to ±0.12.
			float sin = Mathf.Sin(Time.time * 10) * 0.12f;
			Preview.color = new Color(0.5f, 0.2f + sin, 0);
			
			ShieldPreview.scale = Utils.VectorChangeX(scale, shieldPercent);
			
			float healthAfterPreview = Mathf.Max(0, percent - previewPercent);
			if (healthAfterPreview > 0 && healthAfterPreview < 1f / Health.dimensions.x) {
				healthAfterPreview = 1f / Health.dimensions.x;
			}
			
			float critPercent = (float)previewCritDamage / monster.MaxHealth;
			float critShield = Mathf.Min(shieldPercent, critPercent);
			critPercent -= critShield;
			if (critPercent > 0 && critPercent < 1f / CriticalPreview.dimensions.x) {
				critPercent = 1f / Preview.dimensions.x;
			}
			CriticalPreview.scale = Utils.VectorChangeX(scale, healthAfterPreview);
			// A crit chance of 0.5 or more gives the full pulse; critPreviewAlpha then swings
			// between 1 - critSin and 1, and stays at 1 when the crit chance is 0.
			float critSin = Mathf.Clamp01(previewCritChance * 2);
			float critPreviewAlpha = 1 - (1 - (Mathf.Sin(Time.time * 10 / 3) * 0.5f + 0.5f)) * critSin;
			CriticalPreview.color = new Color(0.5f, 0.3f + 0.2f * critPreviewAlpha, 0.2f + 0.3f * critPreviewAlpha);
			CriticalShieldPreview.color = Color.Lerp(ShieldPreview.color, Shield.color, critPreviewAlpha);
			CriticalShieldPreview.scale = Utils.VectorChangeX(scale, shieldPercent - previewShield);
			healthAfterPreview = Mathf.Max(0, percent - critPercent);
			if (healthAfterPreview > 0 && healthAfterPreview < 1f / Health.dimensions.x) {
				healthAfterPreview = 1f / Health.dimensions.x;
			}
			Health.scale = new Vector3(healthAfterPreview, 1, 1);
			Shield.scale = Utils.VectorChangeX(Shield.scale, shieldPercent - critShield);
		} else if (previewHeal > 0) {
			// The heal is capped at full health: 0.75 plus a heal of 0.4 draws 1.
			float healthAfterPreview = Mathf.Clamp01(percent + (float)previewHeal / monster.MaxHealth);
			Preview.scale = new Vector3(healthAfterPreview, 1, 1);
			float sin = Mathf.Sin(Time.time * 10) * 0.12f;
			Preview.color = new Color(0.3f + sin * 0.3f, 0.4f + sin * 0.3f, 0);
			Health.scale = scale;
			ShieldPreview.scale = Vector3.zero;
			CriticalPreview.scale = Vector3.zero;
			CriticalShieldPreview.scale = Vector3.zero;
			Shield.scale = Utils.VectorChangeX(Shield.scale, shieldPercent);
		} else {
			Preview.scale = Vector3.zero;
			Health.scale = scale;
			ShieldPreview.scale = Vector3.zero;
			CriticalPreview.scale = Vector3.zero;
			CriticalShieldPreview.scale = Vector3.zero;
			Shield.scale = Utils.VectorChangeX(Shield.scale, shieldPercent);
		}
		
		// The shield trail shrinks first, and the health trail waits until it catches up. The
		// timer is not reset between the two phases, so the health trail starts moving at once.
		// When the values rise instead, the else branch snaps both trails to them.
		float dmgShieldScale = ShieldDamage.scale.x;
		float dmgScale = Damage.scale.x;
		if (shieldPercent < dmgShieldScale) {
			damageAdjustmentTime += Time.deltaTime;
			if (damageAdjustmentTime > AdjustmentDelay) {
				dmgShieldScale = Mathf.Max(shieldPercent, dmgShieldScale - AdjustmentSpeed * Time.deltaTime);
			}
		} else if (percent < dmgScale) {
			damageAdjustmentTime += Time.deltaTime;
			if (damageAdjustmentTime > AdjustmentDelay) {
				dmgScale = Mathf.Max(percent, dmgScale - AdjustmentSpeed * Time.deltaTime);
			}
		} else {
			dmgShieldScale = shieldPercent;
			dmgScale = percent;
			damageAdjustmentTime = 0;
		}
		scale.x = dmgScale;
		if (dmgScale > 0 && dmgScale < 1f / Damage.dimensions.x) {
			scale.x = 1f / Damage.dimensions.x;
		}
		Damage.scale = scale;
		ShieldDamage.scale = Utils.VectorChangeX(ShieldDamage.scale, dmgShieldScale);
		
		// The shield frame stays visible while either the shield or its trail is nonzero, and the
		// buff row moves up 2 units to fit it.
		bool usesShield = shieldPercent > 0 || dmgShieldScale > 0;
		
		ShieldBorder.gameObject.SetActive(usesShield);
		ShieldBackground.gameObject.SetActive(usesShield);
		
		BuffView.transform.localPosition = new Vector3(0, usesShield ? 2 : 0, 0);
		
		// Moves at most 0.5 of MaxMana per second toward the real value without overshooting, so
		// going from 0.2 to 0.8 takes 1.2 s.
		if ((float)monster.CurrentMana / monster.MaxMana != currentlyDisplayedMana) {
			currentlyDisplayedMana += Mathf.Min(Mathf.Abs((float)monster.CurrentMana / monster.MaxMana - currentlyDisplayedMana), 0.5f * Time.deltaTime) 
				* Mathf.Sign((float)monster.CurrentMana / monster.MaxMana - currentlyDisplayedMana);
		}
		
		// Mana above MaxMana spills into the second bar: 1.3 draws Mana at 1 and DispensableMana
		// at 0.3.
		Mana.scale = new Vector3(Mathf.Min(1, currentlyDisplayedMana), 1, 1);
		DispensableMana.scale = new Vector3(Mathf.Max(0, currentlyDisplayedMana - 1), 1, 1);
		
		UpdatePosition();
	}
	
	private void UpdatePosition() {
		Vector3 pos = monster.transform.position;
		pos += Offset;
		// Lifts the bar by the rounded sprite height times (0.5 + CenterOffset.y) plus the arrow
		// offset; a height of 40 with a center offset of 0 adds 20.
		pos.y += Mathf.RoundToInt(monster.Sprite.GetUntrimmedBounds().size.y * (0.5f + monster.CenterOffset.y)) + monster.TargetArrowOffest.y;
		if (IsChampion && CombatController.Instance.Enemies.Count > 1) {
			pos.y += 12;
		}
		transform.position = pos;
	}
}
