using UnityEngine.UI;

/// <summary>
/// Shows a coin reward: a message and the amount.
/// </summary>
public class RewardMenu : Popup
{
	public Text infoText;
	public Text priceText;
}
