/*
 * Tints the action's target, or each living monster of a target list, with a colour tween once
 * delay has run out.
 */
using UnityEngine;

public class ActionColorTween : ActionModifier
{
    [SerializeField]
    private Color startColor = Color.gray;

    [SerializeField]
    private Color endColor = Color.white;

    [SerializeField]
    private ColorTween.Type type = ColorTween.Type.PulseOnce;

    [SerializeField]
    private float duration = 1f;

    [SerializeField]
    private float delay;

    private bool didStart;

    private void Start()
    {
        // A zero delay starts the tween here at once.
        if (delay == 0f)
            StartTween();
    }

    private void Update()
    {
        delay -= Time.deltaTime;

        // didStart limits the tween to one start even though delay keeps decreasing every frame.
        if (delay <= 0 && !didStart)
            StartTween();
    }

    private void StartTween()
    {
        if (action.Target is Monster)
            ColorTween.StartTween(((Monster)action.Target).gameObject, startColor, endColor, duration, type);
        else
        {
            foreach (Monster target in ((MonsterList)action.Target).Monsters)
            {
                if (!target.IsDead())
                    ColorTween.StartTween(target.gameObject, startColor, endColor, duration, type);
            }
        }

        didStart = true;
    }
}
