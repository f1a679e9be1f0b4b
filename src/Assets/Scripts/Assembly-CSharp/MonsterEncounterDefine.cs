/*
 * Holds a list of encounter configurations and picks one of them at random, in proportion to each
 * entry's weight. MonsterEncounter calls GetRandomConfig through its RandomMonsters reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterEncounterDefine : MonoBehaviour
{
	[SerializeField]
	private List<MonsterEncounter.EncounterConfig> EncounterDefinitions;

	[HideInInspector]
	[SerializeField]
	private int oldEncounterDefinionsSize;

	/// <summary>
	/// New list entries added in the inspector get SetDefaults: level 1, weight 1 and three empty
	/// monster slots. The stored old size marks which entries are new.
	/// </summary>
	private void OnValidate()
	{
		if (EncounterDefinitions.Count > oldEncounterDefinionsSize)
		{
			for (int i = oldEncounterDefinionsSize; i < EncounterDefinitions.Count; i++)
			{
				EncounterDefinitions[i].SetDefaults();
			}
		}
		oldEncounterDefinionsSize = EncounterDefinitions.Count;
	}

	public MonsterEncounter.EncounterConfig GetRandomConfig()
	{
		float totalWeight = 0f;
		foreach (MonsterEncounter.EncounterConfig encounterDefinition in EncounterDefinitions)
		{
			totalWeight += encounterDefinition.weight;
		}
		// The draw falls in exactly one entry's stretch of the summed weights. For example,
		// weights 1 and 3 give a total of 4; a draw of 2.5 passes 1 and falls under 4, so the
		// second entry is returned.
		float randomWeight = Random.Range(0f, totalWeight);
		float cumulativeWeight = 0f;
		foreach (MonsterEncounter.EncounterConfig candidateDefinition in EncounterDefinitions)
		{
			cumulativeWeight += candidateDefinition.weight;
			if (randomWeight < cumulativeWeight)
			{
				return candidateDefinition;
			}
		}
		return EncounterDefinitions[0];
	}
}
