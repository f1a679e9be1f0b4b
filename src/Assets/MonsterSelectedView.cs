/*
 * Shows a selection highlight around a Monster with four hidden copies of its sprite, placed two
 * units left, up, right and down. Select(true) reveals them and runs a short Startup state in
 * which each copy shrinks into place and fades in while the monster itself pulses. When Startup
 * times out, StartupFinished switches to Active and starts an endless color pulse on the copies.
 * Update drives the state machine and keeps copying the monster's current sprite into them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterSelectedView : MonoBehaviour
{
    private const int SpritesCount = 4;

    private const float StartupAnimDuration = 0.3f;

    private const float ScaleCycleDuration = 1f;

    private const float ColorCycleDuration = 2f;

    private enum States
    {
        Inactive,
        Startup,
        Active,
    }

    private List<tk2dSprite> sprites;

    private Monster monster;

    private StateMachine<States> state;

    /// <summary>
    /// Setup runs only once. A later Init, even with another monster, keeps the first monster and
    /// its sprites.
    /// </summary>
    public void Init(Monster monster)
    {
        if (sprites == null)
        {
            this.monster = monster;

            sprites = new List<tk2dSprite>(SpritesCount);
            Vector3[] positions = { new Vector3(-2, 0, 0.08f), new Vector3(0, 2, 0.08f), new Vector3(2, 0, 0.08f), new Vector3(0, -2, 0.08f) };
            for (int i = 0; i < SpritesCount; i++)
            {
                GameObject spriteO = new GameObject();
                tk2dSprite sprite = spriteO.AddComponent<tk2dSprite>();
                sprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
                sprites.Add(sprite);
                sprite.transform.SetParent(transform, false);
                sprite.transform.localPosition = positions[i];

                spriteO.SetActive(false);
            }

            state = new StateMachine<States>();
            // Startup lasts StartupAnimDuration and then calls StartupFinished through its
            // timeout.
            state.GetState(States.Startup).StateDefaultDuration = StartupAnimDuration;
            state.GetState(States.Startup).TimeoutFunction = StartupFinished;
        }
    }


    public void Cleanup()
    {
        state.SetState(States.Inactive, 0);

        for (int i = 0; i < SpritesCount; i++)
        {
            sprites[i].gameObject.SetActive(false);
        }
    }

    public void Select(bool isSelected)
    {
        for (int i = 0; i < SpritesCount; i++)
        {
            sprites[i].gameObject.SetActive(isSelected);
        }

        if (isSelected)
        {
            state.SetState(States.Startup, 0);

            ColorTween.StartTween(monster.gameObject, Color.gray, new Color(0.7f, 0.7f, 0.7f, 1f), 0.5f, ColorTween.Type.PulseEndless, 0f, false, 2, false);
            for (int i = 0; i < SpritesCount; i++)
            {
                // Copy i starts at a scale of 4 + i, so the four copies begin at 4x, 5x, 6x and 7x
                // and all reach 1x together after 0.3 seconds.
                ScaleTween.StartTween(sprites[i].gameObject, Vector2.one * (4 + i), Vector2.one, StartupAnimDuration, ScaleTween.Type.Linear, 0f);
                ColorTween.StartTween(sprites[i].gameObject, new Color(1f, 0.9f, 0.8f, 0f), new Color(1f, 0.9f, 0.8f, 1f), StartupAnimDuration, ColorTween.Type.Accelerate, 0f, false, 2, false);
            }
        }
        else
        {
            state.SetState(States.Inactive, 0);

            // Ends the pulsing tint on the monster that the selected branch started.
            ColorTween.EndTween(monster.gameObject, true, false, 2);
        }
    }

    private void StartupFinished()
    {
        state.SetState(States.Active, 0);

        for (int i = 0; i < SpritesCount; i++)
        {
            ColorTween.StartTween(sprites[i].gameObject, new Color(1f, 0.9f, 0.8f, 1f), new Color(0.8f, 0.9f, 1f, 1f), 2f, ColorTween.Type.PulseEndless, 0f, false, 2, false);
        }
    }

    private void Update()
    {
        state.Update();

        for (int i = 0; i < SpritesCount; i++)
        {
            sprites[i].SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
        }
    }
}
