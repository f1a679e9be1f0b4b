/*
 * Fills in and slides in a card for one leaderboard player: character animation, name, rating,
 * wins out of games played, and six monster portraits decoded from the entry's Data. Awake gives
 * each monster slot a MonsterVisuals component and caches its position. Open re-places the monster
 * slots from those cached positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardTooltip : MonoBehaviour
{
	public tk2dSprite PlayerSprite;
	public tk2dSpriteAnimator PlayerAnimator;
	public tk2dTextMesh PlayerName;
	public tk2dTextMesh Rating;
	public tk2dTextMesh Wins;
	public List<tk2dSprite> Monsters;

	public bool IsOpen { get; protected set; }

	protected List<Vector3> originalMonsterPos = new List<Vector3>();
	protected Vector3 originalPos;

	private void Awake()
	{
		// Caches each slot's local position, so every Open places its monster from the same base
		// whatever was shown before.
		foreach (tk2dSprite monster in Monsters)
		{
			monster.gameObject.AddComponent<MonsterVisuals>();
			originalMonsterPos.Add(monster.transform.localPosition);
		}

		originalPos = transform.localPosition;
		
		gameObject.SetActive(false);
	}

	public void Open(LeaderboardEntry entry)
	{
		gameObject.SetActive(true);

		Utils.SetCharacterVisuals(PlayerAnimator, entry.CharacterVisuals);
		PlayerAnimator.Play("idle");
		PlayerName.text = Utils.FilterString(entry.Name);

		Rating.text = Utils.LOCA("Rating:", ELoca.UI) + GameDefines.GetSpaceChar() + entry.Rating;
		// Wins are shown out of all games, so 7 wins and 3 losses gives "7/10".
		Wins.text = Utils.LOCA("Wins:", ELoca.UI) + GameDefines.GetSpaceChar() + entry.Wins + "/" + (entry.Wins + entry.Losses);

		// Data needs at least six values. Each value holds shift times 10000 plus the monster ID,
		// so 20123 gives shift 2 and ID 123.
		for (int i = 0; i < 6; i++)
		{
			EShift shift = (EShift)(entry.Data[i] / 10000);
			int monsterID = entry.Data[i] % 10000;

			Referenceable reference = GameController.Instance.WorldData.GetReferenceable(monsterID);
			// An ID that resolves to nothing, or to something that isn't a monster, falls back to
			// entry 4 of the monster journal list.
			if (reference == null || reference.GetComponent<Monster>() == null)
			{
				reference = GameController.Instance.MonsterJournalList[4].GetComponent<Monster>();
			}
			Monsters[i].Shift = shift;
			Monsters[i].SetSprite(reference.GetComponent<tk2dBaseSprite>().spriteId);
			Monsters[i].GetComponent<MonsterVisuals>().ShiftOverride = shift;
			Monsters[i].GetComponent<MonsterVisuals>().Init(reference.GetComponent<Monster>(), Monsters[i].GetComponent<tk2dSpriteAnimator>(), true);
			Monsters[i].GetComponent<tk2dSpriteAnimator>().Library = reference.GetComponent<tk2dSpriteAnimator>().Library;
			Monsters[i].GetComponent<tk2dSpriteAnimator>().Play("idle");
			Monsters[i].transform.localPosition = Utils.GetUIMonsterPosition(originalMonsterPos[i], reference.GetComponent<Monster>());
		}

		// The tooltip slides up 60 units over 0.1 s only when newly opened, so refreshing an open
		// tooltip with another entry does not replay the tween.
		if (!IsOpen)
		{
			PositionTween.StartTween(gameObject, originalPos + Vector3.down * 60, originalPos, 0.1f, PositionTween.Type.Decelerated);
		}

		IsOpen = true;
	}

	public void Close()
	{
		if (IsOpen)
		{
			gameObject.SetActive(false);
			IsOpen = false;
		}
	}
}
