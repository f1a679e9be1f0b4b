using UnityEngine;

//Ghosting effect at the start of an action
public class ActionStartEffect : MonoBehaviour {
	private int cloneCount;

	public void StartAction() {
		cloneCount = 0;
		StartClone ();
		//Spawn clones up until the tween delay time
		for (int x = 0; x < 5; x++) {
			Timer.StartTimer(this.gameObject, 0.125f * (x+1), new Timer.TimeoutFunction(StartClone));
		}
	}

	private void StartClone() {
		GameObject clone = new GameObject ();
		Monster m = GetComponent<Monster> ();

		tk2dSprite cloneSprite = clone.AddComponent<tk2dSprite> ();
		tk2dBaseSprite cloneTarget = GetComponent<tk2dBaseSprite> ();
		cloneSprite.SetSprite (cloneTarget.Collection, cloneTarget.spriteId);

		cloneSprite.FlipX = transform.localScale.x == -1f;

		Color endColor = Color.white;
		if (cloneCount > 2) {
			endColor.a = 1f - (cloneCount - 2) * 0.2f;
		}
		ColorTween.StartTween (clone, endColor, new Color (endColor.r, endColor.g, endColor.b, 0f), 0.5f, ColorTween.Type.Linear);
		ScaleTween.StartTween (clone, Vector2.one, Vector2.one * 4, 0.5f, ScaleTween.Type.Linear);
		clone.transform.position = transform.position + new Vector3(0f, 0f, 0.09f - 0.01f * cloneCount);
		if (m != null && m.CenterOffset != Vector2.zero) {
			Vector2 size = m.Sprite.GetUntrimmedBounds().size;
			PositionTween.StartTween (clone, clone.transform.position, 
				clone.transform.position - new Vector3 (size.x * m.CenterOffset.x * m.Direction, size.y * m.CenterOffset.y, 0f) * 4f, 
				0.5f, PositionTween.Type.Linear);
		}

		AutoDestroyer destroyer = clone.AddComponent<AutoDestroyer> ();
		destroyer.DestroyTimer = 0.5f;

		cloneCount++;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void DestroyClone() {
		Destroy (gameObject);
	}
}
