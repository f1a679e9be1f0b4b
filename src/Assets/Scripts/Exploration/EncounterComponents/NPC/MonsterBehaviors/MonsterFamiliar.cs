using UnityEngine;
using PixelCrushers.DialogueSystem;

public class MonsterFamiliar : MonoBehaviour
{
    public string PredefinedName;
    public string FamiliarTypeName;
    public EFamiliar FamiliarType;
}
