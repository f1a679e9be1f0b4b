using UnityEngine;

public interface ISelectionViewSelectable
{
	tk2dBaseSprite GetBoundingSprite();

	Vector3 GetTargetPosition();

	Vector3 GetArrowOffset();
}
