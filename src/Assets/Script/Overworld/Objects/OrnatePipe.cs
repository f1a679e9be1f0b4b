/*
 * Drives an ornate pipe triggered by attacks: a hit plays particles and a sound. If the champion
 * on KankoPrefab has not been killed, it also starts a cinematic, fades in a sprite after a delay,
 * and after StartCombatTime ends the cinematic and starts the encounter. isActivated blocks repeat
 * hits while the sequence runs. Only StartEncounter resets it, so once the champion is dead the
 * pipe responds to the first hit alone.
 */
using UnityEngine;

class OrnatePipe : Interactable 
{
    public ParticleSystem ParticleSystem;
    public GameObject KankoSprite;
    public GameObject KankoPrefab;
    public MonsterEncounter Encounter;
    public AudioClip SFXActivate;

    /// <summary>
    /// Times are in seconds. With the defaults the sprite starts fading in at 3 s, is fully visible
    /// at 5 s, and combat starts at 6 s.
    /// </summary>
    public float KankoAppearDelay = 3.0f;
    public float KankoAppearTime = 2.0f;
    public float KankoDisappearTime = 2.0f;
    public float StartCombatTime = 6.0f;

    private bool isActivated = false;

    public override bool CanInteract()
    {
        return false;
    }
	public override void TriggeredByAttack(AttackAbility attack)
	{
        if (!isActivated)
        {
            isActivated = true;
            ParticleSystem.Play();

            SFXController.Instance.PlaySFX(SFXActivate, 1.0f, 1.0f);

            // The cinematic and combat only happen while the champion is not yet recorded as
            // killed.
            if (!ProgressManager.Instance.WasChampionKilled(KankoPrefab.GetComponent<Monster>()))
            {
                GameStateManager.Instance.StartCinematic(this);

                ColorTween.StartTween(KankoSprite, GameDefines.GrayZeroA, GameDefines.Gray, KankoAppearTime, ColorTween.Type.Linear, KankoAppearDelay);

                // This timer counts from the hit, separately from the fade delay.
                Timer.StartTimer(gameObject, StartCombatTime, new Timer.TimeoutFunction(StartEncounter));
            }

        }
	}

    private void StartEncounter()
    {
        // Cleared so the pipe can be triggered again after the fight.
        isActivated = false;
        GameStateManager.Instance.EndCinematic(this);
        ColorTween.StartTween(KankoSprite, GameDefines.Gray, GameDefines.GrayZeroA, KankoDisappearTime);
        ParticleSystem.Stop();

        Encounter.StartCombat(false);
    }
}
