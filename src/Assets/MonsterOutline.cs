/*
 * Draws an outline around a Monster with four child tk2dSprites that copy its current sprite and
 * animation frame, each shifted by a thickness and given one color. Init builds the children once
 * and only reactivates them on later calls. Shutdown hides them but keeps them. Update copies the
 * monster's frame into them every frame, so the outline follows its animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterOutline : MonoBehaviour
{
    private const int SpritesCount = 4;

	/// <summary>
	/// Holds the four outline sprites, created on the first Init and reused after that.
	/// UpdateSprites, UpdateColor, UpdateSpriteOffsets and Shutdown all work on this list, so Init
	/// must run before any of them.
	/// </summary>
	private List<tk2dSprite> sprites;

    private Monster monster;

    public void Init(Color color, float thickness, float zOffset = 0.1f, bool diagonal = false)
    {
        // A null list marks the first call, so repeated Init and Shutdown pairs reuse the same
        // four children.
        if (sprites == null)
        {
            monster = GetComponent<Monster>();

            sprites = new List<tk2dSprite>(SpritesCount);
            for (int i = 0; i < SpritesCount; i++)
            {
                GameObject spriteO = new GameObject("outline" + i);
                tk2dSprite sprite = spriteO.AddComponent<tk2dSprite>();
                spriteO.AddComponent<tk2dSpriteAnimator>();
                sprites.Add(sprite);

                // Passing false keeps the local transform, so the offsets set later are relative
                // to the monster.
                sprite.transform.SetParent(transform, false);
            }
        }
        else
        {
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.gameObject.SetActive(true);
            }
        }

        UpdateSprites();
        UpdateSpriteOffsets(thickness, zOffset, diagonal);
        UpdateColor(color);
    }

    private void UpdateSprites()
    {
        monster = GetComponent<Monster>();

        foreach (tk2dSprite sprite in sprites)
        {
            sprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);

            tk2dSpriteAnimator animator = sprite.gameObject.GetComponent<tk2dSpriteAnimator>();
            animator.Library = monster.Animator.Library;
            // Playing from the monster's current clip and frame and then pausing freezes each copy
            // on the monster's exact frame. The next Update repeats this, so the copies never
            // animate on their own.
            animator.PlayFromFrame(monster.Animator.CurrentClip, monster.Animator.CurrentFrame);
            animator.Pause();
        }
    }

    public void Shutdown()
    {
        foreach (tk2dSprite sprite in sprites)
        {
            sprite.gameObject.SetActive(false);
        }
    }

    public void UpdateColor(Color color)
    {
        for (int i = 0; i < SpritesCount; i++)
        {
            sprites[i].color = color;
        }
    }

    /// <summary>
    /// Each index 0 to 3 picks one direction. With thickness 1, the plain layout gives (-1,0),
    /// (0,1), (1,0) and (0,-1), and the diagonal layout gives (-1,-1), (-1,1), (1,-1) and (1,1),
    /// all at depth zOffset.
    /// </summary>
    public void UpdateSpriteOffsets(float thickness, float zOffset = 0.1f, bool diagonal = false)
    {
        for (int i = 0; i < SpritesCount; i++)
        {
            Vector3 position = Vector3.zero;
            if (!diagonal)
            {
                switch (i)
                {
                    case 0:
                        position = new Vector3(-thickness, 0, zOffset);
                        break;

                    case 1:
                        position = new Vector3(0, thickness, zOffset);
                        break;

                    case 2:
                        position = new Vector3(thickness, 0, zOffset);
                        break;

                    case 3:
                        position = new Vector3(0, -thickness, zOffset);
                        break;
                }
            }
            else
            {
                switch (i)
                {
                    case 0:
                        position = new Vector3(-thickness, -thickness, zOffset);
                        break;

                    case 1:
                        position = new Vector3(-thickness, thickness, zOffset);
                        break;

                    case 2:
                        position = new Vector3(thickness, -thickness, zOffset);
                        break;

                    case 3:
                        position = new Vector3(thickness, thickness, zOffset);
                        break;
                }
            }
            sprites[i].transform.localPosition = position;
        }
    }

    private void Update()
    {
        UpdateSprites();
    }
}
