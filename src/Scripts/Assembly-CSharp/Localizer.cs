/*
 * Shows the localized form of a tk2dTextMesh's text. For Asian text it instead draws a separate
 * Unity TextMesh plus two dark shadow copies and hides the tk2d mesh. Init captures the starting
 * position and the tk2d text once. Localize runs from Start and localizes that captured string, or
 * only adjusts the position when AutoLocalize is off. With AutoLocalize off, Update watches the
 * tk2d text for changes and switches between the Asian font and the normal mesh. Update also
 * copies the tk2d colour to the Asian text whenever that colour changes, and nothing runs while
 * GameController.Instance is null.
 */
using System;
using UnityEngine;

public class Localizer : MonoBehaviour
{
	public TextMesh AsianFont
	{
		get
		{
			return asianFont;
		}
	}

	private void Start()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		// This colour is impossible, so the first Update always sees a change and copies the real
		// colour to the Asian text.
		cachedTextColour = new Color(-1f, -1f, -1f, -1f);
		Localize(false);
	}

	private void Init()
	{
		if (!initialized)
		{
			originalPosition = base.transform.localPosition;
			text = base.GetComponent<tk2dTextMesh>();
			// The source string is captured only once, so later Localize calls translate the
			// original text rather than an already localized result.
			if (originalString == string.Empty && text != null)
			{
				originalString = text.text;
			}
			initialized = true;
		}
	}

	public void UpdateLocalization()
	{
		// Runs only for text set by other code, and only when it differs from the last processed
		// string, so unchanged text is not rebuilt every frame.
		if (text != null && !AutoLocalize && text.text != currentAsianString)
		{
			if (Utils.ContainsAsianText(text.text))
			{
				LocalizeAsianFont();
			}
			else
			{
				DisableAsianFont();
			}
			currentAsianString = text.text;
		}
	}

	private void Update()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		UpdateLocalization();
		if (LocalizeAsian && text.color != cachedTextColour && asianFont != null && asianFont.gameObject.activeSelf)
		{
			bool alphaChanged = text.color.a != cachedTextColour.a;
			// The Asian text gets the tk2d colour at double brightness with the same alpha.
			asianFont.color = new Color(text.color.r * 2f, text.color.g * 2f, text.color.b * 2f, text.color.a);
			cachedTextColour = text.color;
			// The TextMesh colour does not reach text inside rich-text colour tags, so when the
			// alpha changes, the alpha inside each tag is rewritten as well.
			if (alphaChanged)
			{
				int colorTagIndex = asianFont.text.IndexOf("<c", 0);
				if (colorTagIndex != -1)
				{
					string alphaHex = GameDefines.AlphaColorToHex(this.text.color);
					string recoloredText = asianFont.text;
					do
					{
						// Replaces the two characters 14 past the start of each "<c" tag with the
						// alpha hex from AlphaColorToHex, then searches again from 17 past that
						// start.
						recoloredText = recoloredText.Remove(colorTagIndex + 14, 2);
						recoloredText = recoloredText.Insert(colorTagIndex + 14, alphaHex);
						colorTagIndex = recoloredText.IndexOf("<c", colorTagIndex + 17);
					}
					while (colorTagIndex != -1);
					asianFont.text = recoloredText;
				}
				asianFontBG1.color = new Color(text.color.r * 2f * asianFontBG1.color.r, text.color.g * 2f * asianFontBG1.color.g, text.color.b * 2f * asianFontBG1.color.b, text.color.a);
				asianFontBG2.color = new Color(text.color.r * 2f * asianFontBG1.color.r, text.color.g * 2f * asianFontBG1.color.g, text.color.b * 2f * asianFontBG1.color.b, text.color.a);
			}
		}
	}

	public void Localize(bool forceUpdate = false)
	{
		Init();
		// With AutoLocalize off, the text stays as other code set it, and UpdateLocalization picks
		// the font later.
		if (!AutoLocalize)
		{
			UpdateAsianOffset();
			return;
		}
		if (text != null)
		{
			// The Asian font is used only when LocalizeAsian is on, an Asian language is selected,
			// and the localized string really contains Asian characters. Otherwise the tk2d mesh
			// shows the localized string.
			if (LocalizeAsian && OptionsManager.Instance.IsAsianLanguage() && Utils.ContainsAsianText(Utils.LocalizeString(originalString, true)))
			{
				LocalizeAsianFont();
			}
			else
			{
				DisableAsianFont();
				text.text = Utils.LocalizeString(originalString, true);
			}
		}
		else
		{
			Debug.LogWarning("Localizer without tk2dTextMesh! " + base.name);
		}
	}

	private void UpdateAsianOffset()
	{
		if (AsianOffset != Vector3.zero)
		{
			// A missing mesh renderer counts as visible. When the renderer is disabled, as after
			// LocalizeAsianFont, the object goes back to originalPosition.
			if (OptionsManager.Instance.IsAsianLanguage() && (base.GetComponent<MeshRenderer>() == null || base.GetComponent<MeshRenderer>().enabled))
			{
				base.transform.localPosition = originalPosition + AsianOffset;
			}
			else
			{
				base.transform.localPosition = originalPosition;
			}
		}
	}

	private void DisableAsianFont()
	{
		if (asianFont != null)
		{
			asianFont.gameObject.SetActive(false);
			asianFontBG1.gameObject.SetActive(false);
			asianFontBG2.gameObject.SetActive(false);
		}
		base.GetComponent<MeshRenderer>().enabled = true;
	}

	private void LocalizeAsianFont()
	{
		Init();
		// The three text objects are created on first use and reused afterwards. The shadow copies
		// sit slightly behind (z 0.001), one of them one unit to the right and the other one unit
		// below the main text.
		if (asianFont == null)
		{
			GameObject asianFontObject = UnityEngine.Object.Instantiate<GameObject>(Prefabs.Instance.AsianFont.gameObject);
			asianFontObject.transform.SetParent(base.transform, false);
			asianFont = asianFontObject.GetComponent<TextMesh>();
			asianFont.transform.localPosition = AsianOffset + new Vector3(0.15f, 0.1f, 0f);
			asianFont.lineSpacing = AsianLineSpacing;
			GameObject asianFontBG1Object = UnityEngine.Object.Instantiate<GameObject>(Prefabs.Instance.AsianFont.gameObject);
			asianFontBG1Object.transform.SetParent(base.transform, false);
			asianFontBG1 = asianFontBG1Object.GetComponent<TextMesh>();
			asianFontBG1.transform.localPosition = AsianOffset + new Vector3(1.15f, 0.1f, 0.001f);
			asianFontBG1.lineSpacing = AsianLineSpacing;
			GameObject asianFontBG2Object = UnityEngine.Object.Instantiate<GameObject>(Prefabs.Instance.AsianFont.gameObject);
			asianFontBG2Object.transform.SetParent(base.transform, false);
			asianFontBG2 = asianFontBG2Object.GetComponent<TextMesh>();
			asianFontBG2.transform.localPosition = AsianOffset + new Vector3(0.15f, -0.9f, 0.001f);
			asianFontBG2.lineSpacing = AsianLineSpacing;
		}
		asianFontBG1.color = new Color(0.2f, 0.2f, 0.2f);
		asianFontBG2.color = new Color(0.2f, 0.2f, 0.2f);
		asianFont.gameObject.SetActive(true);
		asianFontBG1.gameObject.SetActive(true);
		asianFontBG2.gameObject.SetActive(true);
		string displayText;
		if (AutoLocalize)
		{
			displayText = Utils.LocalizeString(originalString, true);
		}
		else
		{
			displayText = this.text.text;
		}
		// Wraps the text by hand. Characters outside tags are added one at a time to the Asian
		// text, and its rendered width is measured after each. Once the width exceeds
		// wordWrapWidth, a newline goes in before the newest character, and wrappedText, which
		// keeps the tags, gets a matching newline. No break is added at the last character or just
		// before a tag.
		if (this.text.formatting && this.text.wordWrapWidth > 0 && !DisableWordWrap)
		{
			string wrappedText = string.Empty;
			asianFont.text = string.Empty;
			bool insideTag = false;
			Renderer asianFontRenderer = asianFont.GetComponent<Renderer>();
			for (int i = 0; i < displayText.Length; i++)
			{
				if (displayText[i] == '<')
				{
					insideTag = true;
				}
				if (!insideTag)
				{
					asianFont.text += displayText[i].ToString();
					if (asianFontRenderer.bounds.size.x > (float)this.text.wordWrapWidth && i + 1 != displayText.Length && displayText[i + 1] != '<')
					{
						if (Utils.IsAsianPunctuationSign(displayText[i]))
						{
							asianFont.text = asianFont.text.Insert(asianFont.text.Length - 2, "\n");
							wrappedText = wrappedText.Insert(wrappedText.Length - 1, "\n");
						}
						else
						{
							asianFont.text = asianFont.text.Insert(asianFont.text.Length - 1, "\n");
							wrappedText += "\n";
						}
					}
				}
				if (displayText[i] == '>')
				{
					insideTag = false;
				}
				wrappedText += displayText[i].ToString();
			}
			displayText = wrappedText;
		}
		asianFont.text = displayText;
		// The shadows get the text with its colour tags removed, so they draw in their own dark
		// colour. Each opening tag is taken to be 17 characters long.
		string uncoloredText = asianFont.text.Replace("</color>", string.Empty);
		int colorTagIndex = uncoloredText.IndexOf("<color");
		while (colorTagIndex >= 0)
		{
			uncoloredText = uncoloredText.Remove(colorTagIndex, 17);
			colorTagIndex = uncoloredText.IndexOf("<color");
		}
		asianFontBG1.text = uncoloredText;
		asianFontBG2.text = uncoloredText;
		asianFont.anchor = this.text.anchor;
		asianFontBG1.anchor = this.text.anchor;
		asianFontBG2.anchor = this.text.anchor;
		// Hides the tk2d mesh so only the Asian text objects render. Those objects already carry
		// AsianOffset in their own positions.
		base.GetComponent<MeshRenderer>().enabled = false;
		UpdateAsianOffset();
	}

	public int MaxChars;

	public Vector3 AsianOffset;

	public bool DisableWordWrap;

	public bool AutoLocalize = true;

	public bool LocalizeAsian = true;

	public float AsianLineSpacing = 1f;

	protected TextMesh asianFont;

	protected TextMesh asianFontBG1;

	protected TextMesh asianFontBG2;

	protected string currentAsianString;

	protected string originalString = string.Empty;

	protected Vector3 originalPosition;

	protected tk2dTextMesh text;

	protected bool initialized;

	private Color cachedTextColour;
}
