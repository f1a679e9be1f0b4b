/*
 * Blends the start and end colours of the sun's and rays' current tweens between the originals
 * captured in Start and the target colours, driven by the "SunShifted" progress flag.
 * shiftingProgress rises or falls by frame time between 0 and ShiftDuration. Clearing the flag
 * partway through therefore reverses the blend from where it stands. Start needs a ColorTween on
 * this object and a current tween on both tweens.
 */
using UnityEngine;

public class ShiftingSun : MonoBehaviour
{
    public float ShiftDuration = 2.0f;
    public Color TargetColorStart;
    public Color TargetColorEnd;
    public Color RaysColorStart;
    public Color RaysColorEnd;
    public ColorTween Rays;

    /// <summary>
    /// Seconds into the shift. The blend percent is this value divided by ShiftDuration.
    /// </summary>
    private float shiftingProgress;
    private Color originalColorStart;
    private Color originalColorEnd;
    private Color originalColorRaysStart;
    private Color originalColorRaysEnd;
    
    
    void Start()
    {
        ColorTween tween = GetComponent<ColorTween>();
        originalColorStart = tween.CurrentTween.startColor;
        originalColorEnd = tween.CurrentTween.endColor;
        originalColorRaysStart = Rays.CurrentTween.startColor;
        originalColorRaysEnd = Rays.CurrentTween.endColor;
    }

    void Update()
    {
        // Example: with ShiftDuration 2, after 0.5 s with the flag set, the percent is 0.25.
        if (ProgressManager.Instance.GetBool("SunShifted") && shiftingProgress < ShiftDuration)
        {
            shiftingProgress += Time.deltaTime;
            float percent = Mathf.Clamp01(shiftingProgress / ShiftDuration);

            UpdateSunColor(percent);
        }
        else if (!ProgressManager.Instance.GetBool("SunShifted") && shiftingProgress > 0)
        {
            // This can dip just below 0 on the last frame, but Clamp01 holds the percent at 0.
            shiftingProgress -= Time.deltaTime;
            float percent = Mathf.Clamp01(shiftingProgress / ShiftDuration);

            UpdateSunColor(percent);
        }
    }

    private void UpdateSunColor(float percent)
    {
        ColorTween tween = GetComponent<ColorTween>();
        tween.CurrentTween.startColor = Color.Lerp(originalColorStart, TargetColorStart, percent);
        tween.CurrentTween.endColor = Color.Lerp(originalColorEnd, TargetColorEnd, percent);

        Rays.CurrentTween.startColor = Color.Lerp(originalColorRaysStart, RaysColorStart, percent);
        Rays.CurrentTween.endColor = Color.Lerp(originalColorRaysEnd, RaysColorEnd, percent);
    }
}
