/*
 * Drives one AudioSource, created by Init, from the EnvironmentSFX emitters registered with it.
 * Each frame every emitter's loudness falls linearly from its Volume at Range.Min distance from
 * the camera to zero at Range.Max. The loudest emitter wins, and its value is scaled by the SFX
 * volume option. Init has to run before Update or the last unregister touches the source.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnvironmentSFXContainer : MonoBehaviour
{
    protected List<EnvironmentSFX> environmentSFXs = new List<EnvironmentSFX>();

    protected AudioSource source;

    void Start()
    {

    }

    void Update()
    {
        if (environmentSFXs.Count > 0)
        {
            float volumeScale = 0;
            foreach (EnvironmentSFX innerSFX in environmentSFXs)
            {
                // With the default range 128 to 384, an emitter 256 units away gives (1 - 128/256)
                // = 0.5 of its Volume; closer than 128 gives full Volume, beyond 384 gives zero.
                float distance = Vector2.Distance(CameraController.Instance.transform.position, innerSFX.transform.position);
                // interpolate between inner and outer range
                float v = (1 - Mathf.Clamp01((distance - innerSFX.Range.Min) / (innerSFX.Range.Max - innerSFX.Range.Min))) * innerSFX.Volume;
                // get max
                volumeScale = Mathf.Max(volumeScale, v);
            }

            // Playback only starts when at least one emitter is inside its outer range.
            if (volumeScale > 0)
            {
                if (!source.isPlaying)
                {
                    source.Play();
                }
                source.volume = volumeScale * OptionsManager.Instance.OptionsData.VolumeSFX;
            }
        }
    }

    public void Init(AudioClip clip)
    {
        source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
    }

    public void RegisterEnvironmentSFX(EnvironmentSFX environmentSfx)
    {
        environmentSFXs.Add(environmentSfx);
    }

    public void UnregisterEnvironmentSFX(EnvironmentSFX environmentSfx)
    {
        environmentSFXs.Remove(environmentSfx);

        // The source stops only when the last emitter leaves; otherwise Update recomputes the
        // volume next frame.
        if (environmentSFXs.Count == 0)
        {
            source.Stop();
        }
    }

    public void ClearEnvironmentSFX()
    {
        // Unlike unregistering, clearing leaves the source's playback state unchanged.
        environmentSFXs.Clear();
    }
}
