/*
 * Runs one thread of execution through a ScriptOwner's node graph. Start begins at a node, and
 * each UpdateImpulse re-evaluates the current node and updates it. When the node is finished, the
 * impulse advances along the slot the node reports: it starts the first target itself and spawns
 * parallel impulses, sharing the same StartNode, for the rest. A node whose Evaluate fails ends
 * the impulse unless a selector registered as CallbackOnFail retries it. In evaluational mode the
 * impulse stops at the first action node and only records, through FoundAction, that one was
 * reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScriptImpulse {
	
	public ScriptOwner ScriptOwner {
		
		get;
		protected set;
	}
	
	public ScriptNode CurrentNode {
		
		get;
		set;
	}
	
	public ScriptNode StartNode {
		
		get;
		protected set;
	}
	
	public ScriptNode CallbackOnFail {
		
		get;
		set;
	}
	
	public bool LockContinue {
		
		get;
		set;
	}
	
	public bool EvaluationalImpulse {
		
		get;
		set;
	}
	
	public bool FoundAction {
		
		get;
		set;
	}
	
	public void Start(ScriptNode startNode, ScriptNode currentNode, ScriptOwner scriptOwner)
	{
		StartNode = startNode;
		CurrentNode = currentNode;
		ScriptOwner = scriptOwner;
		
		StartCurrentNode();
	}
	
	public bool UpdateImpulse()
	{
		if (CurrentNode != null && EvaluateCurrentNode())
		{
			CurrentNode.Update();
			CheckNodeFinish();
			return true;
		}
		
		return false;
	}
	
	private bool EvaluateCurrentNode()
	{
		if (CurrentNode == null)
		{
			return false;
		}
		
		if (CurrentNode.Evaluate())
		{
			// Reaching an action commits the branch, so an earlier selector no longer catches
			// later failures.
			if (!(CurrentNode is ScriptCondition) && !(CurrentNode is ScriptSelector) && !(CurrentNode is MissionTrigger))
			{
				CallbackOnFail = null;
			}
			return true;
		}
		else
		{
			CurrentNode = null;
			
			if (CallbackOnFail != null)
			{
				CallbackOnFail.ImpulseFailedCallback(this);
				// The callback may set CurrentNode back to itself, so evaluation repeats on that
				// node.
				return EvaluateCurrentNode();
			}
		}
		
		return false;
	}
	
	protected void CheckNodeFinish()
	{
		// Trigger next node if finished
		if (CurrentNode.IsFinished() && !LockContinue)
		{
			List<ScriptNode> nextNodes = CurrentNode.GetConnections(CurrentNode.GetImpulseConnectionIndex());
			CurrentNode.FinishNode(this);
			
			if (nextNodes.Count > 0)
			{
				CurrentNode = nextNodes[0];
				StartCurrentNode();
				
				for (int i = 1; i < nextNodes.Count; i++)
				{
					// Parallel execution
					ScriptOwner.CreateImpulse(StartNode, nextNodes[i]);
				}
			}
			else
			{
				CurrentNode = null;
			}
		}
	}
	
	protected void StartCurrentNode()
	{
		if (EvaluationalImpulse && !(CurrentNode is ScriptCondition) && !(CurrentNode is ScriptSelector) && !(CurrentNode is MissionTrigger))
		{
			CurrentNode = null;
			FoundAction = true;
			return;
		}
		
		CurrentNode.ScriptOwner = ScriptOwner;
		CurrentNode.Clear();
		CurrentNode.StartNode(this);
		if (EvaluateCurrentNode())
		{
			CheckNodeFinish();
		}
	}
	
	public bool IsFinished()
	{
		return CurrentNode == null;
	}
}
