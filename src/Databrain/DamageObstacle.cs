using UnityEngine;

public class DamageObstacle : MonoBehaviour
{
}
