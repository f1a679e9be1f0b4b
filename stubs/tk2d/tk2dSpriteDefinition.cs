// Stand-in for 2D Toolkit: tk2dSpriteDefinition, one named sprite of a collection and its collider kind.
using System;

[Serializable]
public class tk2dSpriteDefinition
{
	public enum ColliderType { None, Box, Custom, Mesh }

	public string name;
	public ColliderType colliderType;
}
