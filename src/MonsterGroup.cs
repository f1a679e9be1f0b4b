/*
 * Component whose Start and Update are empty; it does nothing at runtime.
 */
using UnityEngine;

public class MonsterGroup : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
