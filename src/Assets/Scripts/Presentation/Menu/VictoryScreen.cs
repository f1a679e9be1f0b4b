/*
 * Unfolds the victory screen vertically over 0.2 s. While it is active, every 0.5 s one player
 * monster jumps 12 units up over 0.75 s.
 */
using UnityEngine;

public class VictoryScreen : MonoBehaviour {
    const float MonsterJumpDelay = 0.5f;
    const float MonsterJumpHeight = 12f;
	const float MonsterJumpDuration = 0.75f;
	float dTimeAcc;
    int currentJumpingMonster;

    void Start() {
        gameObject.SetActive(false);
	}

	public void StartVictoryScreen()
	{
		// Starting the accumulator at the delay makes the first jump happen on the first Update.
		dTimeAcc = MonsterJumpDelay;
		currentJumpingMonster = 0;
		gameObject.SetActive(true);
		ScaleTween.StartTween(gameObject, new Vector2(1f, 0f), Vector2.one,
			0.2f, ScaleTween.Type.Linear);
	}
	
	public void StopVictoryScreen()
	{
		gameObject.SetActive(false);
	}

	void Update () {
        dTimeAcc += Time.deltaTime;
        if(dTimeAcc >= MonsterJumpDelay) {
            if (currentJumpingMonster < GameController.Instance.Combat.PlayerMonsters.Count) {
                Monster monster = GameController.Instance.Combat.PlayerMonsters[currentJumpingMonster];
                PositionTween.StartTween(monster.gameObject, monster.transform.position, 
                    monster.transform.position + (Vector3.up * MonsterJumpHeight), MonsterJumpDuration, 
                    PositionTween.Type.Jump);
            }
            // The index cycles 0, 1, 2. A slot with no monster just passes one 0.5 s beat.
            // Subtracting the delay keeps any leftover time for the next beat.
            currentJumpingMonster = (currentJumpingMonster + 1) % 3;
            dTimeAcc -= MonsterJumpDelay;
        }
	}
}
