/*
 * Drives one blur pulse on a PixelCamera2D over a given duration: StartBlur resets the clock and
 * enables the component, and Update sets an eased blur each frame, then disables the component
 * once time is up.
 */
using UnityEngine;

public class CameraBlurTween : MonoBehaviour
{
    protected float duration;
    protected float dTimeAcc;
    protected PixelCamera2D pixelCam;

    public void StartBlur(float duration)
    {
        this.duration = duration;
        dTimeAcc = 0;

        if (pixelCam == null)
            pixelCam = GetComponent<PixelCamera2D>();

        enabled = true;
    }

    public void EndBlur()
    {
        enabled = false;
    }

    private void Update()
    {
        if (duration <= 0)
            return;

        dTimeAcc += Time.deltaTime;

        float val;
        // Blur rises to 1 at the midpoint and falls back to 0, with each half eased by 1-(1-v)^2.
        // For example, t=0.25 gives v=0.5 and blur 0.75, and t=0.75 gives the same.
        float t = (dTimeAcc / duration);
        if ( t < 0.5f)
        {
            val = t * 2;
            val = 1 - Mathf.Pow(1 - val, 2);
            pixelCam.SetBlur(val);
        }
        else
        {
            val = Mathf.Clamp(1 - ( (t - 0.5f) * 2 ), 0, 1);
            val = 1 - Mathf.Pow(1 - val, 2);
            pixelCam.SetBlur(val);

        }

        if (dTimeAcc >= duration)
            EndBlur();
    }
}
