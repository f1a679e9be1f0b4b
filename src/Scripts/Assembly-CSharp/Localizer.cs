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
		cachedTextColour = new Color(-1f, -1f, -1f, -1f);
		Localize(false);
	}

	private void Init()
	{
		if (!initialized)
		{
			originalPosition = base.transform.localPosition;
			text = base.GetComponent<tk2dTextMesh>();
			if (originalString == string.Empty && text != null)
			{
				originalString = text.text;
			}
			initialized = true;
		}
	}

	public void UpdateLocalization()
	{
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
			bool flag = text.color.a != cachedTextColour.a;
			asianFont.color = new Color(text.color.r * 2f, text.color.g * 2f, text.color.b * 2f, text.color.a);
			cachedTextColour = text.color;
			if (flag)
			{
				int num = asianFont.text.IndexOf("<c", 0);
				if (num != -1)
				{
					string text = GameDefines.AlphaColorToHex(this.text.color);
					string text2 = asianFont.text;
					do
					{
						text2 = text2.Remove(num + 14, 2);
						text2 = text2.Insert(num + 14, text);
						num = text2.IndexOf("<c", num + 17);
					}
					while (num != -1);
					asianFont.text = text2;
				}
				asianFontBG1.color = new Color(text.color.r * 2f * asianFontBG1.color.r, text.color.g * 2f * asianFontBG1.color.g, text.color.b * 2f * asianFontBG1.color.b, text.color.a);
				asianFontBG2.color = new Color(text.color.r * 2f * asianFontBG1.color.r, text.color.g * 2f * asianFontBG1.color.g, text.color.b * 2f * asianFontBG1.color.b, text.color.a);
			}
		}
	}

	public void Localize(bool forceUpdate = false)
	{
		Init();
		if (!AutoLocalize)
		{
			UpdateAsianOffset();
			return;
		}
		if (text != null)
		{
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
		if (asianFont == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Prefabs.Instance.AsianFont.gameObject);
			gameObject.transform.SetParent(base.transform, false);
			asianFont = gameObject.GetComponent<TextMesh>();
			asianFont.transform.localPosition = AsianOffset + new Vector3(0.15f, 0.1f, 0f);
			asianFont.lineSpacing = AsianLineSpacing;
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(Prefabs.Instance.AsianFont.gameObject);
			gameObject2.transform.SetParent(base.transform, false);
			asianFontBG1 = gameObject2.GetComponent<TextMesh>();
			asianFontBG1.transform.localPosition = AsianOffset + new Vector3(1.15f, 0.1f, 0.001f);
			asianFontBG1.lineSpacing = AsianLineSpacing;
			GameObject gameObject3 = UnityEngine.Object.Instantiate<GameObject>(Prefabs.Instance.AsianFont.gameObject);
			gameObject3.transform.SetParent(base.transform, false);
			asianFontBG2 = gameObject3.GetComponent<TextMesh>();
			asianFontBG2.transform.localPosition = AsianOffset + new Vector3(0.15f, -0.9f, 0.001f);
			asianFontBG2.lineSpacing = AsianLineSpacing;
		}
		asianFontBG1.color = new Color(0.2f, 0.2f, 0.2f);
		asianFontBG2.color = new Color(0.2f, 0.2f, 0.2f);
		asianFont.gameObject.SetActive(true);
		asianFontBG1.gameObject.SetActive(true);
		asianFontBG2.gameObject.SetActive(true);
		string text;
		if (AutoLocalize)
		{
			text = Utils.LocalizeString(originalString, true);
		}
		else
		{
			text = this.text.text;
		}
		if (this.text.formatting && this.text.wordWrapWidth > 0 && !DisableWordWrap)
		{
			string text2 = string.Empty;
			asianFont.text = string.Empty;
			bool flag = false;
			Renderer component = asianFont.GetComponent<Renderer>();
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '<')
				{
					flag = true;
				}
				if (!flag)
				{
					asianFont.text += text[i].ToString();
					if (component.bounds.size.x > (float)this.text.wordWrapWidth && i + 1 != text.Length && text[i + 1] != '<')
					{
						if (Utils.IsAsianPunctuationSign(text[i]))
						{
							asianFont.text = asianFont.text.Insert(asianFont.text.Length - 2, "\n");
							text2 = text2.Insert(text2.Length - 1, "\n");
						}
						else
						{
							asianFont.text = asianFont.text.Insert(asianFont.text.Length - 1, "\n");
							text2 += "\n";
						}
					}
				}
				if (text[i] == '>')
				{
					flag = false;
				}
				text2 += text[i].ToString();
			}
			text = text2;
		}
		asianFont.text = text;
		string text3 = asianFont.text.Replace("</color>", string.Empty);
		int num = text3.IndexOf("<color");
		while (num >= 0)
		{
			text3 = text3.Remove(num, 17);
			num = text3.IndexOf("<color");
		}
		asianFontBG1.text = text3;
		asianFontBG2.text = text3;
		asianFont.anchor = this.text.anchor;
		asianFontBG1.anchor = this.text.anchor;
		asianFontBG2.anchor = this.text.anchor;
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
