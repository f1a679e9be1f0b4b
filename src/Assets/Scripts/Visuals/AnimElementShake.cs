/*
 * Starts one camera shake with the set strength and duration. It fires in Start when Delay is 0,
 * or otherwise from Update once the timer reaches Delay.
 */
using UnityEngine;

public class AnimElementShake : MonoBehaviour {
    public float ShakeDuration = 0.2f;
    public float ShakeStrength = 5;
    public float Delay;
    private bool triggeredShake;
    protected float timer = 0f;

    // Use this for initialization
    void Start () {

        if (Delay == 0)
        {
            GameController.Instance.Camera.StartShake(ShakeStrength, ShakeDuration);
            triggeredShake = true;
        }
    }

    // Update is called once per frame
    void Update () {
        if (!triggeredShake)
        {
            // The timer only advances until the shake has fired.
            timer += Time.deltaTime;
            if (timer >= Delay)
            {
                GameController.Instance.Camera.StartShake(ShakeStrength, ShakeDuration);
                triggeredShake = true;
            }
        }
    }
}
