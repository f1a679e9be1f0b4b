/*
 * Destroys its game object once the tk2d sprite animator fetched in Awake stops playing, checked
 * every frame.
 */
using UnityEngine;

class AnimationAutoDestroyer : MonoBehaviour
{
    private tk2dSpriteAnimator animator;

    public void Awake()
    {
        animator = GetComponent<tk2dSpriteAnimator>();
    }

    public void Update()
    {
        if (!animator.Playing)
        {
            Destroy(gameObject);
        }
    }
}
