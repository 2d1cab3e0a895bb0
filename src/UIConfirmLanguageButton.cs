/*
 * Applies the chosen language through the localization service, then asks the game service to
 * reload main so the change shows.
 */
using UnityEngine;

using Zenject;

public class UIConfirmLanguageButton : MonoBehaviour
{
	[Inject]
	private LocalizationService localization;

	[Inject]
	private GameService game;

	public void OnConfirmLanguage()
	{
		this.localization.ChangeLanguage();
		this.game.ReloadMain();
	}
}
