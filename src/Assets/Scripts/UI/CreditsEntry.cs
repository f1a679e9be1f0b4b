/*
 * Fades a set of text meshes in and out together as one credits card. Show activates the object
 * and tweens each text over 0.5 seconds, using the gold-toned color for the first entry in
 * Contents and gray for the rest. Hide runs the reverse tweens but leaves the object active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreditsEntry : MonoBehaviour
	{
		public List<tk2dTextMesh> Contents;

		public float Duration = 5f;

		public void Show()
		{
			base.gameObject.SetActive(true);
			foreach (tk2dTextMesh text in this.Contents)
			{
				this.ShowText(text);
			}
		}

		public void Hide()
		{
			foreach (tk2dTextMesh text in this.Contents)
			{
				this.HideText(text);
			}
		}

		private void ShowText(tk2dTextMesh text)
		{
			// Position in Contents, not the text itself, decides the style: index 0 is the
			// heading.
			if (this.Contents.IndexOf(text) == 0)
			{
				ColorTween.StartTween(text.gameObject, new Color(0.5f, 0.4f, 0f, 0f), new Color(0.5f, 0.4f, 0f, 1f), 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			}
			else
			{
				ColorTween.StartTween(text.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			}
		}

		private void HideText(tk2dTextMesh text)
		{
			if (this.Contents.IndexOf(text) == 0)
			{
				ColorTween.StartTween(text.gameObject, new Color(0.5f, 0.4f, 0f, 1f), new Color(0.5f, 0.4f, 0f, 0f), 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			}
			else
			{
				ColorTween.StartTween(text.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			}
		}
	}
