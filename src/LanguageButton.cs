/*
 * Shows one language's name and flag sprites and lights the radio indicator only when that
 * language is the current one, remembering the language for GetCurrentLang.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class LanguageButton : MonoBehaviour
{
	public tk2dSprite LangName;
	public tk2dSprite LangFlag;
	public GameObject RadioIndicator;

	private LangType _language;

	private const string NAME_SPRITE = "lang_";
	private const string FLAG_SPRITE = "flag_";

	public void ChangeLanguage(LangType language)
	{
		_language = language;

		string isoCode = LangManager.GetLanguageISO(language);
		// Sprite names are the prefix plus the ISO code, so a code of en gives lang_en and
		// flag_en.
		string spriteName = NAME_SPRITE + isoCode;
		string flagName = FLAG_SPRITE + isoCode;

		LangName.SetSprite(spriteName);
		LangFlag.SetSprite(flagName);

		RadioIndicator.SetActive(language == LangManager.GetCurrentLanguage());
	}

	public LangType GetCurrentLang()
	{
		return _language;
	}
}
