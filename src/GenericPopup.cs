using System;
using UnityEngine.UI;

/// <summary>
/// Message popup with either one button that closes it, or an action button next to a close
/// button.
/// </summary>
public class GenericPopup : Popup
{
	public Text infoText;
	public Button okButton;
	public Button actionButton;
	public Button cancelButton;

	Action _onAction;

	public void ShowSingleButton()
	{
		okButton.gameObject.SetActive(true);
		actionButton.gameObject.SetActive(false);
		cancelButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// The action button runs onAction only; closing the popup is left to the action.
	/// </summary>
	public void ShowActionButtons(Action onAction)
	{
		_onAction = onAction;
		okButton.gameObject.SetActive(false);
		actionButton.gameObject.SetActive(true);
		cancelButton.gameObject.SetActive(true);
	}

	public void OnAction()
	{
		_onAction();
	}
}
