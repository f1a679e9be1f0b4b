/*
 * Marks an ambient sound emitter: it registers with the SFX controller on Start and unregisters on
 * destroy, both only while a game controller exists. EnvironmentSFXContainer reads its Volume and
 * Range.
 */
using UnityEngine;

public class EnvironmentSFX : MonoBehaviour {

    public AudioClip SFX;
    public float Volume = 1;
    public FloatRange Range = new FloatRange(128, 128 + 256);
    
    float timer;
    

    void Start()
    {
        if (GameController.Instance == null) return;

        SFXController.Instance.RegisterEnvironmentSFX(this);
    }

    void OnDestroy()
    {
        if (GameController.Instance == null) return;

        SFXController.Instance.UnregisterEnvironmentSFX(this);
    }

    void Update()
    {

    }
}
