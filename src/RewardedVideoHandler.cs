/*
 * Keeps the rewarded-video button in step with the reward manager, refreshing it at Start, on the
 * manager's active, expire and update events, and when the app resumes. It also picks which reward
 * popup opens when the button is tapped.
 */
using UnityEngine;
using UnityEngine.UI;
using MenuSystem;

public class RewardedVideoHandler : MonoBehaviour
{
	public MenuManager menuManager;
    public RewardedButton rewardedButton;

	void Start()
    {
        UpdateRewardButton();
		// The handlers are removed in OnDestroy, so the manager keeps no reference to a destroyed
		// handler.
		MergedServiceProvider.GetService<RewardedVideoManager>().OnRewardActive += HandleOnRewardActive; 
		MergedServiceProvider.GetService<RewardedVideoManager>().OnRewardExpire += HandleOnRewardExpire; 
		MergedServiceProvider.GetService<RewardedVideoManager>().OnRewardUpdate += HandleOnRewardUpdate;
	}

	void OnDestroy()
	{
		MergedServiceProvider.GetService<RewardedVideoManager>().OnRewardActive -= HandleOnRewardActive; 
		MergedServiceProvider.GetService<RewardedVideoManager>().OnRewardExpire -= HandleOnRewardExpire; 
		MergedServiceProvider.GetService<RewardedVideoManager>().OnRewardUpdate -= HandleOnRewardUpdate;
	}

	public void OnVideoReward()
	{
		var manager = MergedServiceProvider.GetService<RewardedVideoManager>();
		var storeManager = MergedServiceProvider.GetService<StoreManager>();
		var store = Assets.Scripts.Framework.Services.ServiceLocator.GetStore();

		// The lite popup covers a reward already running, an owned coin doubler, or store products
		// not yet fetched; otherwise the full popup opens.
		if(manager.hasActiveRerward || storeManager.hasCoinDoubler || !store.didFetchProducts)
			menuManager.PresentMenu(MenuType.RewardedVideoLitePopup);
		else
			menuManager.PresentMenu(MenuType.RewardedVideoPopup);

		RewardedVideoManager.TrackEvent("clicked");

		UpdateRewardButton();
	}

    private void UpdateRewardButton()
    {
        var manager = MergedServiceProvider.GetService<RewardedVideoManager>();
        if (manager.hasActiveRerward)
        {
            // activeReward is read through .Value only when hasActiveRerward is true.
            rewardedButton.UpdateWithTimeSpan(manager.activeReward.Value.duration, manager.activeReward.Value.remainingTime);
        }
        else
        {
            rewardedButton.DeActivate();
        }
    }

	private void HandleOnRewardExpire(RewardedVideoManager manager)
	{
		UpdateRewardButton();   
	}

	private void HandleOnRewardActive(RewardedVideoManager manager)
	{
		UpdateRewardButton();
	}

	private void HandleOnRewardUpdate(RewardedVideoManager manager)
	{
		UpdateRewardButton();	
	}

	private void OnApplicationPause (bool isPaused)
	{
		// Only on resume, when the remaining time is read again from the manager.
		if (!isPaused) {
			UpdateRewardButton();
		}
	}
}
