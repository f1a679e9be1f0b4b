/*
 * Displays a tooltip panel for a skill: it slides up into place, fills in the icon, name,
 * description and subtitle, and feeds the skill's buffs and debuffs to the shared buff info
 * overlay. Awake records the resting position and the description's wrap width, and Open and Close
 * both rely on them. Start deactivates the object, and Open switches it back on. Passing a null
 * skill to Open closes the panel instead.
 */
using UnityEngine;

public class SkillTooltip : MonoBehaviour
{
    public tk2dSlicedSprite Root;
    public tk2dSprite Icon;
    public tk2dTextMesh Name;
    public tk2dTextMesh Description;
    public tk2dTextMesh SubTitle;

    /// <summary>
    /// These two values are applied only when the description still exceeds two lines after its
    /// newlines are merged.
    /// </summary>
    public int ContentOffsetOnMax;
    public int WordWrapIncreaseOnMax;

    public GameObject ContentRoot;

    /// <summary>
    /// This is the resting local position. The hidden position lies one Root height below it.
    /// </summary>
    private Vector3 originPos;
    /// <summary>
    /// Tracks whether the panel is shown, so repeated Open calls skip the slide-in and Close only
    /// slides out once.
    /// </summary>
    private bool isVisible;
    private int originalWordWrapWidth;

    public void Open(BaseSkill skill, Monster monster)
    {
        if (skill == null)
        {
            this.Close();
            return;
        }

        this.gameObject.SetActive(true);

        // The slide starts from one Root height below the rest position, so the panel appears to
        // rise into view.
        if (!isVisible)
        {
            Vector3 fromPos = this.originPos;
            fromPos.y -= Root.dimensions.y;

            PositionTween.StartTween(this.gameObject, fromPos, this.originPos, 0.1f, PositionTween.Type.Linear, 0f);
        }
        this.isVisible = true;

        this.Icon.SetSprite(skill.GetIcon());
        if (skill is BaseAction)
        {
            this.Name.text = ((BaseAction)skill).GetFullName();
        }
        else
        {
            this.Name.text = skill.GetName();
        }

        string tooltip = skill.GetTooltip(monster);

        // Resetting the wrap width and offset on every call stops a widened layout from a previous
        // long tooltip carrying over to a short one.
        Description.wordWrapWidth = originalWordWrapWidth;
        ContentRoot.transform.localPosition = Vector3.zero;
        bool shifted = false;
        // For example, a three-line tooltip first has its line breaks joined with " - ". If it
        // still measures taller than two lines, the content shifts left by ContentOffsetOnMax and
        // the wrap widens by WordWrapIncreaseOnMax.
        if (Description.GetEstimatedMeshBoundsForString(tooltip).size.y > Description.font.lineHeight * 2.0f)
        {
            tooltip = tooltip.Replace("\n", " - ");
            if (Description.GetEstimatedMeshBoundsForString(tooltip).size.y > Description.font.lineHeight * 2.0f)
            {
                ContentRoot.transform.localPosition = new Vector3(-ContentOffsetOnMax, 0, 0);
                Description.wordWrapWidth = originalWordWrapWidth + WordWrapIncreaseOnMax;
                shifted = true;
            }
        }
        Description.text = tooltip;

        // Any skill that is not a PassiveSkill is cast to BaseAction for its default-action flag
        // or mana cost.
        if (skill is PassiveSkill)
            this.SubTitle.text = GameDefines.FormatTextAsInfo(Utils.LOCA("Passive", ELoca.UI), false);
        else
        {
            BaseAction activeSkill = (BaseAction)skill;
            if (activeSkill.IsDefaultAction)
                this.SubTitle.text = Utils.LOCA("Default Action", ELoca.UI);
            else
            {
                int mana = activeSkill.GetManaCost(monster);
                this.SubTitle.text = Utils.LOCA("Mana", ELoca.UI) + ": " + GameDefines.FormatTextAsInfo(mana.ToString(), false);
            }
        }

        ActionBuff buff = skill.GetComponent<ActionBuff>();
        ActionDebuff debuff = skill.GetComponent<ActionDebuff>();
        ActionDebuffOnHit debufOnHit = skill.GetComponent<ActionDebuffOnHit>();
        ActionSpecialBuff specialBuff = skill.GetComponent<ActionSpecialBuff>();
        ActionDamage damage = skill.GetComponent<ActionDamage>();
        PassiveSkill passive = skill as PassiveSkill;

        bool infoAvailable = false;

        // The overlay is cleared before any entries are added for this skill.
        UIController.Instance.BuffInfoOverlay.ClearSkills();

        if (buff != null && buff.Buffs.Count > 0)
        {
            // Each overlay call receives !shifted, which is false whenever the content was moved
            // for a long description.
            UIController.Instance.BuffInfoOverlay.SetInfoAvailable(buff.Buffs, !shifted);
            infoAvailable = true;
        }
        // A plain debuff component takes precedence. The on-hit debuffs are shown only when it is
        // absent.
        if (debuff != null)
        {
            UIController.Instance.BuffInfoOverlay.SetInfoAvailable(debuff.Debuffs, !shifted);
            infoAvailable = true;
        }
        else if (debufOnHit != null)
        {
            UIController.Instance.BuffInfoOverlay.SetInfoAvailable(debufOnHit.GetOverlayDebuffs(), !shifted);
            infoAvailable = true;
        }
        if (specialBuff != null)
        {
            // A fresh special buff is created just for display, and a power-focus buff takes its
            // damage bonus from the component's Variable.
            SpecialBuff newBuff = BuffManager.CreateSpecialBuff(specialBuff.Buff);
            if (newBuff is PowerFocusBuff)
                ((PowerFocusBuff)newBuff).DamageBonus = specialBuff.Variable;
            UIController.Instance.BuffInfoOverlay.SetInfoAvailable(newBuff, !shifted);
            infoAvailable = true;
        }
        if (damage != null && damage.TriggersBleed)
        {
            UIController.Instance.BuffInfoOverlay.SetInfoAvailable(BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Bleed), !shifted);
            infoAvailable = true;
        }
        if (passive != null)
        {
            System.Collections.Generic.List<BuffManager.DebuffType> debuffs = passive.GetOverlayDebuffs();
            if (debuffs != null)
            {
                UIController.Instance.BuffInfoOverlay.SetInfoAvailable(debuffs, !shifted);
                infoAvailable = true;
            }

            System.Collections.Generic.List<BuffManager.BuffType> buffs = passive.GetOverlayBuffs();
            if (buffs != null)
            {
                UIController.Instance.BuffInfoOverlay.SetInfoAvailable(buffs, !shifted);
                infoAvailable = true;
            }

            // This call reads monster.BuffManager, so passive skills need a non-null monster.
            SpecialBuff specBuff = passive.GetOverlaySpecialBuff(monster.BuffManager);
            if (specBuff != null)
            {
                UIController.Instance.BuffInfoOverlay.SetInfoAvailable(specBuff, !shifted);
                infoAvailable = true;
            }
        }

        // When nothing was reported, the overlay is marked unavailable.
        if (!infoAvailable)
            UIController.Instance.BuffInfoOverlay.SetUnavailable();
    }

    public void Close()
    {
        // Nothing happens when the panel is already hidden. Otherwise it slides one Root height
        // downward, mirroring Open.
        if (this.isVisible)
        {
            Vector3 to = this.originPos;
            to.y -= Root.dimensions.y;

            PositionTween.StartTween(this.gameObject, this.originPos, to, 0.1f, PositionTween.Type.Linear, 0f);
            this.isVisible = false;

            UIController.Instance.BuffInfoOverlay.SetUnavailable();
        }
    }

    void Awake()
    {
        // These values are captured here, before Start deactivates the object.
        this.originPos = gameObject.transform.localPosition;
        originalWordWrapWidth = Description.wordWrapWidth;
    }

    void Start()
    {
        this.gameObject.SetActive(false);
    }
}
