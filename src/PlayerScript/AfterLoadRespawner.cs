using UnityEngine;

public class AfterLoadRespawner : MonoBehaviour
{
}
