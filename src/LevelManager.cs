using System;
using Assets.Scripts.Framework;
using MenuSystem;
using UnityEngine;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.AudioService;
using com.brataren.tentenworld.finance.transactions;
using System.Collections.Generic;

/// <summary>
/// <para> A manager class for dealing with levels and their info. </para>
/// </summary>
public class LevelManager : Assets.Scripts.Framework.Services.Provider
{
	private LevelStore _levelStore;

	// Events

	/// <summary>
	/// Occurs when the level of the player is changed.
	/// </summary>
	public event LevelUpEventHandler OnLevelUp;

	/// <summary>
	/// Occurs when the experience of the player is changed.
	/// </summary>
	public event ExperienceEventHandler OnExperienceUpdate;

	#region PUBLIC METHODS

	/// <summary>
	/// <para> Gives the experience according to the configuration setting & piecesPlaced. </para>
	/// </summary>
	public void RewardExperience(int piecesPlaced)
	{
		// These are taken before the store changes so the level-up info can hold the before and
		// after values.
		int previousExperience = experience;
		float previousProgress = progress;

		// set new experience
		int newExperience = experience + piecesPlaced * Configuration.DefaultConfiguration.experienceMultiplier;
		// The level search starts from the current level, so the level never goes down.
		int newLevel = GetLevelForExperience(newExperience, level);

		_levelStore.SetExperience(newExperience);

		//	check if it's level up
		bool isLevelingUp = (newLevel != level);
		if (isLevelingUp)
		{
			int oldLevel = level;
			_levelStore.SetLevel(newLevel);

			// An unclaimed level-up is kept, so its previousLevel still counts from the first
			// unrewarded level across several level-ups.
			if (_levelStore.pendingLevelUp == null)	// generate level up info if pending level up is null
			{
				_levelStore.SetPendingLevelUp(GenerateLevelUpInfo(oldLevel, level, previousExperience, experience, previousProgress, progress));
			}

			// notify delegations
			if (OnLevelUp != null)
			{
				OnLevelUp(oldLevel, newLevel);
			}

			// track level up event
			TrackLevelUpEvent(level);
		}
		else {	// notify delegations with new experience
			if (OnExperienceUpdate != null)
			{
				OnExperienceUpdate(newExperience);
			}
		}

		// Persists once, after the events; handlers that read the store see new values that are
		// not yet saved.
		_levelStore.Persist();	// save level settings
	}

	/// <summary>
	/// <para> Rewards coins if pending level up is not null. </para>
	/// <para> Shows the reward menu too, if the show configuration is true. </para>
	/// </summary>
	public void RewardCoinsAndPresentPopup(IMenuManager menuManager)
	{
		if (pendingLevelUp == null)
		{
			return;
		}

		// This covers every level gained since the pending info, for example 3 to 5 with a reward
		// of 50 gives 100.
		int coinReward = (level - pendingLevelUp.previousLevel) * Configuration.DefaultConfiguration.levelCoinReward;
		ServiceLocator.GetFinance().Reward(Reason.LEVEL_UP, coinReward);
		ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.LEVEL_UP);

		if(Configuration.DefaultConfiguration.showLevelPopup){
			RewardMenu menu = menuManager.PresentMenu(MenuType.Reward) as RewardMenu;
			menu.infoText.text = String.Format(ServiceLocator.GetLocalization().GetString(LocalizationKeys.LEVEL_UP), level.ToString());
			menu.priceText.text = coinReward.ToString();
		}

		// Pending is cleared only after the reward, so returning early when none is pending never
		// pays twice.
		_levelStore.SetPendingLevelUp(null);
		_levelStore.Persist();
	}

	#endregion

	#region PROVIDER OVERRIDE METHODS & DELEGATE
	public void Awake()
	{
		_levelStore = new LevelStore(ServiceLocator.GetDB());
	}

	public void Start()
	{

	}

	public void Destroy()
	{

	}

	#endregion

	#region PROPERTIES

	/// <summary>
	/// <para> Retrieves the current level of the player from level store. </para>
	/// </summary>
	public int level
	{
		get
		{
			return _levelStore.level;
		}
	}

	/// <summary>
	/// <para> Retrieves the current experience amount of the player from level store. </para>
	/// </summary>
	public int experience
	{
		get
		{
			return _levelStore.experience;
		}
	}

	/// <summary>
	/// Retrieves the pending level up info from level store.
	/// </summary>
	public LevelUpInfo pendingLevelUp
	{
		get
		{
			return _levelStore.pendingLevelUp;
		}
	}

	/// <summary>
	/// <para> Get the progress value for the player since last level-up. </para>
	/// </summary>
	public float progress
	{
		get
		{
			// This is the fraction of the current level done, from 0 up to below 1.
			return (float) experienceEarnedSinceLastLevel / (float)experienceRequiredForNextLevel;
		}
	}

	/// <summary>
	/// <para> Get the level number that follows the player's current level. </para>
	/// </summary>
	public int nextLevel
	{
		get
		{
			return level + 1;
		}
	}

	/// <summary>
	/// <para> Get the total needed experience value for the level after player's leveling up. </para>
	/// </summary>
	public int experienceTotalForNextLevel
	{
		get
		{
			return GetTotalExperienceRequiredForLevel(nextLevel);
		}
	}

	/// <summary>
	/// <para> Get the experience earned for the player since last level-up. </para>
	/// </summary>
	public int experienceEarnedSinceLastLevel
	{
		get
		{
			if (level == 1)
			{
				return experience;
			}
			return experience - GetTotalExperienceRequiredForLevel(level);
		}
	}

	/// <summary>
	/// <para> Get the needed experience amount for the next level-up. </para>
	/// </summary>
	public int experienceRequiredForNextLevel
	{
		get
		{
			if (level == 1)
			{
				return experienceTotalForNextLevel;
			}

			return experienceTotalForNextLevel - GetTotalExperienceRequiredForLevel(level);
		}
	}

	/// <summary>
	/// Gets a boolean value determining that there's a pending level up.
	/// </summary>
	public bool hasPendingLevelUp
	{
		get
		{
			return !(pendingLevelUp == null);
		}
	}

	#endregion

	#region PRIVATE METHODS

	/// <summary>
	/// <para> Gets the required total experience value for the given level. </para>
	/// </summary>
	private int GetTotalExperienceRequiredForLevel(int level)
	{
		// Level 1 needs 0 XP, and every level-based formula assumes levels start at 1.
		if (level == 1)
		{
			return 0;
		}

		int n = level - 1;

		// XP required for a level is:
		// A * n + B * ( n * ( n + 1 ) / 2 )^2 where "n" is the level minus one
		return Mathf.RoundToInt(Configuration.DefaultConfiguration.levelBaseExperience * n + 
			Configuration.DefaultConfiguration.levelBaseMultiplier * Mathf.Pow((n * (n + 1)) / 2.0f, 2.0f));
	}

	/// <summary>
	///  <para> get level for the given experience value by using recursive algorithm. </para>
	/// </summary>
	private int GetLevelForExperience(int experience, int currentLevel)
	{
		int experienceRequiredForCurrentLevel = GetTotalExperienceRequiredForLevel(currentLevel);
		// check if it's same level or not
		if (experience < experienceRequiredForCurrentLevel)
		{
			return currentLevel - 1;
		}
		return GetLevelForExperience(experience, currentLevel + 1);
	}

	private LevelUpInfo GenerateLevelUpInfo(int oldLevel, int newLevel, int oldExperience, int newExperience, float oldProgress, float newProgress)
	{
		return new LevelUpInfo
		{
			previousLevel = oldLevel,
			newLevel = newLevel,
			previousExperience = oldExperience,
			newExperience = newExperience,
			previousProgress = oldProgress,
			newProgress = newProgress
		};
	}

	private void TrackLevelUpEvent(int level)
	{
		ServiceLocator.GetAnalytics().TrackEvent("level_up", new Dictionary<string, string>{
			{ "level_id", level.ToString() }
		});
	}

	#endregion

	#region DELEGATES

	public delegate void LevelUpEventHandler(int olderLevel, int newLevel);

	public delegate void ExperienceEventHandler(int newExperience);

	#endregion
}
