/*
 * Inspector-assigned prefabs for the selection arrow and the four damage displays; nothing runs
 * per frame.
 */
using UnityEngine;

public class UIPrefabs : MonoBehaviour {

    public GameObject SelectionArrow;
    public GameObject DamageNormal;
    public GameObject DamageHeal;
    public GameObject DamageMana;
    public GameObject DamageCritical;

    void Start()
    {
        
    }

    void Update()
    {

    }
}
