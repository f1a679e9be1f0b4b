// Stand-in for 2D Toolkit: tk2dSpriteCollectionData, the sprite definitions a sprite's id indexes.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// <summary>Index of the definition with this name, or -1.</summary>
	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
				return i;
		}
		return -1;
	}
}
