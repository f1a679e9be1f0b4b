/*
 * Turns on the particle object matching the monster's facing the first time it reaches Idle, and
 * turns both off once it dies.
 */
using UnityEngine;

public class MonsterParticleAdjuster : MonoBehaviour
{
	public GameObject particleFacingRight;

	public GameObject particleFacingLeft;

	private Monster monster;

	private bool isEnabled;

	private void Awake()
	{
		this.monster = base.GetComponent<Monster>();
		this.particleFacingRight.SetActive(false);
		this.particleFacingLeft.SetActive(false);
	}

	private void Update()
	{
		if (!this.isEnabled && this.monster.StateManager.State.IsState(MonsterStateManager.States.Idle))
		{
			if (this.monster.Direction == 1)
			{
				this.particleFacingRight.SetActive(true);
			}
			else
			{
				this.particleFacingLeft.SetActive(true);
			}
			// Never reset, so the particles switch on only once and stay off after death.
			this.isEnabled = true;
		}
		else if (this.isEnabled && this.monster.IsDead())
		{
			this.particleFacingRight.SetActive(false);
			this.particleFacingLeft.SetActive(false);
		}
	}
}
