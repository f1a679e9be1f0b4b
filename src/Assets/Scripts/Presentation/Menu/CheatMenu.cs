using UnityEngine;

public class CheatMenu : MonoBehaviour
{
}
