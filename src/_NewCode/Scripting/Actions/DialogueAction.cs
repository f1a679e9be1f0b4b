/*
 * Opens the dialogue view for the NPC on the narrator target, with localized text and title. The
 * node finishes only when the view calls back.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogueAction : ScriptAction
{
    public GameObject Narrator;

	[TextArea]
	public string Text = "Dialogue text";

	public string Title;
	public bool IsNarration;
	public float AutoCloseTime;
	public Vector2 Offset;

	public bool UseCenterPosition
	{
		get;
		set;
	}

	public override void StartNode(ScriptImpulse impulse)
	{
		NPC npc = GetTarget(Narrator).GetComponent<NPC>();
		// The view receives the negation of UseCenterPosition, so with its default of false the
		// view is passed true.
		DialogueView.Instance.Open(npc, Utils.LocalizeString(Text), Utils.LocalizeString(Title), OnDialogueFinished, IsNarration, AutoCloseTime, ! UseCenterPosition, Offset);
	}

	protected void OnDialogueFinished()
	{
		Finish();
	}
}
