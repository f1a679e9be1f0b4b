using UnityEngine;
using System.Collections.Generic;

//A fake object so that we can contain multiple goblins with the selection arrows
public class AllSelectionProxy : MonoBehaviour, ISelectionViewSelectable {
	public tk2dSlicedSprite Sprite;

	protected List<Monster> targets;

	public tk2dBaseSprite GetBoundingSprite() {
		return Sprite;
	}

	public Vector3 GetTargetPosition() {
		return transform.position;
	}

	public virtual Vector3 GetArrowOffset() {
		return Vector3.zero;
	}

	//This gets the bounding box around the provided set of goblins and places the proxy view there
	public void SetupProxy(List<Monster> monsters) {
		targets = monsters;
		Vector3 topCorner = new Vector3 (float.MaxValue, float.MaxValue, -1f);
		Vector3 bottomCorner = new Vector3 (float.MinValue, float.MinValue, -1f);

		foreach (Monster m in monsters) {
			Rect bounds = m.GetBounds();
			topCorner.x = Mathf.Min(topCorner.x, bounds.min.x);
			topCorner.y = Mathf.Min(topCorner.y, bounds.min.y);
			
			bottomCorner.x = Mathf.Max(bottomCorner.x, bounds.max.x);
			bottomCorner.y = Mathf.Max(bottomCorner.y, bounds.max.y);
		}
		
		transform.position = topCorner + ((bottomCorner - topCorner) / 2f);
		Sprite.dimensions = bottomCorner - topCorner;
	}

	public List<Monster> GetTargets() {
		return targets;
	}
}
