/*
 * Turns left-button input from the game's InputController into UnityEvents for one object,
 * hit-testing against a renderer's bounds. A click fires only when both the press and the release
 * land on the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class MouseEventHandler : MonoBehaviour
{
	private bool IsMouseOverThisObject()
	{
		Bounds bounds = m_clickAreaRenderer.bounds;
		// Grows the hit area by 3 world units on each side, scaled by lossyScale. For example,
		// 10×4 bounds at scale 1 are tested as 16×10.
		bounds.extents += new Vector3(3f * base.transform.lossyScale.x, 3f * base.transform.lossyScale.y, 0f);
		return Utils.IsMouseInside(bounds.center, bounds.size);
	}

	/// <summary>
	/// Checks every frame until GameController.Instance exists, and Update does nothing until then.
	/// </summary>
	internal IEnumerator Start()
	{
		while (inputController == null)
		{
			if (GameController.Instance != null)
			{
				inputController = GameController.Instance.InputController;
				break;
			}
			yield return null;
		}
		yield break;
	}

	internal void Update()
	{
		if (inputController == null)
		{
			return;
		}
		if (inputController.GetLeftMouseButtonUp())
		{
			if (IsMouseOverThisObject())
			{
				if (m_onMouseUp != null)
				{
					m_onMouseUp.Invoke();
				}
				if (m_bMousePressedOnThisObject && m_onMouseClick != null)
				{
					m_onMouseClick.Invoke();
				}
			}
			// Cleared on every release, wherever the pointer is, so a press that began elsewhere
			// never counts as a click.
			m_bMousePressedOnThisObject = false;
			return;
		}
		if (inputController.GetLeftMouseButtonDown())
		{
			m_bMousePressedOnThisObject = IsMouseOverThisObject();
			if (m_bMousePressedOnThisObject && m_onMouseDown != null)
			{
				m_onMouseDown.Invoke();
			}
		}
		// Continuous events need the press to have started on this object and the pointer to still
		// be over it.
		if (m_bMousePressedOnThisObject && inputController.GetLeftMouseButtonDownContinuous() && m_onMouseDownContinuous != null && IsMouseOverThisObject())
		{
			m_onMouseDownContinuous.Invoke();
		}
	}

	[SerializeField]
	private Renderer m_clickAreaRenderer;

	[SerializeField]
	private UnityEvent m_onMouseClick;

	[SerializeField]
	private UnityEvent m_onMouseUp;

	[SerializeField]
	private UnityEvent m_onMouseDown;

	[SerializeField]
	private UnityEvent m_onMouseDownContinuous;

	private bool m_bMousePressedOnThisObject;

	private InputController inputController;
}
