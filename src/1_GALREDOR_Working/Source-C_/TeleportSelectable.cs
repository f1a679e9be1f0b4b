/*
 * Selectable marker tied to a MinimapEntry, reporting its sprite for bounds, its world position as
 * the target, and no arrow offset unless a subclass overrides GetArrowOffset.
 */
using UnityEngine;

public class TeleportSelectable : MonoBehaviour, ISelectionViewSelectable
{
    public MinimapEntry MinimapEntry { get; set; }
    public tk2dBaseSprite BoundingSprite;

    public tk2dBaseSprite GetBoundingSprite()
    {
        return BoundingSprite;
    }

    public Vector3 GetTargetPosition()
    {
        return transform.position;
    }

    public virtual Vector3 GetArrowOffset()
    {
        return Vector3.zero;
    }
}
