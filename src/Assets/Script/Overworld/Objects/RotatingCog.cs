/*
 * Turns a cog in steps: it sweeps DegreeRotation over RotateDuration, then pauses for
 * PauseDuration with a wobble that dies away. isPause selects the phase, and currentProgress
 * carries leftover time into the next phase. Each step raises a counter that resets on
 * ResetCounterOn and, when OddCounterImage is set, swaps to it on odd counts. Angles are always
 * measured from the rotation captured in Awake.
 */
using UnityEngine;

public class RotatingCog : MonoBehaviour
{
    public float DegreeRotation = 10.0f;
    public float PauseDuration = 0.75f;
    public float RotateDuration = 0.3f;

    public float SwingDuration = 0.25f;
    public float SwingDegree = 3.0f;
    public float SwingFrequency = 20.0f;
    public float SwingOffset = 5.0f;

    /// <summary>
    /// The default of -1 never matches, because the counter only counts up from 1. With 2, the
    /// counter goes 1, then 0.
    /// </summary>
    public int ResetCounterOn = -1;
    public string OddCounterImage;

    private int rotationCounter = 0;
    private bool isPause = true;
    private float currentProgress = 0.0f;
    private Vector3 originalPosition;
    private float startRotation;
    private string originalImage;

	void Awake() 
	{
        originalPosition = transform.localPosition;
        startRotation = transform.localRotation.eulerAngles.z;

        originalImage = GetComponent<tk2dSprite>().CurrentSprite.name;
    }
	
	// Update is called once per frame
	void Update () 
	{
        currentProgress += Time.deltaTime;
        if (isPause)
        {
            // The wobble amplitude is SwingDuration minus the time elapsed, clamped to [0, 1].
            // With 0.25, it is 0.15 at 0.1 s and 0 from 0.25 s on, so the cog holds still for the
            // rest of the pause.
            float pauseProgress = Mathf.Clamp01(SwingDuration - currentProgress);
            float x = Mathf.Sin(currentProgress * SwingFrequency) * pauseProgress;
            float y = Mathf.Cos(currentProgress * SwingFrequency) * pauseProgress;
            transform.localPosition = originalPosition + new Vector3(x * SwingOffset, y* SwingOffset, 0.0f);
            transform.localRotation = Quaternion.Euler(0, 0, startRotation + x * SwingDegree);

            if (currentProgress >= PauseDuration)
            {
                // Subtracting rather than zeroing keeps time spent past the end of the phase, so
                // long frames do not shift the rhythm.
                currentProgress -= PauseDuration;
                isPause = false;
            }
        }
        else
        {
            if (currentProgress >= RotateDuration)
            {
                rotationCounter++;
                if (rotationCounter == ResetCounterOn)
                {
                    rotationCounter = 0;
                }

                if (OddCounterImage != string.Empty)
                {
                    // Odd counts show the alternate sprite, even counts the sprite captured in
                    // Awake.
                    GetComponent<tk2dSprite>().SetSprite(rotationCounter % 2 == 1 ? OddCounterImage : originalImage);
                }
                currentProgress -= RotateDuration;
                isPause = true;
            }
            // Clamping keeps the angle within the single step of DegreeRotation past
            // startRotation.
            transform.localRotation = Quaternion.Euler(0, 0, startRotation + Mathf.Clamp01(currentProgress / RotateDuration) * DegreeRotation );
        }
	}
}
