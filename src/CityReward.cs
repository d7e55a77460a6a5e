using TMPro;
using UnityEngine;

/// <summary>
/// The panel that shows a reward the player got in the city, until its close button is tapped.
/// </summary>
public class CityReward : MonoBehaviour
{
	public static CityReward instance;

	[SerializeField]
	private GameObject rewardPanel;
	[SerializeField]
	private TextMeshPro coinAmountText;
	[SerializeField]
	private tk2dUIItem closeButton;

	public bool showingRewards
	{
		get { return rewardPanel.activeSelf; }
	}

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		closeButton.OnClick += CloseRewards;
	}

	void OnDisable()
	{
		closeButton.OnClick -= CloseRewards;
	}

	public void ShowRewards(CityRewardData rewardData)
	{
		coinAmountText.text = rewardData.coinAmount.ToString();
		rewardPanel.SetActive(true);
	}

	private void CloseRewards()
	{
		rewardPanel.SetActive(false);
	}
}
