// Stand-in for 2D Toolkit: tk2dBaseSprite, a sprite of a sprite collection; keeps what the game sets (sprite, colour, size, scale, anchor, flip, shift).
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { MiddleLeft, MiddleCenter, MiddleRight }

	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = Color.white;
	/// <summary>Size in pixels before scale; the bounds are made from it.</summary>
	public Vector2 dimensions;
	public Vector3 scale = Vector3.one;
	public Anchor anchor = Anchor.MiddleCenter;
	public bool FlipX;
	public bool FlipY;
	public EShift Shift;

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return Collection != null && spriteId >= 0 && spriteId < Collection.spriteDefinitions.Length ? Collection.spriteDefinitions[spriteId] : null; }
	}

	public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		Collection = newCollection;
		spriteId = newSpriteId;
	}

	public bool SetSprite(string spriteName) { return SetSprite(Collection, spriteName); }

	/// <summary>Looks the name up in the collection's definitions; an unknown name leaves the sprite as it was.</summary>
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		int id = newCollection != null ? newCollection.GetSpriteIdByName(spriteName) : -1;
		if (id < 0)
		{
			Debug.LogError("tk2d: no sprite named " + spriteName);
			return false;
		}
		SetSprite(newCollection, id);
		return true;
	}

	public Bounds GetBounds() { return GetUntrimmedBounds(); }

	/// <summary>Local bounds: dimensions times scale, placed by the anchor.</summary>
	public Bounds GetUntrimmedBounds()
	{
		Vector3 size = new Vector3(Mathf.Abs(dimensions.x * scale.x), Mathf.Abs(dimensions.y * scale.y), 0f);
		float shift = anchor == Anchor.MiddleLeft ? 0.5f : anchor == Anchor.MiddleRight ? -0.5f : 0f;
		return new Bounds(new Vector3(size.x * shift, 0f, 0f), size);
	}
}
