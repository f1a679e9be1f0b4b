/*
 * On start, moves the tower by Offset once for each listed progress flag that is set. For example,
 * three set flags move it by three times Offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class SunPalaceTower : MonoBehaviour
{
    public Vector3 Offset;
    public List<string> BoolSwitchNames;

    void Start()
    {
        if( GameController.Instance == null )
        {
            return;
        }

        foreach (string boolSwitch in BoolSwitchNames)
        {
            if (ProgressManager.Instance.GetBool(boolSwitch))
            {
                transform.localPosition += Offset;
            }
        }
    }
}
