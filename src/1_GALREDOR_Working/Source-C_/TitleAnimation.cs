/*
 * Animates stacked title sprite layers: each one scales out and back, fades in over two linear
 * steps, then pulses grey endlessly. Higher indices stretch further, and every layer after the
 * first is half as opaque during the fades.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleAnimation : MonoBehaviour
{
    public List<tk2dSprite> TitleInstances;

   // Use this for initialization
	void Start()
	{
        for (int i = 0; i < TitleInstances.Count; ++i)
        {
            // Layer 0 keeps scale 1, and each later layer adds 0.05 on x and 0.2 on y: index 2
            // reaches 1.1 by 1.4.
            Vector2 endScale = new Vector2(1f + i * 0.05f, 1f + i * 0.2f);

            ScaleTween.StartTween(TitleInstances[i].gameObject, Vector2.one, endScale, 1f, ScaleTween.Type.Decelerated);
            ScaleTween.QueueTween(TitleInstances[i].gameObject, endScale, Vector2.one, 1f, ScaleTween.Type.Accelerated);

            float f = (i == 0) ? 1f : 0.5f;
            Color target = new Color(0.85f, 0.85f, 0.85f, f * 0.5f);
            Color queuedTarget = (i == 0) ? new Color(0.56f, 0.56f, 0.56f, f) : new Color(0.75f, 0.75f, 0.75f, f);
            ColorTween.StartTween(TitleInstances[i].gameObject, GameDefines.WhiteZeroA, target, 1f, ColorTween.Type.Linear, 0f, false);
            ColorTween.QueueTween(TitleInstances[i].gameObject, target, queuedTarget, 1f, ColorTween.Type.Linear, 0f, false);
            // Queued after both fades, so every layer begins pulsing at full alpha after about 2
            // seconds.
            ColorTween.QueueTween(TitleInstances[i].gameObject, new Color(0.56f, 0.56f, 0.56f, 1f), new Color(0.46f, 0.46f, 0.46f, 1f), 2f, ColorTween.Type.PulseEndless, 0f, false);
        }
    }

    // Update is called once per frame
	void Update()
	{

	}
}
