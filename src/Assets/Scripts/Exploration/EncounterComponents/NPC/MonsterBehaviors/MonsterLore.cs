/*
 * Inspector text and stat-panel corner for a monster's lore display.
 */
using UnityEngine;

public class MonsterLore : MonoBehaviour
{
    public enum EMonsterStatsAnchor
    {
        BottomLeft = 0,
        BottomRight = 1,
        TopLeft = 2,
        TopRight = 3,
    }

    [TextArea(3, 30)]
    public string Bio;
    [TextArea(3, 30)]
    public string History;
    public EMonsterStatsAnchor StatOrientation;
}
