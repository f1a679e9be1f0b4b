/*
 * Keeps an MSInputField selected and focused while this object is active, so typing goes straight
 * into it. Activate fills the text and enables the object, and OnEnable then selects the field.
 * Update activates the field on the next frame, and on later frames it takes selection and focus
 * back whenever they are lost. Callers set validation and handlers through SetValidation and
 * AddListeners, and read WasCancelled once editing ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DirectKeyboardSupport : MonoBehaviour
{
	[SerializeField]
	private MSInputField InputField;

	[SerializeField]
	private EventSystem EventSystem;

	/// <summary>
	/// Set by SelectField so the field is activated in the next Update, not in the same call that
	/// selected it.
	/// </summary>
	private bool bEnterField;

	void OnEnable()
	{
		SelectField();
	}

	void OnDisable()
	{
		InputField.DeactivateInputField();
		EventSystem.SetSelectedGameObject(null);
	}

	void Update()
	{
		if (bEnterField)
		{
			InputField.ActivateInputField();
			bEnterField = false;
		}
		else
		{
			// Makes the serialized event system the current one every frame, so the selection set
			// on it is the one that receives input.
			if (EventSystem.current != EventSystem)
			{
				EventSystem.current = EventSystem;
			}
			if (EventSystem.currentSelectedGameObject != InputField.gameObject)
			{
				SelectField();
				return;
			}
			if (!InputField.isFocused)
			{
				InputField.ActivateInputField();
			}
		}
	}

	void OnDestroy()
	{
		if (InputField != null)
		{
			InputField.onValueChanged.RemoveAllListeners();
			InputField.onEndEdit.RemoveAllListeners();
			InputField.onValidateInput = null;
		}
	}

	public void Activate(string currentText)
	{
		// The text is set before enabling, so the field already holds it when OnEnable selects it.
		InputField.text = currentText;
		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public void SelectField()
	{
		EventSystem.SetSelectedGameObject(InputField.gameObject);
		bEnterField = true;
	}

	public void SetValidation(MSInputField.OnValidateInput onValidateInput, int characterLimit)
	{
		InputField.onValidateInput = onValidateInput;
		InputField.characterLimit = characterLimit;
	}

	public void AddListeners(UnityEngine.Events.UnityAction<string> onValueChangedEvent, UnityEngine.Events.UnityAction<string> onEndEditEvent)
	{
		// Old listeners are removed first, so each call replaces the previous handlers rather than
		// adding to them. A null argument leaves that event with no listener.
		InputField.onValueChanged.RemoveAllListeners();
		InputField.onEndEdit.RemoveAllListeners();
		if (onValueChangedEvent != null)
		{
			InputField.onValueChanged.AddListener(onValueChangedEvent);
		}
		if (onEndEditEvent != null)
		{
			InputField.onEndEdit.AddListener(onEndEditEvent);
		}
	}

	public bool WasCancelled()
	{
		return InputField.wasCanceled;
	}
}
