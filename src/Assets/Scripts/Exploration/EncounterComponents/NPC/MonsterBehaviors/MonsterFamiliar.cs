/*
 * Inspector data naming a familiar and its type.
 */
using UnityEngine;

public class MonsterFamiliar : MonoBehaviour
{
    public string PredefinedName;
    public string FamiliarTypeName;
    public EFamiliar FamiliarType;
}
