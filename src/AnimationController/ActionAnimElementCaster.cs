/*
 * Variant that anchors every element at the caster instead of the target, and can tilt it toward
 * the target.
 */
using UnityEngine;

public class ActionAnimElementCaster : ActionAnimElement
{
    public bool RotateTowardsEnemy;

    protected override Vector3 GetTargetPosition(Monster monster)
    {
        return Utils.GetOrientationPosition(action.Caster, Orientation);
    }

    protected override void PlayAnimElement(Monster monster)
    {
        base.PlayAnimElement(monster);
        // Overwrites the Target the base method set, so the element belongs to the caster.
        GOs[GOs.Count - 1].GetComponent<AnimElement>().Target = action.Caster;

        if (RotateTowardsEnemy)
        {
            AnimElement ge = GOs[GOs.Count - 1].GetComponent<AnimElement>();
            Vector3 gePos = GetTargetPosition(monster);
            Vector3 targetPos = base.GetTargetPosition(action.Target as Monster);
            // Uses a third of the angle between the two positions taken as vectors. It is signed
            // by the caster's direction and by whether the target sits above or below.
            float angle = Vector3.Angle(gePos, targetPos) * action.Caster.Direction / 3;
            ge.transform.Rotate(new Vector3(0, 0, angle * Mathf.Sign(targetPos.y - gePos.y)));
        }
    }
}
