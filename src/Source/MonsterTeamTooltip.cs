/*
 * A preview popup that shows the six monsters of a hovered team. Awake adds MonsterVisuals to each
 * sprite, records each sprite's position and hides the popup. Open fills or hides each slot. It
 * slides up 60 units from below only when the popup was closed, so moving between teams does not
 * replay the slide.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterTeamTooltip : MonoBehaviour
{
	public bool IsOpen { get; protected set; }
	public List<tk2dSprite> Monsters;
	/// <summary>
	/// Filled in the same order as Monsters, so index i of both lists refers to the same slot.
	/// </summary>
	protected List<Vector3> originalMonsterPos = new List<Vector3>();

	protected Vector3 originalPos;

	private void Awake()
	{
		foreach (tk2dSprite sprite in Monsters)
		{
			sprite.gameObject.AddComponent<MonsterVisuals>();
			originalMonsterPos.Add(sprite.transform.localPosition);
		}

		originalPos = transform.localPosition;

		gameObject.SetActive(false);
	}

	public void Open(MonsterTeam monsterTeam)
	{
		gameObject.SetActive(true);

		for (int i = 0; i < 6; i++)
		{
			Monster monster = PlayerController.Instance.MonsterTeams.GetMonsterByTeamId(monsterTeam.Monsters[i].MonsterTeamId);

			if (monster != null)
			{
				Monsters[i].gameObject.SetActive(true);
				Monsters[i].Shift = monster.Shift;
				Monsters[i].SetSprite(monster.Sprite.spriteId);
                Monsters[i].GetComponent<MonsterVisuals>().ShiftOverride = monster.Shift;
				Monsters[i].GetComponent<MonsterVisuals>().Init(monster, Monsters[i].GetComponent<tk2dSpriteAnimator>(), true);
                Monsters[i].GetComponent<tk2dSpriteAnimator>().Library = monster.Animator.Library;
                Monsters[i].GetComponent<tk2dSpriteAnimator>().Play("idle");

                // Each sprite is placed relative to its own recorded start position, not its last
                // adjusted one.
                Monsters[i].transform.localPosition = Utils.GetUIMonsterPosition(originalMonsterPos[i], monster.GetComponent<Monster>());
			}
			else
			{
				Monsters[i].gameObject.SetActive(false);
			}
		}

		if (!IsOpen)
		{
			PositionTween.StartTween(gameObject, originalPos + Vector3.down * 60, originalPos, 0.1f, PositionTween.Type.Decelerated);
		}

		IsOpen = true;
	}

	public void Close()
	{
		// Close does nothing if the popup is already closed, so the next Open plays the slide
		// again.
		if (IsOpen)
		{
			gameObject.SetActive(false);
			IsOpen = false;
		}
	}
}
