/*
 * Three handlers set the game's upgrade step to one, ten or max. Each then shows the matching
 * indicator and hides the other two, so one indicator stays active after any call.
 */
using UnityEngine;

using Zenject;

public class UIPlantingToggle : MonoBehaviour
{
	[Inject]
	private GameService game;

	[SerializeField]
	private GameObject m_toggleOne;

	[SerializeField]
	private GameObject m_toggleTen;

	[SerializeField]
	private GameObject m_toggleMax;

	/// <summary>
	/// The step is set before the visuals, and all three indicators are written so the previous
	/// highlight is cleared.
	/// </summary>
	public void OnEnableOne()
	{
		this.game.SetUpgradeStep(GameService.UpgradeStep.One);
		this.m_toggleOne.SetActive(true);
		this.m_toggleTen.SetActive(false);
		this.m_toggleMax.SetActive(false);
	}

	public void OnEnableTen()
	{
		this.game.SetUpgradeStep(GameService.UpgradeStep.Ten);
		this.m_toggleOne.SetActive(false);
		this.m_toggleTen.SetActive(true);
		this.m_toggleMax.SetActive(false);
	}

	public void OnEnableMax()
	{
		this.game.SetUpgradeStep(GameService.UpgradeStep.Max);
		this.m_toggleOne.SetActive(false);
		this.m_toggleTen.SetActive(false);
		this.m_toggleMax.SetActive(true);
	}
}
