// Stand-in for the Unity engine: InputField, a single-line text entry. While focused it takes the characters typed each frame
// (Input.inputString; '\b' deletes, '\n'/'\r' ends the edit) and Escape cancels the edit (restoring the text it started with).
// As in Unity, ActivateInputField focuses it at its next LateUpdate, which takes no input yet.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : MonoBehaviour
	{
		string currentText = "";
		string originalText = "";
		bool activateNext;

		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnValidateInput onValidateInput { get; set; }
		/// <summary>Most characters the text may hold; 0 for no limit.</summary>
		public int characterLimit { get; set; }
		public bool isFocused { get; private set; }
		public bool wasCanceled { get; private set; }

		/// <summary>The text; setting it cuts it to characterLimit and reports a change to onValueChanged.</summary>
		public string text
		{
			get { return currentText; }
			set
			{
				string newText = value ?? "";
				if (characterLimit > 0 && newText.Length > characterLimit)
					newText = newText.Substring(0, characterLimit);
				if (newText == currentText)
					return;
				currentText = newText;
				onValueChanged.Invoke(currentText);
			}
		}

		public void ActivateInputField()
		{
			activateNext = !isFocused;
		}

		/// <summary>Ends the edit: a cancelled edit gets its starting text back; onEndEdit gets the final text.</summary>
		public void DeactivateInputField()
		{
			activateNext = false;
			if (!isFocused)
				return;
			isFocused = false;
			if (wasCanceled)
				text = originalText;
			onEndEdit.Invoke(currentText);
		}

		void LateUpdate()
		{
			if (activateNext)
			{
				activateNext = false;
				isFocused = true;
				wasCanceled = false;
				originalText = currentText;
				return;
			}
			if (!isFocused)
				return;
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				wasCanceled = true;
				DeactivateInputField();
				return;
			}
			foreach (char c in Input.inputString)
			{
				if (c == '\b')
				{
					if (currentText.Length > 0)
						text = currentText.Substring(0, currentText.Length - 1);
				}
				else if (c == '\n' || c == '\r')
				{
					DeactivateInputField();
					return;
				}
				else
					Append(c);
			}
		}

		void Append(char input)
		{
			if (characterLimit > 0 && currentText.Length >= characterLimit)
				return;
			if (onValidateInput != null)
				input = onValidateInput(currentText, currentText.Length, input);
			if (input != '\0')
				text = currentText + input;
		}
	}
}
