/*
 * Plays a clip through the game's SFX player. With Interval 0 it plays once, at Delay. With a
 * positive Interval it plays every Interval seconds from Delay while the AnimElement's time has
 * not expired, and counter tracks the plays.
 */
using UnityEngine;

public class AnimElementSFX : MonoBehaviour
{
    public AudioClip SFX;
    public float Delay = 0f;
    public float Interval = 0f;
    public float Volume = 1;
    public float Pitch = 1;

    protected float timer = 0f;
    protected int counter = 0;

    // Use this for initialization
    protected virtual void Start()
    {
        if (Delay == 0)
        {
            PlaySFX();
        }
    }

    // Update is called once per frame
    protected virtual void Update() {
        timer += Time.deltaTime;

        if (Delay != 0f && counter == 0 && Interval == 0 && timer >= Delay)
        {
            PlaySFX();
        }
        // Play number n is due at Delay + n*Interval, with at most one play per frame. For
        // example, Delay 0 and Interval 0.5 play at 0, 0.5, 1.0 and so on.
        if(Interval > 0 && !GetComponent<AnimElement>().TimeExpired() && timer >= Delay + counter * Interval) { 
            PlaySFX();
        }
    }

    protected virtual void PlaySFX()
    {
        GameController.Instance.SFX.PlaySFX(SFX, Volume, Pitch);
        counter++;
    }
}
