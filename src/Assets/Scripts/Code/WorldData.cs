/*
 * Holds the world's maps, referenceable objects and localisation entries, with dictionaries built
 * from those lists for lookups by ID and key. BuildReferenceablesCache must run before the lookup
 * methods return anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldData : MonoBehaviour {
	public List<MapData> Maps;
	public List<Referenceable> Referenceables = new List<Referenceable>();
	public List<LocaDataEntry> LocaData = new List<LocaDataEntry>();

	protected Dictionary<int, Referenceable> ReferenceableCache = new Dictionary<int, Referenceable>();
	protected Dictionary<string, LocaDataEntry> LocaDictionary = new Dictionary<string, LocaDataEntry>();

	[ReadOnly]
	public int MapIdCounter;
	public int ReferenceableCounter;

	public T GetReferenceable<T>(int id) where T : Referenceable {
		// Returns null when the ID is unknown or the object is not a T.
		return GetReferenceable(id) as T;
	}

	public Referenceable GetReferenceable(int id) {
		if(ReferenceableCache.ContainsKey(id)) {
			return ReferenceableCache[id];
		}
		return null;
	}

	public void BuildReferenceablesCache() {
		// Runs only while the cache is empty, so later calls do nothing; null entries are skipped,
		// and a duplicate ID throws from Dictionary.Add.
		if(ReferenceableCache.Count == 0) {
			foreach(Referenceable referenceable in Referenceables) {
				if(referenceable != null) {
					ReferenceableCache.Add(referenceable.ID, referenceable);	
					referenceable.Initialize();
				}
			}
			BuildLocaDictionary();
		}
	}

	public void BuildLocaDictionary() {
		LocaDictionary.Clear();
		foreach(LocaDataEntry locaEntry in LocaData) {
			LocaDictionary.Add(locaEntry.Key, locaEntry);
		}
	}

	public LocaDataEntry GetLocaData(string key) {
		if(LocaDictionary.ContainsKey(key)) {
			return LocaDictionary[key];
		}
		return null;
	}

	public MapData GetMapDataBySceneName(string sceneName) {
		foreach(MapData mapData in Maps) {
			// Returns the first map whose SceneName matches exactly, or null if none does.
			if(mapData.SceneName == sceneName) {
				return mapData;
			}
		}
		return null;
	}
}
