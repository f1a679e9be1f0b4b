/*
 * Runs a 30-second countdown, in online battles only, for each turn and for monster selection. For
 * turns it slides a banner with round, turn and timer text in from the acting side. In the last
 * ten seconds it ticks once per second, and the number blinks and turns red below 11. When time
 * runs out, a monster selection is completed through the start menu's TurnTimerRunOut. On the
 * player's turn, the current target is confirmed, or the default attack is used on a random living
 * enemy. Close slides the banner out and hides the selection timer text.
 */
using System;
using UnityEngine;

public class TurnTimer : MonoBehaviour
{
	public float Timer { get; protected set; }

	public bool IsOpen { get; protected set; }

	public bool IsMonsterMenuOpen { get; protected set; }

	private void Start()
	{
		base.gameObject.SetActive(false);
		this.Root.SetActive(false);
		// The scene layout gives the banner's final position once; later turns only mirror its x.
		this.endPos = this.Root.transform.localPosition;
	}

	public void StartMonsterTurn(bool isPlayerTurn)
	{
		if (!CombatController.Instance.CurrentEncounter.IsOnlineBattle)
		{
			return;
		}
		this.IsOpen = true;
		base.gameObject.SetActive(true);
		this.Root.SetActive(true);
		// The player's banner sits on the left (negative x) and the opponent's on the right; it
		// slides in from 130 units further out.
		this.endPos = Utils.VectorChangeX(this.endPos, Mathf.Abs(this.endPos.x) * ((!isPlayerTurn) ? 1f : -1f));
		this.startPos = this.endPos + new Vector3((float)((!isPlayerTurn) ? 130 : -130), 0f, 0f);
		PositionTween.StartTween(this.Root, this.startPos, this.endPos, 0.2f, PositionTween.Type.Decelerated, 0f);
		// Starting at 30.99 makes the display begin at 30, and time counts as run out once the
		// value drops below 0.
		this.Timer = 30.99f;
		this.timerSfxCount = 10;
		this.RoundText.transform.localPosition = Utils.VectorChangeX(this.RoundText.transform.localPosition, Mathf.Abs(this.RoundText.transform.localPosition.x) * ((!isPlayerTurn) ? 1f : -1f));
		this.RoundText.anchor = ((!isPlayerTurn) ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft);
		this.RoundText.text = ((!isPlayerTurn) ? string.Format(Utils.LOCA("Opponent Round {0}", ELoca.UI), CombatController.Instance.TurnCount + 1) : string.Format(Utils.LOCA("Player Round {0}", ELoca.UI), CombatController.Instance.TurnCount + 1));
		this.TurnText.transform.localPosition = Utils.VectorChangeX(this.TurnText.transform.localPosition, Mathf.Abs(this.TurnText.transform.localPosition.x) * ((!isPlayerTurn) ? 1f : -1f));
		this.TurnText.anchor = ((!isPlayerTurn) ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft);
		// In round 0 the starting side gets 2 actions and every other turn gets 3, so the label
		// reads e.g. "Turn 1/2".
		this.TurnText.text = string.Format(Utils.LOCA("Turn {0}/{1}", ELoca.UI), CombatController.Instance.GetMonsterActedCount() + 1, (CombatController.Instance.TurnCount != 0 || isPlayerTurn != CombatController.Instance.IsStartingPlayer()) ? 3 : 2);
		this.TimerText.transform.localPosition = Utils.VectorChangeX(this.TimerText.transform.localPosition, Mathf.Abs(this.TimerText.transform.localPosition.x) * ((!isPlayerTurn) ? -1f : 1f));
		this.TimerText.anchor = ((!isPlayerTurn) ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight);
		this.UpdateTimer(this.TimerText);
		this.UpdateTimer(this.MonsterMenuTimerText);
	}

	public void StartMonsterSelection()
	{
		if (CombatController.Instance.CurrentEncounter.IsOnlineBattle)
		{
			base.gameObject.SetActive(true);
			this.IsMonsterMenuOpen = true;
			this.Timer = 30.99f;
			this.timerSfxCount = 10;
			this.UpdateTimer(this.TimerText);
			this.UpdateTimer(this.MonsterMenuTimerText);
			this.SetTurnTimerVisible(true);
		}
	}

	public void SetTurnTimerVisible(bool isVisible)
	{
		if (CombatController.Instance.CurrentEncounter.IsOnlineBattle)
		{
			this.MonsterMenuTimerText.gameObject.SetActive(isVisible);
		}
	}

	private void UpdateTimer(tk2dTextMesh timerText)
	{
		timerText.text = Mathf.Max(0, (int)this.Timer).ToString();
		// Timer×2 is odd in the upper half of each second, e.g. 5.7 gives 11, so the text blinks
		// colored/gray each second and stays colored once negative.
		if ((int)(this.Timer * 2f) % 2 == 1 || this.Timer < 0f)
		{
			if (this.Timer < 11f)
			{
				timerText.color = new Color(0.4f, 0.1f, 0f);
			}
			else
			{
				timerText.color = new Color(0.5f, 0.35f, 0f);
			}
		}
		else
		{
			timerText.color = new Color(0.5f, 0.5f, 0.5f);
		}
	}

	private void Update()
	{
		if (this.IsOpen || this.IsMonsterMenuOpen)
		{
			this.Timer -= Time.deltaTime;
			// The count starts at 10, so a tick plays as the whole seconds reach 10, 9, … 0:
			// eleven ticks, then it stops at −1.
			if ((int)this.Timer <= this.timerSfxCount && this.timerSfxCount >= 0)
			{
				SFXController.Instance.PlaySFX(this.TimerSFX, 1f, 1f);
				this.timerSfxCount--;
			}
			this.UpdateTimer(this.TimerText);
			this.UpdateTimer(this.MonsterMenuTimerText);
			if (this.Timer < 0f && this.IsMonsterMenuOpen)
			{
				CombatUIController.Instance.StartMenu.TurnTimerRunOut();
				this.Close();
			}
			else if (this.Timer < 0f && CombatController.Instance.IsPlayerTurn)
			{
				if (CombatController.Instance.TargetSelector.IsSelecting && !CombatController.Instance.TargetSelector.IsEnemyInfo)
				{
					CombatController.Instance.SelectTarget(CombatController.Instance.TargetSelector.CurrentTarget);
				}
				else
				{
					// Uses the monster's default-attack replacement if it has one, otherwise the
					// first default action. The target is the living enemy with the highest random
					// roll, so each living enemy is equally likely.
					GameObject gameObject = CombatController.Instance.CurrentMonster.SkillManager.GetDefaultAttackReplacement();
					if (gameObject == null)
					{
						gameObject = GameController.Instance.Combat.DefaultActions[0];
					}
					Monster monster = null;
					float highestRoll = -1f;
					foreach (Monster enemy in CombatController.Instance.Enemies)
					{
						if (!enemy.IsDead())
						{
							float roll = UnityEngine.Random.Range(0f, 1f);
							if (roll > highestRoll)
							{
								highestRoll = roll;
								monster = enemy;
							}
						}
					}
					if (CombatController.Instance.TargetSelector.IsSelecting)
					{
						CombatController.Instance.TargetSelector.EndSelection();
					}
					CombatController.Instance.StartAction(gameObject.GetComponent<BaseAction>(), monster.TryToTarget(CombatController.Instance.CurrentMonster), monster);
				}
			}
		}
	}

	public void Close()
	{
		// Only an open turn banner slides out; the selection timer text is always hidden.
		if (this.IsOpen)
		{
			PositionTween.StartTween(this.Root, this.endPos, this.startPos, 0.1f, PositionTween.Type.Linear, 0f);
			this.IsOpen = false;
		}
		this.MonsterMenuTimerText.gameObject.SetActive(false);
		this.IsMonsterMenuOpen = false;
	}

	public tk2dTextMesh RoundText;

	public tk2dTextMesh TurnText;

	public tk2dTextMesh TimerText;

	public GameObject Root;

	public tk2dTextMesh MonsterMenuTimerText;

	public AudioClip TimerSFX;

	private Vector3 endPos;

	private Vector3 startPos;

	private int timerSfxCount;
}
