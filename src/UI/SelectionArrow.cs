/*
 * Empty component: its Start and Update do nothing.
 */
using UnityEngine;

public class SelectionArrow : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    }
}
