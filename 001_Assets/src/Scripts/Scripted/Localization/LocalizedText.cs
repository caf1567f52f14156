using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a key of the LocalizationDictionary on this object's TextMesh, and shows it again when the language changes
/// </summary>
public class LocalizedText : MonoBehaviour
{
	private static HashSet<LocalizedText> texts = new HashSet<LocalizedText>();

	[SerializeField] private string key; //what is shown, through the dictionary
	[SerializeField] private bool final; //the text is already localized: shown as it is
	[SerializeField] private Language lang; //none: the current language
	private TextMesh textMesh;

	void Start()
	{
		//without a key, the text set in the scene is the key
		if (GetTextMesh())
		{
			Write(string.IsNullOrEmpty(key) ? textMesh.text : key, final, lang);
		}
	}

	void OnDestroy()
	{
		texts.Remove(this);
	}

	public void Write(string text, bool final = false, Language lang = Language.none)
	{
		key = text ?? string.Empty;
		this.final = final;
		this.lang = lang;
		texts.Add(this);
		Show();
	}

	public void Erase()
	{
		Write(string.Empty);
	}

	/// <summary>
	/// Shows every written text again, in the current language
	/// </summary>
	public static void RewriteAll()
	{
		texts.RemoveWhere(t => !t);
		foreach (LocalizedText text in new List<LocalizedText>(texts))
		{
			text.Show();
		}
	}

	private void Show()
	{
		if (!GetTextMesh())
		{
			return;
		}
		Language shown = (lang == Language.none) ? LocalizationDictionary.language : lang;
		textMesh.text = final ? key : LocalizationDictionary.Translate(key, shown);
		SetFont(shown == Language.Japanese);
	}

	//Japanese needs the Japanese font matching the current one (same index in GameManager's fonts and jpFonts)
	private void SetFont(bool japanese)
	{
		GameManager manager = GameManager.instance;
		if (!manager || manager.fonts == null || manager.jpFonts == null || !textMesh.font)
		{
			return;
		}
		Font[] to = japanese ? manager.jpFonts : manager.fonts;
		int i = System.Array.IndexOf(japanese ? manager.fonts : manager.jpFonts, textMesh.font);
		if (i < 0 || i >= to.Length || !to[i])
		{
			return;
		}
		textMesh.font = to[i];
		Texture[] textures = japanese ? manager.jpFontMaterials : manager.fontMaterials;
		if (textures != null && i < textures.Length && renderer)
		{
			renderer.material.mainTexture = textures[i];
		}
	}

	private TextMesh GetTextMesh()
	{
		if (!textMesh)
		{
			textMesh = GetComponent<TextMesh>();
		}
		return textMesh;
	}
}
