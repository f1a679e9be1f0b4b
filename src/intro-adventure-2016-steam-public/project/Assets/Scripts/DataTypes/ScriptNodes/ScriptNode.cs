/*
 * Defines the node type for the script graphs run by ScriptOwner and ScriptImpulse. Each node
 * stores its outgoing connections as a list of slots, each holding target nodes, along with an
 * editor position and an ID. Impulses call StartNode once, then Evaluate before each Update, and
 * IsFinished and FinishNode when advancing. ScriptOwner forwards event hooks to starting nodes. By
 * default a node passes Evaluate and counts as finished only after Finish is called.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ConnectionSlot {
	
	public List<ScriptNode> Connections = new List<ScriptNode>();
}

[System.Serializable]
public abstract class ScriptNode : ScriptableObject {
	
	public static float SNAP_SIZE = 20;
	
	public ScriptOwner ScriptOwner {
		
		get;
		set;
	}
	
	[HideInInspector]
	public Vector2 EditorPos;
	[HideInInspector]
	public List<ConnectionSlot> Connections;
	[HideInInspector]
	public int ID;
	
	protected bool finished;
	
	public virtual int ConnectionSlots {
		
		get {
			return 1;
		}
	}
	
	public virtual Color GetConnectionColor(int connectionSlot)
	{
		return Color.white;
	}
	
	/// <summary>
	/// Grows the slot list on demand so any non-negative index is valid: asking for slot 3 on a
	/// node with one slot adds three empty slots and returns the last one.
	/// </summary>
	public List<ScriptNode> GetConnections(int slotIndex)
	{
		if (Connections == null)
		{
			Connections = new List<ConnectionSlot>();
		}
		while (slotIndex >= Connections.Count)
		{
			Connections.Add(new ConnectionSlot());
		}
		
		return Connections[slotIndex].Connections;
	}
	
	/// <summary>
	/// Impulses call this before StartNode, so a node that is reached again starts unfinished.
	/// </summary>
	public void Clear()
	{
		finished = false;
	}

	protected void StartCinematic()
	{
		GameStateManager.Instance.StartCinematic(this);
	}
	
	protected void EndCinematic()
	{
		GameStateManager.Instance.EndCinematic(this);
	}
	
	public virtual void StartNode(ScriptImpulse impulse) {
	}
	
	public virtual void FinishNode(ScriptImpulse impulse) {
	}
	
	public virtual void Update() {
	}
	
	public virtual bool Evaluate()
	{
		return true;
	}
	
	public virtual bool IsFinished()
	{
		return finished;
	}

	public virtual void Finish()
	{
		finished = true;
	}
	
	public virtual ScriptImpulse Interact()
	{
		return null;
	}
	
	public virtual bool CanInteract()
	{
		return false;
	}
	
	public virtual void Touch()
	{
	}

	public virtual void MapLoaded()
	{
	}
	
	public virtual void FinishCombat(bool wonCombat)
	{
	}
	
	public virtual void StartCombatScreen()
	{		
	}

	public virtual void MonsterEndCombatTurn()
	{
	}

	public virtual int GetImpulseConnectionIndex()
	{
		return 0;
	}
	
	public virtual bool ShouldStartImpulse()
	{
		return true;
	}
	
	public virtual void ImpulseFailedCallback(ScriptImpulse impulse)
	{
	}
	
	/// <summary>
	/// Resolves the scene object a node acts on. A familiar target maps to the FamiliarNPC of the
	/// same type, or null if none is found. Keeper maps to the player's follower, and the player's
	/// own familiar type is looked up as Wolf. A player target maps to the live player. With no
	/// target, the global script uses the follower and any other script uses its owner's object.
	/// </summary>
	public GameObject GetTarget(GameObject Target)
	{
		if (Target != null)
		{
			if (Target.GetComponent<MonsterFamiliar>() != null && PlayerController.Instance != null)
			{
				EFamiliar familiarType = Target.GetComponent<MonsterFamiliar>().FamiliarType;
				if (familiarType == EFamiliar.Keeper)
				{
					return PlayerController.Instance.Follower.gameObject;
				}
				else if (familiarType == PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().FamiliarType)
				{
					familiarType = EFamiliar.Wolf;
				}
				
				foreach (GameObject go in GameObject.FindObjectsOfType(typeof(GameObject)))
					{
						if(go.GetComponent<FamiliarNPC>()!=null)
						{
						    MonsterFamiliar familiar = go.GetComponent<FamiliarNPC>().Monster.GetComponent<MonsterFamiliar>();
                            if (familiar != null && familiar.FamiliarType == familiarType)
						    {
							    return go;
						    }
                        }
					}
				
				return null;
			}
			else if (Target.GetComponent<PlayerController>() != null && PlayerController.Instance != null)
			{
				return PlayerController.Instance.gameObject;
			}
			else
			{
				return Target;
			}
		}
		else if (ScriptOwner == GameController.Instance.GlobalScript)
		{
			return PlayerController.Instance.Follower.gameObject;
		}
		else
		{
			return ScriptOwner.gameObject;
		}
	}
}
