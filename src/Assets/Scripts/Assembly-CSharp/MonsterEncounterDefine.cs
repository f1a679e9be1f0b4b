using System.Collections.Generic;
using UnityEngine;

public class MonsterEncounterDefine : MonoBehaviour
{
	[SerializeField]
	private List<MonsterEncounter.EncounterConfig> EncounterDefinitions;

	[HideInInspector]
	[SerializeField]
	private int oldEncounterDefinionsSize;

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
		float num = 0f;
		foreach (MonsterEncounter.EncounterConfig encounterDefinition in EncounterDefinitions)
		{
			num += encounterDefinition.weight;
		}
		float num2 = Random.Range(0f, num);
		float num3 = 0f;
		foreach (MonsterEncounter.EncounterConfig encounterDefinition2 in EncounterDefinitions)
		{
			num3 += encounterDefinition2.weight;
			if (num2 < num3)
			{
				return encounterDefinition2;
			}
		}
		return EncounterDefinitions[0];
	}
}
