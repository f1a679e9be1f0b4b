/*
 * Spawns one particle prefab for an AnimElement, either at once in Start or after Delay seconds
 * counted in Update, and sets it up once. Placement depends on the prefab. With a
 * ParticleActionModifier, the effect starts at the caster and is given the target and the caster.
 * Otherwise it is parented under this object, or placed at the element's target position with the
 * element's flips applied. It reads AnimElement from the same GameObject.
 */
using UnityEngine;

public class AnimElementParticle : MonoBehaviour
{
	public GameObject ParticleEffect;
	/// <summary>
	/// Set in PlayParticleEffect; Update checks it so a delayed effect spawns only once.
	/// </summary>
	public bool PlayedParticleEffect { get; protected set; }
	public Vector3 Offset;
	public Vector3 Rotation;

    public bool SpawnLocal = true;
	public bool FlipHorizontal;
	public bool FlipVertical;
	public float Delay;

	/// <summary>
	/// -1 keeps the prefab's own duration.
	/// </summary>
	public float DurationOverride = -1;

	protected float timer;
	protected GameObject particleGO;

	protected virtual void Start()
	{
		if (ParticleEffect.GetComponentInChildren<ParticleSystem>() == null)
		{
			Debug.Log("No particle system! " + ParticleEffect.name + " - " + ParticleEffect.name);
		}
		// With zero delay the effect spawns here, and the delay branch in Update never runs.
		if (Delay == 0)
		{
			PlayParticleEffect();
		}
	}

    protected virtual void Update() {
        timer += Time.deltaTime;
        if (Delay != 0f) {
            if (!PlayedParticleEffect) {
                if (timer >= Delay) {
                    PlayParticleEffect();
                }
            }
        }
    }

    protected virtual void PlayParticleEffect() {
        particleGO = Instantiate(ParticleEffect);
        particleGO.transform.Rotate(Rotation);

        PlayedParticleEffect = true;
        ParticleActionModifier actionModifier = particleGO.GetComponent<ParticleActionModifier>();

        if (actionModifier != null) {
            actionModifier.Target = this.GetComponent<AnimElement>().TargetPosition;
            actionModifier.Initiator = this.GetComponent<AnimElement>().Caster;
            particleGO.transform.position = this.GetComponent<AnimElement>().Caster.transform.position;
        }
        else {
            // Local spawns follow this object. Offset and flips apply in its space, and the
            // element's flip flags are not read.
            if (SpawnLocal) {
                particleGO.transform.SetParent(transform, false);
                particleGO.transform.localPosition = Offset;
                particleGO.transform.localScale = new Vector3(FlipHorizontal ? -1 : 1, FlipVertical ? -1 : 1, 1);
            } else {
                // World spawns mirror the offset by the element's flips: Offset.x 8 on a
                // horizontally flipped element lands 8 units left of TargetPosition.
                float flipY = GetComponent<AnimElement>().IsFlippedVertical  ? -1 : 1;
                float flipX = GetComponent<AnimElement>().IsFlippedHorizontal ? -1 : 1;
                particleGO.transform.position = this.GetComponent<AnimElement>().TargetPosition + new Vector3(Offset.x * flipX, Offset.y * flipY, Offset.z);
                particleGO.transform.localScale = new Vector3(flipX * (FlipHorizontal?-1:1), flipY * (FlipVertical ? -1 : 1), 1);
            }
        }

        var particle = particleGO.GetComponentInChildren<ParticleSystem>();
        // A system's duration cannot be changed while it plays, so it is stopped, changed and
        // restarted.
        if (DurationOverride != -1)
        {
            var main = particle.main;
            particle.Stop();
            main.duration = DurationOverride;
            particle.Play();
        }
        // The destroyer goes on the ParticleSystem's own object, which may be a child of
        // particleGO.
        particle.gameObject.AddComponent<ParticleAutoDestroyer>();
    }
}
