/*
 * Adds physics to a monster that never moves and plays its chest animation on Start.
 */
using UnityEngine;

public class MonsterMimicBehavior : MonsterBehavior 
{
	private void Awake()
	{
		monster = GetComponent<Monster>();
        PhysObject = gameObject.AddComponent<PhysicalObject>();
	}

    private void Start()
    {
        monster.PlayAnimation("chest");
    }
}
