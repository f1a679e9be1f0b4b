/*
 * Starts random encounters from horizontal walking: each exploring frame adds x movement divided
 * by a random budget between EncounterRangeMin and EncounterRangeMax to a static accumulator, and
 * at 1 or more TryToStartCombat searches for ground. It pairs player and enemy spots around the
 * player, keeps those whose raycasts find level ground, and passes the first pair within 40 units
 * of height to StartCombat.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 0649

public class RandomMonsterEncounters : MonoBehaviour {
	private static float[] possibleDistanceOffsets = new float[]{ 0f, -16f, +16f, -32f, +32f, -48f };
	private static float[] possiblePositionOffsets = new float[]{ 0f, -24f, +24f };

	private const float distanceTreshhold = 20f;

	private const float raycastCheckHeight = 128f;
	private const float raycastCheckYOffset = 64f;
	private const float raycastCheckXOffset = 25f;
	private const float raycastCheckMaxHeightDifference = 40f;

	private const float contrahentsDistance = 160f;

	[SerializeField]
	private float EncounterRangeMin = 600f;
	[SerializeField]
	private float EncounterRangeMax = 900f;

	[SerializeField]
	private List<MonsterEncounter.EncounterConfig> EncounterDefinitions;

	[UnityEngine.HideInInspector, SerializeField]
	private int oldEncounterDefinionsSize = 0;

	private Vector3 oldPlayerPosition = Vector3.zero;
	/// <summary>
	/// Static, so progress toward the next encounter is shared by every instance.
	/// </summary>
	private static float distanceAccumulatedPercent = 0f;

	private float currentEncounterValue = 0f;

	private float totalWeight;

	/// <summary>
	/// Only entries added since the last validation get SetDefaults.
	/// </summary>
	void OnValidate() {
		if(EncounterDefinitions.Count > oldEncounterDefinionsSize) {
			for(int i = oldEncounterDefinionsSize; i < EncounterDefinitions.Count; i++) {
				EncounterDefinitions[i].SetDefaults();
			}
		}
		oldEncounterDefinionsSize = EncounterDefinitions.Count;
	}

	void Start() {
		totalWeight = 0f;
		foreach (var definition in EncounterDefinitions) {
			this.totalWeight += definition.weight;
		}
	}

	private void Update() {
		if(GameController.Instance == null) {
			return;
		}

		Vector3 currentPosition = PlayerController.Instance.transform.position;
		float distance = Mathf.Abs(currentPosition.x - oldPlayerPosition.x);

		if( ! GameController.Instance.GameState.State.IsState(GameStateManager.GameStates.Exploring)) {
			return;
		}

		// Skips the first sample and any jump of 20 units or more, which includes the gap after
		// non-exploring frames, since oldPlayerPosition is not updated then.
		if(oldPlayerPosition != Vector3.zero && distance < distanceTreshhold) {

			if(currentEncounterValue == 0f) {
				DetermineNewEncounterValue();
			}

			// With a budget of 750, walking 5 units a frame adds about 0.0067, so a check comes
			// after about 150 frames.
			distanceAccumulatedPercent += distance / currentEncounterValue;

			// On a failed search the accumulator stays at 1 or above, so the search repeats on
			// later moving frames.
			if(distanceAccumulatedPercent >= 1f && TryToStartCombat()) {
				distanceAccumulatedPercent = 0f;
				DetermineNewEncounterValue();
			}
		}

		oldPlayerPosition = currentPosition;
	}

	private bool TryToStartCombat() {
		PlayerController player = PlayerController.Instance;

		for(int i = 0; i < possiblePositionOffsets.Length; i++) {

			for(int j = 0; j < possibleDistanceOffsets.Length; j++) {
				// With direction 1 and zero offsets, the player spot is 80 units behind and the
				// enemy spot 80 ahead; negative distance offsets widen the 160 gap, and positive
				// ones narrow it.
				Vector3 playerPosition = player.transform.position + Vector3.right * ( possibleDistanceOffsets[j] - contrahentsDistance / 2 ) * player.Direction;
				playerPosition.x += possiblePositionOffsets[i] * player.Direction;

				if( ! TestForLegalPosition(ref playerPosition, player.Direction, true)) {
					continue;
				}

				for(int k = 0; k < possibleDistanceOffsets.Length; k++) {
					Vector3 enemyPosition = player.transform.position + Vector3.left * ( possibleDistanceOffsets[k] - contrahentsDistance / 2 ) * player.Direction;
					enemyPosition.x += possiblePositionOffsets[i] * player.Direction;

					if( ! TestForLegalPosition(ref enemyPosition, -player.Direction, true)) {
						continue;
					}

					if(Mathf.Abs(playerPosition.y - enemyPosition.y) > raycastCheckMaxHeightDifference) {
						continue;
					}

					StartCombat(playerPosition, enemyPosition);
					return true;
				}
			}
		}
		return false;
	}

	private void StartCombat(Vector3 playerPos, Vector3 enemyPos) {
	}

	/// <summary>
	/// Casts rays at 25, 0, -25 and -50 units along dir; each ray must hit within 1 unit of the
	/// previous hit's height, and the spot's y is snapped to the last hit.
	/// </summary>
	private bool TestForLegalPosition(ref Vector3 position, int dir, bool playerMonsters) {
		RaycastHit2D lastCheck = new RaycastHit2D();
		for(int i = 0; i < 4; i++) {
			if(i == 3 && ! playerMonsters) {
				break;
			}
			RaycastHit2D currentCheck = CheckForGround(position + Vector3.right * dir * raycastCheckXOffset * ( 1 - i ));
			if(currentCheck.collider == null) {
				return false;
			}
			if(i != 0 && Mathf.Abs(currentCheck.point.y - lastCheck.point.y) > 1f) {
				return false;
			}
			lastCheck = currentCheck;
		}
		
		position.y = lastCheck.point.y;
		return true;
	}

	private RaycastHit2D CheckForGround(Vector3 position) {
		// Covers ground from 64 units above to 64 below the point, on the player's collision mask.
		return Physics2D.Raycast((Vector2) ( position + Vector3.up * raycastCheckYOffset ), Vector2.down, raycastCheckHeight, (int) PlayerController.Instance.Physics.CollisionMask);
	}

	private void DetermineNewEncounterValue() {
		currentEncounterValue = UnityEngine.Random.Range(EncounterRangeMin, EncounterRangeMax);
	}
}
