using UnityEngine;

public class BreakablePlatform : MonoBehaviour
{
}
