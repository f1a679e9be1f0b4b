/*
 * Only stores LeafCount, Duration and Delay settings; it defines no behaviour.
 */
using UnityEngine;

public class ActionRotatingProjectile : MonoBehaviour
{
    public int LeafCount = 50;
    public float Duration = 1.5f;
    public float Delay = 0.5f;

}
