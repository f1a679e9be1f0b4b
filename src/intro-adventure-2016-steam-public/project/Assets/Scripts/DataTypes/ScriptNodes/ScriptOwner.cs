/*
 * Holds a script graph on a scene object and drives it each frame. On Awake it drops null nodes,
 * binds the remaining nodes to itself, and treats nodes with no incoming connection as starting
 * nodes. Update starts an impulse at each starting node that asks for one and has none running,
 * then steps all impulses and removes those that end. Interaction, touch, map load and combat
 * events are forwarded to starting nodes without a running impulse, which lets trigger nodes start
 * impulses on demand.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScriptOwner : MonoBehaviour {
	
	[SerializeField, HideInInspector]
	protected List<ScriptNode> nodes = new List<ScriptNode>();
	[SerializeField, HideInInspector]
	protected int NodeCounter = 1000;
	
	protected List<object> currentSelection = new List<object>();
	
	public List<ScriptNode> Nodes {
		
		get {
			return nodes;
		}
	}
	
	protected List<ScriptNode> startingNodes = new List<ScriptNode>();
	
	public List<ScriptNode> StartingNodes {
		
		get {
			return nodes;
		}
	}
	
	public List<object> CurrentSelection {
		
		get {
			return currentSelection;
		}
	}
	
	public Vector2 CurrentEditorOffset {
		
		get;
		set;
	}
	
	public float ZoomFactor {
		
		get;
		set;
	}
	
	public List<ScriptImpulse> Impulses {
		
		get;
		protected set;
	}
	
	public ScriptImpulse InteractTriggeredImpulse {
		
		get;
		protected set;
	}

	public bool UpdateInMenu;

	public void ClearImpulses()
	{
		// Gives each running node its FinishNode call, so effects such as cinematic state end,
		// before every impulse is dropped.
		foreach(ScriptImpulse impulse in Impulses)
		{
			impulse.CurrentNode.FinishNode(impulse);
			impulse.CurrentNode = null;
		}
		
		Impulses.Clear();
	}
	
	public ScriptImpulse CreateImpulse(ScriptNode startNode, ScriptNode currentNode, bool evaluationalImpulse = false)
	{
		ScriptImpulse impulse = new ScriptImpulse();
		impulse.EvaluationalImpulse = evaluationalImpulse;
		// Added before Start, so HasDedicatedImpulse already sees this start node while the first
		// nodes run.
		Impulses.Add(impulse);
		impulse.Start(startNode, currentNode, this);
		
		return impulse;
	}
	
	protected void Awake()
	{
		// Walks backwards so that RemoveAt does not skip the element after a removed one.
		for (int i = nodes.Count - 1; i >= 0; i--)
		{
			if (nodes[i] != null)
			{
				nodes[i].ScriptOwner = this;
			}
			else
			{
				nodes.RemoveAt(i);
			}
		}
		
		DetermineStartingNodes();
		Impulses = new List<ScriptImpulse>();
		
		if (GameController.Instance != null)
		{
			GameController.Instance.ScriptOwners.Add(this);
		}
	}
	
	public void Interact()
	{
		// Only impulses returned by a node's Interact are kept; with several interact triggers,
		// the last one wins.
		InteractTriggeredImpulse = null;
		
		foreach (ScriptNode node in startingNodes)
		{
			if (!HasDedicatedImpulse(node))
			{
				ScriptImpulse interactTriggeredImpulse = node.Interact();
				if (interactTriggeredImpulse != null)
				{
					InteractTriggeredImpulse = interactTriggeredImpulse;
				}
			}
		}
	}
	
	public bool CanInteract()
	{
		foreach (ScriptNode node in startingNodes)
		{
			if (node.CanInteract())
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void FinishCombat(bool wonCombat)
	{
		foreach (ScriptNode node in startingNodes)
		{
			if (!HasDedicatedImpulse(node))
			{
				node.FinishCombat(wonCombat);
			}
		}
	}
	
	public void StartCombatScreen()
	{
		foreach (ScriptNode node in startingNodes)
		{
			if (!HasDedicatedImpulse(node))
			{
				node.StartCombatScreen();
			}
		}
	}

	public void MonsterEndCombatTurn()
	{
		foreach (ScriptNode node in startingNodes)
		{
			if(!HasDedicatedImpulse(node))
			{
				node.MonsterEndCombatTurn();
			}
		}
	}

	public void Touch()
	{
		foreach (ScriptNode node in startingNodes)
		{
			if (!HasDedicatedImpulse(node))
			{
				node.Touch();
			}
		}
	}
	
	protected void Start()
	{
		if (GameController.Instance == null)
			return;

		foreach (ScriptNode node in startingNodes)
		{
			if (!HasDedicatedImpulse(node))
			{
				node.MapLoaded();
			}
		}
	}

	protected void Update()
	{
		if (GameController.Instance == null)
			return;
		
		// Script execution pauses while the in-game menu list is open, unless UpdateInMenu is set.
		if (!UpdateInMenu && UIController.Instance.IngameMenu.BaseMenu.MenuList.IsOpen)
		{
			return;
		}

		if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring) || GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat) || GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Cinematic) || GameStateManager.Instance.State.IsState(GameStateManager.GameStates.PreparingChangeScene) || GameStateManager.Instance.State.IsState(GameStateManager.GameStates.IngameMenu)){

			foreach (ScriptNode node in startingNodes)
			{
				// Each starting node has at most one impulse of its own at a time. Triggers return
				// false from ShouldStartImpulse and start only through events.
				if (node.ShouldStartImpulse() && !HasDedicatedImpulse(node))
				{
					CreateImpulse(node, node);
				}
			}
			
			// Walks backwards so UpdateImpulse can remove the current entry. Impulses appended
			// during the loop are not stepped until the next frame.
			for (int i = Impulses.Count - 1; i >= 0; i--)
			{
				ScriptImpulse impulse = Impulses[i];
				UpdateImpulse(impulse);
			}
		}
	}
	
	public void UpdateImpulse(ScriptImpulse impulse)
	{
		if (!impulse.UpdateImpulse())
		{
			Impulses.Remove(impulse);
		}
	}
	
	/// <summary>
	/// Matches on StartNode, so parallel branches spawned from a start node also count as that
	/// node's impulse.
	/// </summary>
	protected bool HasDedicatedImpulse(ScriptNode node)
	{
		foreach (ScriptImpulse impulse in Impulses)
		{
			if (impulse.StartNode == node)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Starts from all nodes and removes every connection target, so a node connected only to
	/// itself is not a starting node.
	/// </summary>
	protected void DetermineStartingNodes()
	{
		startingNodes.AddRange(nodes);
		
		foreach (ScriptNode node in Nodes)
		{
			if(node == null)
				continue;
			
			foreach(ConnectionSlot connectionSlot in node.Connections) {
				
				foreach(ScriptNode connectedNode in connectionSlot.Connections) {
					startingNodes.Remove(connectedNode);
				}
			}
		}
	}
	
	/// <summary>
	/// Requires the exact type T, so subclasses do not match; returns null if no node matches.
	/// </summary>
	public T GetNode<T>() where T : ScriptNode
	{
		foreach (ScriptNode node in Nodes)
		{
			if (node.GetType() == typeof(T))
			{
				return (T)node;
			}
		}
		
		return null;
	}
}
