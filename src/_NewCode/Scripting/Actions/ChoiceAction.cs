/*
 * Script node that shows a localized multi-choice popup and sends the impulse out of the
 * connection slot that matches the picked option. When IndexVariable is set, it both preselects
 * the option and records the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ChoiceAction : ScriptAction
{
	public string Title;
	public List<string> Options;
	public string IndexVariable = string.Empty;
	public bool AllowCancel;

	protected int selectionOption;

	public override void StartNode(ScriptImpulse impulse)
	{
		string[] labels = Options.ToArray();

		for (int i=0; i<Options.Count; i++)
		{
			labels[i] = Utils.LocalizeString(labels[i]);
		}				

		int selectedIndex = 0;

		if (IndexVariable != string.Empty)
		{
			selectedIndex = ProgressManager.Instance.GetInt(IndexVariable);
		}

		UIController.Instance.MultiChoicePopup.Open(AllowCancel, OnChoiceSelected, Utils.LocalizeString(Title), selectedIndex, labels);
	}

	public override int ConnectionSlots
	{
		get
		{
			if (Options == null)
			{
				return 1;
			}

			// One slot per option and never fewer than one, so an empty or null list still has an
			// exit.
			return Mathf.Max(1,Options.Count);
		}
	}

	public override int GetImpulseConnectionIndex()
	{
		return selectionOption;
	}

	protected void OnChoiceSelected(int selectedIndex)
	{
		// A cancel arrives as a negative index and is mapped to the last option. For example,
		// three options and a cancel give slot 2, so the last entry doubles as the cancel branch.
		if (AllowCancel && selectedIndex < 0)
		{
			selectedIndex = Options.Count - 1;
		}

		if (IndexVariable != string.Empty)
		{
			ProgressManager.Instance.SetInt(IndexVariable, selectedIndex);
		}

		selectionOption = selectedIndex;
		Finish();
	}
}
