using UnityEngine;

[System.Serializable]
public class DoorEntry {
	public Vector2 Position;
	public EDirection Direction;
	public bool Invisible;
}
