/*
 * Holds the text label shown beside a status skill entry.
 */
using UnityEngine;

public class StatusSkillMenuItem : MonoBehaviour
{
	public tk2dTextMesh Text;
}
