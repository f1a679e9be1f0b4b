/*
 * Serializable record pairing a points requirement and quantity with reward objects.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RewardData
{
	public int PointsRequired;
	public int Quantity;
	public List<GameObject> Rewards;
}
