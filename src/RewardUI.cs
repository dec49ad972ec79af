/*
 * Shows a reward popup. The static SetReward fills the image and caption for the reward type
 * through the singleton instance and then turns the canvas on. CloseRewardWindow hides it, and it
 * also runs at Start so the popup begins hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardUI : Singleton<RewardUI>
{
	public GameObject rewardCanvas;
	public Image rewardImage;
	public Text rewardText;
	public Sprite lifeImage;
	public Sprite currencyImage;
	
	void Start()
	{
		CloseRewardWindow();
	}
	
	public static void SetReward(RewardType rewardType, string rewardString, int amt)
	{
		if (Instance.rewardImage != null && Instance.rewardText != null)
		{
			if (rewardType == RewardType.Life)
			{
				Instance.rewardText.text = "Extra Life x" + amt;
				Instance.rewardImage.sprite = Instance.lifeImage;
			}
			else if (rewardType == RewardType.Currency)
			{
				// N0 adds group separators, so 12500 becomes "12,500" in an English culture.
				Instance.rewardText.text = GameManager.CurrencyName + " x" + amt.ToString("N0");
				Instance.rewardImage.sprite = Instance.currencyImage;
			}
			else if (rewardType == RewardType.Ship)
			{
				// For ships, amt is the ship index used to pick the outline, and rewardString
				// becomes the caption.
				Instance.rewardText.text = rewardString;
				Instance.rewardImage.sprite = GameManager.GetShipContent(amt).outline;
			}
		}
		
		// The canvas is turned on even when the image or text is unassigned.
		if (Instance.rewardCanvas != null)
		{
			Instance.rewardCanvas.SetActive(true);
		}
	}
	
	public void CloseRewardWindow()
	{
		if (Instance.rewardCanvas != null)
		{
			Instance.rewardCanvas.SetActive(false);
		}
	}
}
