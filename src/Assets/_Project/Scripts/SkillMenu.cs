/*
 * Runs the skill screen for one monster at a time: it lays out one column of five tier rows per
 * skill tree plus a small grid of base skills, moves a cursor through them by keys or mouse, and
 * spends skill points after a confirmation popup. Row views and base icons are pooled in TreeViews
 * and BaseSkills and reused for each monster, with skillTreeCount and baseSkillCount telling how
 * many are in use. Open selects the monster and starts selectDelay, after which Update picks the
 * first skill and enables input. Navigation wraps around the tiers, the trees and the base skill
 * grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillMenu : MonoBehaviour
{
    public GameObject SkillBackgroundPrefab;
    public GameObject BaseSkillPrefab;
    public GameObject SkillTreeRoot;
    public UIOpeningAnim OpeningAnim;
    public GameObject TierCaptions;
    public GameObject MonsterData;

    public tk2dSlicedSprite Header;
    public tk2dSprite Monster;
    public tk2dSpriteAnimator Animator;
    public tk2dTextMesh Level;
    public tk2dTextMesh Skillpoints;
    public tk2dSlicedSprite Background;
    public GameObject BaseSkillsContainer;
    public SkillTooltip Tooltip;
    public tk2dTextMesh Name;
    public BaseStatsView BaseStatsView;

    /// <summary>
    /// Lower bound for the background and header width; it does not spread the trees apart.
    /// </summary>
    public float MinWidth;

    public tk2dTextMesh CurrentAttack;
    public tk2dTextMesh CurrentMagic;
    public tk2dTextMesh CurrentDefense;
    public tk2dTextMesh CurrentHealth;
    public tk2dTextMesh CurrentMana;
    public tk2dTextMesh CurrentCritChance;
    public tk2dTextMesh CurrentCritDmg;
    public tk2dTextMesh CurrentManaRegen;

    private Monster monster;

    /// <summary>
    /// Groups the five tier rows of one skill tree. Tiers are numbered 0 to 4, and GetByTier
    /// returns Tier1 for any other number.
    /// </summary>
    public struct FullSkillTreeView
    {
        public SkillTreeView Tier1;
        public SkillTreeView Tier2;
        public SkillTreeView Tier3;
        public SkillTreeView Tier4;
        public SkillTreeView Tier5;

        public SkillTreeView GetByTier(int tier)
        {
            switch (tier)
            {
                case 0:
                    return Tier1;
                case 1:
                    return Tier2;
                case 2:
                    return Tier3;
                case 3:
                    return Tier4;
                case 4:
                    return Tier5;
                default:
                    return Tier1;
            }
        }

        /// <summary>
        /// Moves all five rows to one column x and keeps their y and z.
        /// </summary>
        public void SetXPos(float newPos)
        {
            for (int i = 0; i < 5; i++)
            {
                var tierView = GetByTier(i);
                var pos = tierView.transform.localPosition;
                pos.x = newPos;
                tierView.transform.localPosition = pos;
            }
        }
    }

    /// <summary>
    /// Both pools only grow. A monster with fewer trees or base skills leaves the extra entries in
    /// the list, hidden, and skillTreeCount and baseSkillCount mark how many belong to the current
    /// monster.
    /// </summary>
    private List<FullSkillTreeView> TreeViews = new List<FullSkillTreeView>();
    private List<BaseSkillIcon> BaseSkills = new List<BaseSkillIcon>();
    private int baseSkillCount;
    private int skillTreeCount;
    /// <summary>
    /// Holds either a SkillTreeIcon or a BaseSkillIcon; navigation and learning branch on which it
    /// is and cast anything that is not a tree icon to BaseSkillIcon.
    /// </summary>
    private ISelectionViewSelectable CurrentSelected;
    private SelectionView selectionView;
    private bool isSelecting;
    /// <summary>
    /// Seconds left after Open before the first skill is selected and input is enabled.
    /// </summary>
    private float selectDelay;

    private MonsterVisuals monsterVisuals;
    /// <summary>
    /// Tier last reached by vertical movement. Sideways jumps into another tree aim for this tier
    /// rather than the current one, so passing through a tree that lacks the tier does not lose the
    /// row.
    /// </summary>
    private int previousHorizontalTier;
    /// <summary>
    /// Scene position kept so each monster's placement starts from it instead of from the previous
    /// monster's position.
    /// </summary>
    private Vector3 originalMonsterPos;

    void Awake()
    {
        selectionView = gameObject.AddComponent<SelectionView>();
        selectionView.UseRecursiveColorTween = false;

        monsterVisuals = Monster.gameObject.AddComponent<MonsterVisuals>();
        originalMonsterPos = Monster.transform.localPosition;

        Tooltip.gameObject.SetActive(true);
    }

    void Start()
    {
        // The menu starts hidden; only Open shows it.
        gameObject.SetActive(false);
        selectionView.Init();
    }

    /// <summary>
    /// Picks the leftmost active tier-0 icon of the first tree that has a tier-0 skill, or of tree
    /// 0 when no tree has one.
    /// </summary>
    void SelectFirstSkill()
    {
        int firstRow = 0;
        for (int i = 0; i < TreeViews.Count; i++)
        {
            if (TreeViews[i].Tier1.SkillCount > 0)
            {
                firstRow = i;
                break;
            }
        }

        SelectSkill(TreeViews[firstRow].Tier1.GetLeftmostActiveSkill(), false);

    }

    void Update()
    {
        // The countdown runs before the input check, so the delayed first selection still happens
        // on frames where menu input is blocked.
        if (selectDelay > 0)
        {
            selectDelay -= Time.deltaTime;
            if (selectDelay <= 0)
            {
                SelectFirstSkill();
                SetSelecting(true);
            }
        }

        if (!GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.IngameMenu))
        {
            return;
        }

        // Each of these actions returns at once, so at most one runs per frame. The vertical and
        // horizontal moves below can both apply in the same frame.
        if (isSelecting)
        {
            if (InputController.Instance.GetKeyDown(EInputType.LeftMonster))
            {
                SwitchMonster(true);
                return;
            }

            if (InputController.Instance.GetKeyDown(EInputType.RightMonster))
            {
                SwitchMonster(false);
                return;
            }

            if (InputController.Instance.GetKeyDown(EInputType.Confirm))
            {
                TryToLearnSkill();
                return;
            }

            if (InputController.Instance.GetKeyDown(EInputType.Cancel))
            {
                Close();
                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel, 1f, 1f);
                return;
            }

            // After negation, dir +1 raises the tier number and moves down the screen, because
            // CreateNewSkillTreeView places tier 0 highest and tier 4 lowest.
            int vert = -InputController.Instance.GetVerticalAxisContinuous();
            if (vert != 0)
            {
                SelectSkill(GetNextSkillVertically(vert), true);

                // Only vertical moves update previousHorizontalTier; horizontal moves leave it
                // alone.
                if (CurrentSelected is SkillTreeIcon)
                    previousHorizontalTier = ((SkillTreeIcon)CurrentSelected).SkillTreeView.Tier;

                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate, 1f, 1f);
            }

            int horiz = InputController.Instance.GetHorizontalAxisContinuous();
            if (horiz != 0)
            {
                SelectSkill(GetNextSkillHorizontaly(horiz), true);
                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Tree icons use a 24x24 hit box and base skills a 20x20 one, and only active icons count.
    /// Hovering selects the tree icon under the cursor. A press marks Confirm consumed and runs
    /// TryToLearnSkill on CurrentSelected, which is the hovered icon once hovering has selected it.
    /// Over a base skill, press and hover both just select it. Each break leaves only the icon
    /// loop, so the other rows and trees are still scanned.
    /// </summary>
    public void ProcessMouseInput(bool isPress)
    {
        if (isSelecting && GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.IngameMenu))
        {
            for (int i = 0; i < skillTreeCount; i++)
            {
                var treeView = TreeViews[i];
                for (int row = 0; row < 5; row++)
                {
                    foreach (var icon in treeView.GetByTier(row).Icons)
                    {
                        if (icon.gameObject.activeSelf && Utils.IsMouseInside(icon.transform.position, new Vector2(24, 24)))
                        {
                            if (isPress)
                            {
                                InputController.Instance.GetInputEntry(EInputType.Confirm).InputConsumed = true;
                                TryToLearnSkill();
                                break;
                            }
                            else
                            {
                                if(icon != CurrentSelected)
                                {
                                    SelectSkill(icon, true);
                                    GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate, 1f, 1f);
                                }
                                break;
                            }
                        }
                    }
                }
            }

            foreach (BaseSkillIcon baseSkillIcon in BaseSkills)
            {
                if(baseSkillIcon.gameObject.activeSelf && Utils.IsMouseInside(baseSkillIcon.transform.position, new Vector2(20, 20)))
                {
                    if(baseSkillIcon != CurrentSelected)
                    {
                        SelectSkill(baseSkillIcon, true);
                        GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate, 1f, 1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks run in a fixed order and only the first failure is reported: skill not implemented,
    /// already learned, level too low, no skill points, missing prerequisite. Only after all of
    /// them pass does the confirmation popup appear, with LearnSkill as the accept callback. Base
    /// skill icons cannot be learned and only get the cancel sound.
    /// </summary>
    void TryToLearnSkill()
    {
        if(CurrentSelected is SkillTreeIcon)
        {
            var icon = (SkillTreeIcon)CurrentSelected;

            if(icon.Skill.Skill == null)
            {
                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel, 1f, 1f);
                PopupController.Instance.ShowMessage(Utils.LOCA("Can't Learn", ELoca.UI), Utils.LOCA("Skill not yet implemented", ELoca.UI));
                return;
            }

            if (icon.Skill.Learned)
            {
                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel, 1f, 1f);
                PopupController.Instance.ShowMessage(Utils.LOCA("Can't Learn", ELoca.UI), Utils.LOCA("Already learned", ELoca.UI));
                return;
            }

            if(icon.GetRequiredLevel() > monster.Level)
            {
                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel, 1f, 1f);
                PopupController.Instance.ShowMessage(Utils.LOCA("Can't Learn", ELoca.UI), string.Format(Utils.LOCA("Requires Level {0}", ELoca.UI), icon.GetRequiredLevel()));
                return;
            }

            if(monster.SkillManager.SkillPoints == 0)
            {
                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel, 1f, 1f);
                PopupController.Instance.ShowMessage(Utils.LOCA("Can't Learn", ELoca.UI), Utils.LOCA("No skillpoints left", ELoca.UI));
                return;
            }

            if(!icon.IsLearnable)
            {
                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel, 1f, 1f);
                PopupController.Instance.ShowMessage(Utils.LOCA("Can't Learn", ELoca.UI), Utils.LOCA("Didn't learn prerequisite skill", ELoca.UI));
                return;
            }

            GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuConfirm, 1f, 1f);
            PopupController.Instance.ShowRequest(Utils.LOCA("Learn Skill", ELoca.UI), string.Format(Utils.LOCA("Learn {0}?", ELoca.UI), icon.Skill.Skill.GetFullName()), LearnSkill, null, false);

        }
        else
            GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel, 1f, 1f);
    }

    /// <summary>
    /// Reads CurrentSelected at the moment the popup is accepted, so the selection must still be
    /// the tree icon that TryToLearnSkill checked.
    /// </summary>
    void LearnSkill()
    {
        var icon = (SkillTreeIcon)CurrentSelected;
        monster.SkillManager.LearnSkill(icon.Skill);
        icon.SetSkill(icon.SkillTreeView, icon.Skill, icon.SkillTreeView.Tier, icon.HasLowerConnector, true);

        // The rows directly above and below are initialised again against the monster's updated
        // skills. Tier 0 has no row above it and tier 4 has none below.
        if(icon.SkillTreeView.Tier > 0)
        {
            var view = GetFullSkillTreeView(icon.SkillTreeView).GetByTier(icon.SkillTreeView.Tier - 1);
            view.Init(monster, view.SkillTree, view.Tier, view.MaxSkills);
        }

        if (icon.SkillTreeView.Tier < 4)
        {
            var view = GetFullSkillTreeView(icon.SkillTreeView).GetByTier(icon.SkillTreeView.Tier + 1);
            view.Init(monster, view.SkillTree, view.Tier, view.MaxSkills);
        }

        UpdateSkillpoints();
        UpdateStats();
        // A passive that raises a base stat also gets that stat highlighted in BaseStatsView.
        if (icon.Skill.Skill is PassiveImproveStat)
        {
            PassiveImproveStat passive = (PassiveImproveStat)icon.Skill.Skill;

            if (passive.IsBaseStat())
            {
                BaseStatsView.HighlightLastStat(passive.Stat);
            }
        }
    }

    /// <summary>
    /// Input stays off for the first 0.3 s; Update then selects the first skill and enables
    /// selection.
    /// </summary>
    public void Open(Monster monster)
    {
        UIController.Instance.ShadeLayer.Show(gameObject);
        SelectMonster(monster);
        previousHorizontalTier = 0;

        SetSelecting(false);
        selectDelay = 0.3f;

        UpdateOpeningAnim();

        OpeningAnim.Open();
    }

    /// <summary>
    /// Rebuilds the opening animation from every pooled tree, hidden ones included. The five rows
    /// of a tree share one sound index, so the index counts trees: 0 for the first tree, 1 for the
    /// second, and so on.
    /// </summary>
    void UpdateOpeningAnim()
    {
        OpeningAnim.SubElements.Clear();
        int soundIndex = 0;
        foreach (var treeView in TreeViews)
        {
            for (int i = 0; i < 5; i++)
            {
                OpeningAnim.Add(treeView.GetByTier(i).gameObject, soundIndex);
            }

            soundIndex++;
        }
    }

    public void Close()
    {
        UIController.Instance.ShadeLayer.Hide(gameObject);

        OpeningAnim.Close();
        isSelecting = false;
        UIController.Instance.IngameMenu.ReturnFromSubmenu();
        Tooltip.Close();
        Tooltip.gameObject.SetActive(false);
        // Clearing the selection means the next Open starts with no old icon to recolor.
        CurrentSelected = null;
        monsterVisuals.Disable();
    }

    public void SelectMonster(Monster monster)
    {
        this.monster = monster;
        var skillTrees = monster.SkillManager.SkillTrees;
        skillTreeCount = skillTrees.Length;

        // Starts with 2 units for each gap between trees; each tree then adds its Tier1 width,
        // which stands for the width of the whole column.
        float totalWidth = (skillTrees.Length - 1) * 2;

        for (int i = 0; i < skillTrees.Length; i++)
        {
            SetupSkillTree(skillTrees[i], i);
            totalWidth += TreeViews[i].Tier1.TotalWidth;
        }

        SetupPositions(totalWidth);

        SetupBaseSkills();

        monsterVisuals.Init(monster, Animator, true);

        // Always offset from originalMonsterPos, so switching monsters does not stack offsets.
        Monster.transform.localPosition = Utils.GetUIMonsterPosition(originalMonsterPos, monster, 0);

        Name.text = monster.GetName();

        Level.text = Utils.LOCA("Level", ELoca.UI) + " " + monster.Level;
        UpdateSkillpoints();

        Monster.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
        Animator.Library = monster.Animator.Library;
        Animator.Play("idle");
        UpdateStats();
    }

    void UpdateStats()
    {
        BaseStatsView.DisplayBaseStats(monster);

        CurrentAttack.text = monster.CurrentStats.attack.ToString();
        CurrentMagic.text = monster.CurrentStats.magic.ToString();
        CurrentDefense.text = monster.CurrentStats.defense.ToString();
        CurrentHealth.text = monster.CurrentStats.health.ToString();
        CurrentMana.text = monster.CurrentStats.mana.ToString();

        // Fractions are shown as percentages: a critChance of 0.25 shows as 25%, and a critDamage
        // of 0.5 shows as +50%.
        CurrentCritChance.text = Mathf.RoundToInt(monster.CurrentStats.critChance * 100) + "%";
        CurrentCritDmg.text = "+" + Mathf.RoundToInt(monster.CurrentStats.critDamage * 100) + "%";
        CurrentManaRegen.text = monster.ManaRegeneration.ToString();
    }

    void UpdateSkillpoints()
    {
        Skillpoints.text = Utils.LOCA("Skillpoints", ELoca.UI) + GameDefines.GetSpaceChar() + GameDefines.FormatTextAsHighlight(monster.SkillManager.SkillPoints.ToString());
    }

    /// <summary>
    /// startPos is taken before totalWidth is raised to MinWidth, so the trees stay centred on
    /// their own width while only the frame grows. Example: trees 50 and 70 wide give totalWidth
    /// 122 and startPos -61; the first centre is -61 + 25 = -36, startPos moves to -9, and the
    /// second centre is -9 + 35 = 26, ending at 61. Pooled trees beyond the monster's count are
    /// hidden.
    /// </summary>
    private void SetupPositions(float totalWidth)
    {
        var skillTrees = monster.SkillManager.SkillTrees;
        float startPos = -totalWidth / 2;

        if (totalWidth < MinWidth)
            totalWidth = MinWidth;

        for (int i = 0; i < TreeViews.Count; ++i)
        {
            if (i < skillTrees.Length)
            {
                TreeViews[i].SetXPos(startPos + TreeViews[i].Tier1.TotalWidth / 2);
                startPos += TreeViews[i].Tier1.TotalWidth + 2;
            }
            else
            {
                for (int j = 0; j < 5; j++)
                {
                    TreeViews[i].GetByTier(j).gameObject.SetActive(false);
                }
            }
        }

        // The background is 44 units wider than the tree area and the header 38 wider; the tier
        // captions and monster data sit just left of the trees.
        Background.dimensions = new Vector2(totalWidth + 44, Background.dimensions.y);

        Header.dimensions = new Vector2(totalWidth + 38, Header.dimensions.y);

        TierCaptions.transform.localPosition = new Vector3(-totalWidth / 2 - 15, TierCaptions.transform.localPosition.y, -0.1f);
        MonsterData.transform.localPosition = new Vector3(-totalWidth / 2 + 5, MonsterData.transform.localPosition.y, -0.1f);
    }

    /// <summary>
    /// Fills the pooled icons with every base skill that is not a BaseAction, then with the shift
    /// passive if there is one, and creates a new icon only when the pool runs short.
    /// </summary>
    void SetupBaseSkills()
    {
        baseSkillCount = 0;

        for (int i = 0; i < monster.SkillManager.BaseSkills.Count; i++)
        {
            if (!(monster.SkillManager.BaseSkills[i].GetComponent<BaseSkill>() is BaseAction))
            {
                if (baseSkillCount >= BaseSkills.Count)
                {
                    GameObject skillIconObject = GameObject.Instantiate(BaseSkillPrefab);
                    BaseSkillIcon skillIcon = skillIconObject.GetComponent<BaseSkillIcon>();
                    skillIconObject.transform.SetParent(BaseSkillsContainer.transform, false);

                    BaseSkills.Add(skillIcon);
                }

                BaseSkills[baseSkillCount].SetSkill(monster.SkillManager.BaseSkills[i].GetComponent<BaseSkill>());
                baseSkillCount++;
            }
        }

        if (monster.SkillManager.GetShiftPassive() != null)
        {
            if (baseSkillCount >= BaseSkills.Count)
            {
                GameObject skillIconObject = GameObject.Instantiate(BaseSkillPrefab);
                BaseSkillIcon skillIcon = skillIconObject.GetComponent<BaseSkillIcon>();
                skillIconObject.transform.SetParent(BaseSkillsContainer.transform, false);

                BaseSkills.Add(skillIcon);
            }

            BaseSkills[baseSkillCount].SetSkill(monster.SkillManager.GetShiftPassive());
            baseSkillCount++;
        }

        // With more than two icons, slots 0 and 1 form the top row at y 10 and the rest form a
        // lower row at y -10, each centred on a 20-unit spacing. With five icons the top row sits
        // at x -10 and 10 and the lower row at -20, 0 and 20; a single icon sits at 0.
        for (int i = 0; i < baseSkillCount; i++)
        {
            if (baseSkillCount > 2)
            {
                int row = i < 2 ? 0 : 1;
                int index = row == 0 ? i : i - 2;
                int rowCount = row == 0 ? 2 : baseSkillCount - 2;

                BaseSkills[i].transform.localPosition = new Vector3((index - rowCount / 2f) * 20 + 10, 10 - row * 20, -0.1f);
            }
            else
                BaseSkills[i].transform.localPosition = new Vector3((i - baseSkillCount / 2f) * 20 + 10, 0, -0.1f);
        }

        // Pooled icons not used by this monster are hidden.
        for (int i = baseSkillCount; i < BaseSkills.Count; i++)
        {
            BaseSkills[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Creates the five row views the first time this tree index is needed and reuses the pooled
    /// ones after that. Every row receives the largest skill count of any tier of this tree as
    /// maxSkills.
    /// </summary>
    void SetupSkillTree(SkillTree skillTree, int index)
    {
        if (index >= TreeViews.Count)
        {
            FullSkillTreeView view;
            view.Tier1 = CreateNewSkillTreeView(0);
            view.Tier2 = CreateNewSkillTreeView(1);
            view.Tier3 = CreateNewSkillTreeView(2);
            view.Tier4 = CreateNewSkillTreeView(3);
            view.Tier5 = CreateNewSkillTreeView(4);

            TreeViews.Add(view);
        }

        FullSkillTreeView treeView = TreeViews[index];

        int maxSkills = skillTree.Tier1Skills.Count;
        maxSkills = Mathf.Max(maxSkills, skillTree.Tier2Skills.Count);
        maxSkills = Mathf.Max(maxSkills, skillTree.Tier3Skills.Count);
        maxSkills = Mathf.Max(maxSkills, skillTree.Tier4Skills.Count);
        maxSkills = Mathf.Max(maxSkills, skillTree.Tier5Skills.Count);

        treeView.Tier1.Init(monster, skillTree, 0, maxSkills);
        treeView.Tier2.Init(monster, skillTree, 1, maxSkills);
        treeView.Tier3.Init(monster, skillTree, 2, maxSkills);
        treeView.Tier4.Init(monster, skillTree, 3, maxSkills);
        treeView.Tier5.Init(monster, skillTree, 4, maxSkills);
    }

    SkillTreeView CreateNewSkillTreeView(int tier)
    {
        GameObject bg = GameObject.Instantiate(SkillBackgroundPrefab);
        bg.transform.SetParent(SkillTreeRoot.transform, false);

        // Rows are 30 units apart: tier 0 would be at y 45 and is lowered 3 to 42, down to tier 4
        // at -75.
        var pos = new Vector3(0, (3 - tier) * 30 - 45, -0.1f);
        if (tier == 0)
            pos.y -= 3;
        bg.transform.localPosition = pos;

        var skillTreeView = bg.GetComponent<SkillTreeView>();

        return skillTreeView;
    }

    void SelectSkill(ISelectionViewSelectable skill, bool animate)
    {
        // The old tree icon is recolored after CurrentSelected has already changed to the new one.
        var oldSelected = CurrentSelected;
        CurrentSelected = skill;
        selectionView.SetTarget(CurrentSelected, animate);
        selectionView.ResetAnim();

        if (oldSelected != null && oldSelected is SkillTreeIcon)
        {
            ((SkillTreeIcon)oldSelected).UpdateColor();
        }

        if (skill is SkillTreeIcon)
            Tooltip.Open(((SkillTreeIcon)skill).Skill.Skill, monster);
        else
            Tooltip.Open(((BaseSkillIcon)skill).Skill, monster);
    }

    void SetSelecting(bool selecting)
    {
        isSelecting = selecting;
        selectionView.SetEnabled(selecting);
    }

    /// <summary>
    /// Tier numbers wrap within the same tree. When base skills exist, going up from tier 0, going
    /// down from tier 4 or landing on an empty tier moves to the base skills; without them, empty
    /// tiers are skipped. If the icon in the same slot of the next row is inactive, slots 0 to 2
    /// fall back to the row's leftmost active icon and slots 3 and 4 to its rightmost.
    /// </summary>
    ISelectionViewSelectable GetNextSkillVertically(int dir)
    {
        if (CurrentSelected is SkillTreeIcon)
        {
            var skillTreeIcon = (SkillTreeIcon)CurrentSelected;
            int tier = skillTreeIcon.SkillTreeView.Tier;

            if (baseSkillCount > 0)
            {
                if (dir == -1 && tier == 0 || dir == 1 && tier == 4)
                {
                    return MapTreeSkillToBaseSkill(dir);
                }
            }

            tier = GetNextTier(tier, dir);

            var view = GetFullSkillTreeView(skillTreeIcon.SkillTreeView);
            var nextTreeView = view.GetByTier(tier);

            while (baseSkillCount == 0 && nextTreeView.SkillCount == 0)
            {
                tier = GetNextTier(tier, dir);
                view = GetFullSkillTreeView(skillTreeIcon.SkillTreeView);
                nextTreeView = view.GetByTier(tier);
            }

            if (nextTreeView.SkillCount == 0)
                return MapTreeSkillToBaseSkill(dir);

            if (nextTreeView.Icons[skillTreeIcon.Index].gameObject.activeSelf)
                return nextTreeView.Icons[skillTreeIcon.Index];

            if (skillTreeIcon.Index < 3)
                return nextTreeView.GetLeftmostActiveSkill();
            else
                return nextTreeView.GetRightmostActiveSkill();
        }
        else
        {
            // With more than two base skills, the top slots step down to index + 2, clamped to the
            // last icon (with five, 1 goes to 3; with three, 1 goes to 2). Lower-row slots step
            // up, and slot 4 goes to 1. Any other vertical move enters the trees: down goes to
            // tier 0 and up goes to tier 4.
            var baseSkill = ((BaseSkillIcon)CurrentSelected);
            var index = BaseSkills.IndexOf(baseSkill);

            if (baseSkillCount > 2)
            {
                if (index < 2 && dir == 1)
                {
                    return BaseSkills[Mathf.Min(baseSkillCount - 1, index + 2)];
                }
                else if (index >= 2 && dir == -1)
                {
                    if (index != 4)
                        return BaseSkills[index - 2];
                    else
                        return BaseSkills[1];
                }
            }

            return MapBaseSkillToTreeSkill(baseSkill, 0, dir == 1 ? 0 : 4);
        }
    }

    /// <summary>
    /// Wraps within 0 to 4: tier 4 + 1 gives 0 and tier 0 - 1 gives 4.
    /// </summary>
    int GetNextTier(int tier, int dir)
    {
        int next = tier + dir;

        if (next >= 5)
            next = 0;
        else if (next < 0)
            next = 4;

        return next;
    }

    /// <summary>
    /// Finds the tree that owns a row by comparing each tree's row at the same tier; an unknown row
    /// falls back to tree 0, as it also does in GetFullSkillTreeIndex.
    /// </summary>
    public FullSkillTreeView GetFullSkillTreeView(SkillTreeView view)
    {
        foreach (FullSkillTreeView fullView in TreeViews)
        {
            if (fullView.GetByTier(view.Tier) == view)
                return fullView;
        }

        return TreeViews[0];
    }

    int GetFullSkillTreeIndex(SkillTreeView view)
    {
        for (int i = 0; i < TreeViews.Count; i++)
        {
            if (TreeViews[i].GetByTier(view.Tier) == view)
                return i;
        }

        return 0;
    }

    /// <summary>
    /// Going down past tier 4 wraps to slot 0 in the top base row. Going up past tier 0 lands on
    /// slot 2 in the lower row when at least three base skills exist, and on slot 0 otherwise.
    /// </summary>
    BaseSkillIcon MapTreeSkillToBaseSkill(int dir)
    {
        if (dir == 1 || baseSkillCount < 3)
            return BaseSkills[0];
        else
            return BaseSkills[2];
    }




    /// <summary>
    /// With index 0, as it is always called here, this returns the middle slot of the first tree
    /// with skills on this tier, checking only trees before the last tree that has skills there.
    /// Example: 5 icon slots and 3 skills give middleIndex (1 + 5 - 3) / 2 = 1. If no earlier tree
    /// qualifies, it uses the leftmost active icon of the last tree with skills on that tier.
    /// </summary>
    SkillTreeIcon MapBaseSkillToTreeSkill(BaseSkillIcon icon, int index, int tier)
    {
        int iteratedSkillCount = 0;
        int iteratedTrees = 0;

        int lastSkillTreeWithSkills = 0;

        for (int i = 0; i < TreeViews.Count; i++)
        {
            if (i < skillTreeCount)
            {
                iteratedSkillCount += TreeViews[i].GetByTier(tier).SkillCount;

                if (TreeViews[i].GetByTier(tier).SkillCount > 0)
                    lastSkillTreeWithSkills = i;
            }
        }

        for (int i = 0; i < lastSkillTreeWithSkills; i++)
        {
            FullSkillTreeView currentTreeView = TreeViews[i];
            if (index < iteratedTrees + currentTreeView.GetByTier(tier).SkillCount)
            {
                int middleIndex = (1 + currentTreeView.GetByTier(tier).Icons.Count - currentTreeView.GetByTier(tier).SkillCount) / 2;
                var tierReturn = index - (iteratedTrees) + middleIndex;
                return currentTreeView.GetByTier(tier).Icons[tierReturn];
            }

            iteratedTrees += currentTreeView.GetByTier(tier).SkillCount;
        }

        return TreeViews[lastSkillTreeWithSkills].GetByTier(tier).GetLeftmostActiveSkill();
    }

    /// <summary>
    /// Within a row the cursor steps to the neighbouring slot. At slot 0 going -1, at slot 4 going
    /// +1, or when the neighbour is inactive, it jumps to the next tree with wrapping. It lands on
    /// previousHorizontalTier, or on the first lower tier that has skills, stopping at tier 4, and
    /// enters at the leftmost icon for +1 and the rightmost for -1. Example: if the memory is 2 and
    /// the next tree's tier 2 is empty, the cursor lands on tier 3, and the following jump aims for
    /// tier 2 again.
    /// </summary>
    ISelectionViewSelectable GetNextSkillHorizontaly(int dir)
    {
        if (CurrentSelected is SkillTreeIcon)
        {
            var skillTreeIcon = (SkillTreeIcon)CurrentSelected;
            var tier = skillTreeIcon.SkillTreeView.Tier;

            if ((skillTreeIcon.Index == 0 && dir == -1) ||
                (skillTreeIcon.Index == 4 && dir == 1) ||
                !skillTreeIcon.SkillTreeView.Icons[skillTreeIcon.Index + dir].gameObject.activeSelf)
            {
                tier = previousHorizontalTier;
                var index = GetFullSkillTreeIndex(skillTreeIcon.SkillTreeView);
                var newTreeView = GetNextViableSkillTreeView(index, dir, tier);

                previousHorizontalTier = tier;

                while (newTreeView.GetByTier(tier).SkillCount == 0 && tier < 4)
                {
                    tier++;
                }

                if (dir == 1)
                    return newTreeView.GetByTier(tier).GetLeftmostActiveSkill();
                else
                    return newTreeView.GetByTier(tier).GetRightmostActiveSkill();
            }
            else
            {
                return skillTreeIcon.SkillTreeView.Icons[skillTreeIcon.Index + dir];
            }
        }
        else
        {
            // Base skill moves wrap within their row, with indexes clamped to the last icon. The
            // top row swaps 0 and 1 in either direction, and the lower row cycles through 2, 3 and
            // 4. With a single base skill, slot 0 stays selected.
            var baseSkillIcon = (BaseSkillIcon)CurrentSelected;
            var index = BaseSkills.IndexOf(baseSkillIcon);

            if(index == 0)
            {
                return BaseSkills[Mathf.Min(baseSkillCount - 1, 1)];
            }
            else if(index == 1)
            {
                return BaseSkills[0];
            }
            else if(index == 2)
            {
                if (dir != -1)
                    return BaseSkills[Mathf.Min(baseSkillCount - 1, 3)];
                else
                    return BaseSkills[Mathf.Min(baseSkillCount - 1, 4)];
            }
            else if(index == 3)
            {
                if (dir != -1 && baseSkillCount >= 5)
                    return BaseSkills[Mathf.Min(baseSkillCount - 1, 4)];
                else
                    return BaseSkills[2];
            }
            else
            {
                if (dir != -1)
                    return BaseSkills[2];
                else
                    return BaseSkills[Mathf.Min(baseSkillCount - 1, 3)];
            }
        }
    }
    
    /// <summary>
    /// Wraps over the trees in use (skillTreeCount), not over the whole pool: with three trees,
    /// index 2 + 1 gives 0 and index 0 - 1 gives 2.
    /// </summary>
    SkillMenu.FullSkillTreeView GetNextViableSkillTreeView(int index, int dir, int tier)
    {
        int nextIndex = index = index + dir;
        if (nextIndex < 0)
            nextIndex = skillTreeCount - 1;
        else if(nextIndex >= skillTreeCount)
        {
            nextIndex = 0;
        }

        var nextSkillTree = TreeViews[nextIndex];

        return nextSkillTree;
    }

    /// <summary>
    /// Switches monster from outside Update, with the same selecting and input checks that Update
    /// applies.
    /// </summary>
    public void TrySwitchMonster(bool bSwitchLeft)
    {
        if (isSelecting)
        {
            if (GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.IngameMenu))
            {
                SwitchMonster(bSwitchLeft);
            }
        }
    }

    /// <summary>
    /// CurrentSelected is cleared before SelectFirstSkill, so SelectSkill has no icon from the
    /// previous layout to recolor. The cursor restarts on the first skill, the row memory resets,
    /// and the opening animation is rebuilt for the new tree count.
    /// </summary>
    void SwitchMonster(bool bSwitchLeft)
    {
        SelectMonster(PlayerController.Instance.Monsters.GetNextMonster(monster, bSwitchLeft ? -1 : 1));
        CurrentSelected = null;
        SelectFirstSkill();
        previousHorizontalTier = 0;

        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterTurn);

        UpdateOpeningAnim();

        OpeningAnim.Open(false);
    }
}
