/*
 * A lever that raises or lowers a stored platform level, shown as a three-choice Up/Down/Cancel
 * popup. The level is a progress int kept between MinValue and MaxValue.
 */
using UnityEngine;

public class UpDownSwitch : Interactable
{
	public string VariableName;
	public int MinValue;
	public int MaxValue = 4;

	public AudioClip Lever;
	public AudioClip Chains;
	
	public override void Interact()
	{
		MultiChoicePopup.Instance.Open(true, OptionSelected, Utils.LOCA("Move Platform", ELoca.UI), 0, Utils.LOCA("Up", ELoca.UI), Utils.LOCA("Down", ELoca.UI), Utils.LOCA("Cancel", ELoca.UI));
	}

	public override bool ConsumesInteraction() { return true; }

	protected void OptionSelected(int index)
	{
		// The level is read fresh on each choice. Index 2 (Cancel) changes nothing.
		int stringValue = ProgressManager.Instance.GetInt(VariableName);
		if (index == 0)
		{
			// At the upper bound nothing changes and a message is shown instead. Example: with
			// MaxValue 4 and a stored 4, Up only shows "Nothing happened".
			if (stringValue < MaxValue)
			{
				ProgressManager.Instance.SetInt(VariableName, stringValue + 1);
				GetComponent<tk2dSpriteAnimator>().Play("PullLeft");
				SFXController.Instance.PlaySFX(Lever);
				// The chains sound follows the lever sound after half a second.
				Timer.StartTimer(gameObject, 0.5f, LeverSFX);
			}
			else
			{
				PopupController.Instance.ShowMessage(Utils.LOCA("Move Platform", ELoca.UI), Utils.LOCA("Nothing happened", ELoca.UI));
			}
		}
		else if (index == 1)
		{
			if (stringValue > MinValue)
			{
				ProgressManager.Instance.SetInt(VariableName, stringValue - 1);
				GetComponent<tk2dSpriteAnimator>().Play("PullRight");
				SFXController.Instance.PlaySFX(Lever);
				Timer.StartTimer(gameObject, 0.5f, LeverSFX);

			}
			else
			{
				PopupController.Instance.ShowMessage(Utils.LOCA("Move Platform", ELoca.UI), Utils.LOCA("Nothing happened", ELoca.UI));
			}
		}
	}

	protected void LeverSFX()
	{
		SFXController.Instance.PlaySFX(Chains);
	}
}
