using UnityEngine;

/// <summary>
/// Queue item that runs a stored callback with its Target monster; the delegate must be set before
/// the item fires.
/// </summary>
public class DelegateQueueItem : ActionQueueItem
{
	public delegate void TriggerQueueItem(BaseAction action, Monster target);

	public TriggerQueueItem TriggerQueueItemDelegate
	{
		get;
		set;
	}

	public Monster Target
	{
		get;
		set;
	}

	public override void Execute (BaseAction action)
	{
		TriggerQueueItemDelegate(action, Target);
	}
}
