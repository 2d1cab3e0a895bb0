/*
 * One entry in a language list, labelled with its localized language name; pressing it passes its
 * index to the localization service and shows the language confirmation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILanguageButton : MonoBehaviour
{
	public Text language;

	private LocalizationService localization;

	private GameService game;

	private int languageIndex;

	public void OnSelectLanguage()
	{
		this.localization.SelectLanguage(this.languageIndex);
		this.game.UI.ToggleLanguageConfirmation(true);
	}

	/// <summary>
	/// Must run before OnSelectLanguage, since both services are set only here; i must be a valid
	/// index into SupportedLanguages.
	/// </summary>
	public void Setup(int i, LocalizationService localizationService, GameService gameService)
	{
		this.languageIndex = i;
		this.localization = localizationService;
		this.game = gameService;
		string languageName = localizationService.SupportedLanguages[i];
		this.language.text = localizationService.Text("UI.Language." + languageName, new object[0]);
	}
}
