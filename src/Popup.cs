/*
 * Menu that slides its inner panel into place when presented and disables the given input manager
 * while it is shown.
 */
using UnityEngine;

public class Popup : MenuSystem.Menu
{
	public InputSystem.InputManager inputManager;
	public RectTransform innerPanel;

	public virtual void OnClose()
	{
		_menuManager.Pop();
	}

	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear();
		if(inputManager != null)
			inputManager.isEnabled = false;
	}

	internal override void OnMenuWillDisappear()
	{
		base.OnMenuWillDisappear();
		if(inputManager != null)
			inputManager.isEnabled = true;
	}

	internal override void Present(System.Action onComplete)
	{
		float finalPosition = innerPanel.anchoredPosition.y;
		// The panel starts at three times its final offset on the opposite side, so a final y of
		// 100 starts at -300.
		float pushPosition = -finalPosition * 3;

		innerPanel.anchoredPosition = new Vector2(innerPanel.anchoredPosition.x, pushPosition);
		LeanTween.value(this.gameObject, (float value) => 
		{
			innerPanel.anchoredPosition = new Vector2(innerPanel.anchoredPosition.x, value);
		}, pushPosition, finalPosition, 0.3f)
		.setEase(LeanTweenType.easeInCubic)
		.setOnComplete(() => 
		{
			// Setting the exact final position before calling back keeps the panel from being left
			// a fraction off.
			innerPanel.anchoredPosition = new Vector2(innerPanel.anchoredPosition.x, finalPosition);
			onComplete();
		});
	}
}
