/*
 * Holds the completion icon that DuelChallengeMenu shows on finished challenges.
 */
using UnityEngine;

public class DuelChallengeMenuItem : MonoBehaviour
{
    public tk2dBaseSprite CompleteIcon;
}
