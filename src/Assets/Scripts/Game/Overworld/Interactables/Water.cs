/*
 * A water body that tracks whether the player is touching or fully inside it. It shares that state
 * with PlayerController.CurrentWater and plays splash particles and sounds on the changes. The
 * bounds tests treat transform.position.y as the surface, with the water extending height units
 * below it and width measured from the tiled sprite's dimensions and both scales.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
	public float BigParticleSpeedTreshhold = 100f;
	public GameObject ParticleOnEnter;
	public GameObject ParticleOnLeave;
	public AudioClip SFXOnEnter;
	public AudioClip SFXOnLeave;

	/// <summary>
	/// Set once the player is fully submerged, and cleared when they rise out; this drives the
	/// leave effect.
	/// </summary>
	protected bool playerFullInWater;

	void Start()
	{

	}

	void Update()
	{
		if (GameController.Instance == null) { return; }
		CheckPlayerWaterState(true);
	}

	/// <summary>
	/// playEffects false updates the state without particles or sound. Another water body only
	/// takes over once the player is no longer assigned to this one.
	/// </summary>
	public void CheckPlayerWaterState(bool playEffects)
	{
		if (PlayerController.Instance.CurrentWater != this)
		{
			if (IsPlayerTouchingWater())
			{
				PlayerController.Instance.CurrentWater = this;
				if (playEffects)
				{
					GameObject go;
					// A fall faster than BigParticleSpeedTreshhold downward spawns
					// ParticleOnEnter; slower entries use ParticleOnLeave.
					if (PlayerController.Instance.Physics.Velocity.y < -BigParticleSpeedTreshhold)
					{
						go = Instantiate(ParticleOnEnter);
					}
					else
					{
						go = Instantiate(ParticleOnLeave);
					}
					SFXController.Instance.PlaySFX(SFXOnEnter, 0.2f);
					go.AddComponent<ParticleAutoDestroyer>();
					// Splashes are placed at the player's x on the surface, 0.1 behind the water
					// in z.
					go.transform.position = new Vector3(PlayerController.Instance.PlayerPosition.x, transform.position.y, transform.position.z + 0.1f);
				}
			}
		}
		else
		{
			if (!playerFullInWater)
			{
				if (IsPlayerFullInWater())
				{
					playerFullInWater = true;
				}
				// The player stays assigned to this water until they stop touching it, even after
				// rising out of full submersion.
				if (!IsPlayerTouchingWater())
				{
					PlayerController.Instance.CurrentWater = null;
				}
			}
			else
			{
				if (!IsPlayerFullInWater())
				{
					playerFullInWater = false;
					if (playEffects)
					{
						SFXController.Instance.PlaySFX(SFXOnLeave, 0.2f);
						var go = Instantiate(ParticleOnLeave);
						go.AddComponent<ParticleAutoDestroyer>();
						go.transform.position = new Vector3(PlayerController.Instance.PlayerPosition.x, transform.position.y, transform.position.z + 0.1f);
					}
				}
			}
		}
	}

	public bool IsPlayerTouchingWater()
	{
		var pos = PlayerController.Instance.PlayerPosition;
		float width = GetComponent<tk2dTiledSprite>().dimensions.x * transform.localScale.x * GetComponent<tk2dTiledSprite>().scale.x;
		float height = GetComponent<tk2dTiledSprite>().dimensions.y * transform.localScale.y * GetComponent<tk2dTiledSprite>().scale.y;
		// Touching means within half the width of the centre and with the player's y less than 16
		// above the surface, above the bottom. Example: surface 200, player y 190 gives 174 < 200,
		// so the player is touching.
		return (pos.x > transform.position.x - width / 2f && pos.x < transform.position.x + width / 2f && pos.y - 16 < transform.position.y && pos.y > transform.position.y - height);
	}

	public bool IsPlayerFullInWater()
	{
		var pos = PlayerController.Instance.PlayerPosition;
		float width = GetComponent<tk2dTiledSprite>().dimensions.x * transform.localScale.x * GetComponent<tk2dTiledSprite>().scale.x;
		float height = GetComponent<tk2dTiledSprite>().dimensions.y * transform.localScale.y * GetComponent<tk2dTiledSprite>().scale.y;
		// Full submersion needs the player's y more than 16 below the surface. With surface 200
		// and player y 190, 206 < 200 fails.
		return (pos.x > transform.position.x - width && pos.x < transform.position.x + width && pos.y + 16 < transform.position.y && pos.y > transform.position.y - height);
	}

	public bool IsPlayerHalfInWater()
	{
		var pos = PlayerController.Instance.PlayerPosition;
		float width = GetComponent<tk2dTiledSprite>().dimensions.x * transform.localScale.x * GetComponent<tk2dTiledSprite>().scale.x;
		float height = GetComponent<tk2dTiledSprite>().dimensions.y * transform.localScale.y * GetComponent<tk2dTiledSprite>().scale.y;
		// Half submersion needs only 4 units below the surface. With surface 200 and player y 190,
		// 194 < 200 holds.
		return (pos.x > transform.position.x - width && pos.x < transform.position.x + width && pos.y + 4 < transform.position.y && pos.y > transform.position.y - height);
	}

}
