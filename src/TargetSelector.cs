/*
 * Lets the player pick a target for an action, or browse enemies for info, by driving a
 * SelectionView and health-bar damage previews. StartSelection or StartEnemyInfo chooses the
 * candidate list and the first target. Update handles confirm, cancel and left/right cycling from
 * the keyboard, and ProcessMouseInput handles hover and click. Confirmation goes through
 * TrySelectTarget to the combat controller. EndSelection hides the view and clears every preview.
 * IsLocked pauses all input without ending the selection.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TargetSelector : MonoBehaviour
{
	protected const int SELECTION_ARROW_COUNT = 2;

	private SelectionView selectionView;

	private ETargetType targetType;

	private CombatController combatController;

	/// <summary>
	/// Last horizontal axis value. A step happens only when the axis changes to a non-zero value,
	/// so holding a direction moves once.
	/// </summary>
	private int previousHorizontalDir;

	/// <summary>
	/// Either the enemy list or the player monster list; indices from GetNextViableTarget refer to
	/// it.
	/// </summary>
	private List<Monster> targets;

	public Monster CurrentTarget
	{
		get;
		protected set;
	}

	public BaseAction Action
	{
		get;
		protected set;
	}

	public bool IsSelecting
	{
		get;
		private set;
	}

	public bool IsEnemyInfo
	{
		get;
		private set;
	}

	public bool IsLocked
	{
		get;
		set;
	}

	private void Awake()
	{
		this.combatController = base.GetComponent<CombatController>();
		this.selectionView = base.gameObject.AddComponent<SelectionView>();
		this.selectionView.UseRecursiveColorTween = false;
	}

	private void Start()
	{
		this.selectionView.Init();
	}

	public void StartEnemyInfo()
	{
		this.targets = this.combatController.Enemies;
		this.targetType = ETargetType.SingleEnemy;
		this.IsSelecting = true;
		this.IsEnemyInfo = true;
		// GetNextViableTarget(-1, 1) returns the first living entry, index 0 unless that one is
		// dead.
		this.SelectTarget(this.targets[this.GetNextViableTarget(-1, 1)], false);
	}

	public void StartSelection(BaseAction action)
	{
		this.Action = action;
		this.targetType = action.TargetType;
		this.IsSelecting = true;
		this.IsEnemyInfo = false;
		if (this.targetType == ETargetType.SingleEnemy)
		{
			this.targets = this.combatController.Enemies;
			this.SelectTarget(this.targets[this.GetNextViableTarget(-1, 1)], false);
		}
		else if (this.targetType == ETargetType.Self)
		{
			this.targets = this.combatController.PlayerMonsters;
			// Self targets the acting monster directly; Update disables cycling for this type.
			this.SelectTarget(CombatController.Instance.CurrentMonster, false);
		}
		else if (this.targetType == ETargetType.SingleAlly)
		{
			this.targets = this.combatController.PlayerMonsters;
			this.SelectTarget(this.targets[this.GetNextViableTarget(-1, 1)], false);
		}
		else if (this.targetType == ETargetType.DeadAlly)
		{
			this.targets = this.combatController.PlayerMonsters;
			// Prefers the first dead ally. If none is dead it falls back to index 0, because
			// DeadAlly does not skip living entries.
			bool foundDeadAlly = false;
			foreach (Monster target in this.targets)
			{
				if (target.IsDead())
				{
					this.SelectTarget(target, false);
					foundDeadAlly = true;
					break;
				}
			}
			if (!foundDeadAlly)
			{
				this.SelectTarget(this.targets[this.GetNextViableTarget(-1, 1)], false);
			}
		}
		else if (this.targetType == ETargetType.AllEnemies)
		{
			// Area actions point the view at a shared proxy covering a whole side; CurrentTarget
			// is not set here.
			CombatUIController.Instance.AllSelectionProxy.SetupProxy(this.combatController.Enemies);
			this.selectionView.SetTarget(CombatUIController.Instance.AllSelectionProxy, false);
		}
		else if (this.targetType == ETargetType.AllAllies)
		{
			CombatUIController.Instance.AllSelectionProxy.SetupProxy(this.combatController.PlayerMonsters);
			this.selectionView.SetTarget(CombatUIController.Instance.AllSelectionProxy, false);
		}
	}

	public void EndSelection()
	{
		this.IsSelecting = false;
		this.selectionView.SetEnabled(false);
		UIController.Instance.CombatUI.MonsterInfo.Hide();
		this.CurrentTarget = null;
		// Clears previews on both sides, since SelectTarget may have drawn them on either. The
		// null checks skip monsters or bars that are missing.
		foreach (Monster enemy in CombatController.Instance.Enemies)
		{
			if (enemy != null && enemy.HealthBar != null)
			{
				enemy.HealthBar.ClearPreview();
			}
		}
		foreach (Monster playerMonster in CombatController.Instance.PlayerMonsters)
		{
			if (playerMonster != null && playerMonster.HealthBar != null)
			{
				playerMonster.HealthBar.ClearPreview();
			}
		}
	}

	protected void SelectTarget(Monster newTarget, bool animate = true)
	{
		this.selectionView.SetTarget(newTarget, animate);
		// An ally preview was drawn on every candidate, so all of them are cleared; an enemy
		// preview was drawn only on the target.
		if (!this.IsEnemyInfo && this.CurrentTarget != null)
		{
			if (this.CurrentTarget.BelongsToPlayer)
			{
				foreach (Monster target in this.targets)
				{
					target.HealthBar.ClearPreview();
				}
			}
			else
			{
				this.CurrentTarget.HealthBar.ClearPreview();
			}
		}
		this.CurrentTarget = newTarget;
		if (!newTarget.BelongsToPlayer)
		{
			UIController.Instance.CombatUI.MonsterInfo.ShowMonsterInfo(newTarget);
		}
		// Info mode shows monster info but draws no previews.
		if (!this.IsEnemyInfo)
		{
			if (this.CurrentTarget.BelongsToPlayer)
			{
				foreach (Monster target in this.targets)
				{
					target.PreviewAction(this.Action, newTarget);
				}
			}
			else
			{
				newTarget.PreviewAction(this.Action, null);
			}
		}
	}

	private void Update()
	{
		if (!this.IsSelecting || this.IsLocked)
		{
			return;
		}
		if (InputController.Instance.GetKeyDown(EInputType.Confirm))
		{
			if (!this.IsEnemyInfo)
			{
				this.TrySelectTarget(this.CurrentTarget);
			}
		}
		else if (InputController.Instance.GetKeyDown(EInputType.Cancel))
		{
			if (this.IsEnemyInfo)
			{
				CombatController.Instance.EndEnemyInfo();
			}
			else
			{
				GameController.Instance.Combat.CancelTargetSelection();
			}
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel, 1f, 1f);
		}
		else if (this.IsEnemyInfo || (this.Action.TargetType != ETargetType.AllEnemies && this.Action.TargetType != ETargetType.AllAllies && this.Action.TargetType != ETargetType.Self))
		{
			int horizontalDir = 0;
			if (InputController.Instance.GetHorizontalAxis() != 0)
			{
				horizontalDir = InputController.Instance.GetHorizontalAxis();
			}
			if (horizontalDir != this.previousHorizontalDir && horizontalDir != 0)
			{
				int index = this.targets.IndexOf(this.CurrentTarget);
				// Enemy lists step along the combat's Direction and ally lists against it; the
				// pressed direction then multiplies the step.
				int directionFactor = (this.targetType != ETargetType.SingleEnemy) ? (-this.combatController.Direction) : this.combatController.Direction;
				index = this.GetNextViableTarget(index, horizontalDir * directionFactor);
				this.SelectTarget(this.targets[index], true);
				GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate, 1f, 1f);
			}
			this.previousHorizontalDir = horizontalDir;
		}
	}

	private void TrySelectTarget(Monster monster)
	{
		ActionTypeRestriction typeRestriction = this.Action.GetComponent<ActionTypeRestriction>();
		ActionCounterfeit counterfeit = this.Action.GetComponent<ActionCounterfeit>();
		// Accepted when the action has no ActionTypeRestriction or it allows the monster, and when
		// the action has no ActionCounterfeit or the monster has a CurrentActionClass. Otherwise
		// only the cancel sound plays.
		if ((!(typeRestriction != null) || typeRestriction.CanTargetMonster(monster)) && (!(counterfeit != null) || !(monster.CurrentActionClass == null)))
		{
			GameController.Instance.Combat.SelectTarget(monster);
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuConfirm, 1f, 1f);
		}
		else
		{
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel, 1f, 1f);
		}
	}

	public void ProcessMouseInput(bool isPress)
	{
		if (!this.IsSelecting || this.IsLocked)
		{
			return;
		}
		if (this.targetType == ETargetType.Self)
		{
			// The click must land inside the target bounds, widened by 5 on each axis.
			if (isPress && Utils.IsMouseInside(this.CurrentTarget.GetCenterPosition(), this.CurrentTarget.GetBounds().size + new Vector2(5f, 5f)))
			{
				this.TrySelectTarget(this.CurrentTarget);
			}
		}
		else if (this.targetType == ETargetType.AllAllies || this.targetType == ETargetType.AllEnemies)
		{
			if (isPress && Utils.IsMouseInside(CombatUIController.Instance.AllSelectionProxy.GetTargetPosition(), CombatUIController.Instance.AllSelectionProxy.GetBoundingSprite().dimensions + new Vector2(5f, 5f)))
			{
				this.TrySelectTarget(this.CurrentTarget);
			}
		}
		else
		{
			foreach (Monster target in this.targets)
			{
				// Dead candidates are skipped except for DeadAlly, and the first candidate under
				// the mouse ends the loop.
				if (!target.IsDead() || this.targetType == ETargetType.DeadAlly)
				{
					if (Utils.IsMouseInside(target.GetCenterPosition(), target.GetBounds().size + new Vector2(5f, 5f)))
					{
						// A press confirms the target but is ignored in info mode. Hovering
						// without a press moves the selection and plays the navigate sound only
						// when the target changes.
						if (isPress)
						{
							if (this.IsEnemyInfo)
							{
								break;
							}
							this.TrySelectTarget(target);
							break;
						}
						else
						{
							if (target == this.CurrentTarget)
							{
								break;
							}
							this.SelectTarget(target, true);
							GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate, 1f, 1f);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Steps from currentIndex by dir, wrapping at both ends, and recurses past dead entries unless
	/// the type is DeadAlly. Example: 3 targets, index 2, dir 1 gives 3, which wraps to 0; if entry
	/// 0 is dead it tries 1.
	/// </summary>
	private int GetNextViableTarget(int currentIndex, int dir)
	{
		currentIndex += dir;
		if (currentIndex < 0)
		{
			currentIndex = this.targets.Count - 1;
		}
		if (currentIndex >= this.targets.Count)
		{
			currentIndex = 0;
		}
		if (this.targets[currentIndex].IsDead() && this.targetType != ETargetType.DeadAlly)
		{
			return this.GetNextViableTarget(currentIndex, dir);
		}
		return currentIndex;
	}
}
