using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Framework.Util;

/// <summary>
/// <para> Stores player's level info into the DB as well as loading it. </para>
/// </summary>
public sealed class LevelStore
{
	#region MEMBER FIELDS

	// class members
	private const string LEVEL_PERSISTANCE_KEY = "level_key";
	private const string PENDING_LEVEL_UP_KEY = "pending_level_up_key";
	private const string EXPERIENCE_PERSISTANCE_KEY = "experience_key";

	private DB _persistanceStore;

	#endregion

	public LevelStore(DB persistanceStore)
	{
		_persistanceStore = persistanceStore;
		LoadFromDB();
	}

	#region NON-PUBLIC METHODS

	/// <summary>
	/// <para> Loads the level info from the DB. </para>
	/// </summary>
	private void LoadFromDB()
	{
		// A missing key defaults to level 1 with 0 experience.
		this.level = _persistanceStore.GetInt(LEVEL_PERSISTANCE_KEY, 1);
		this.experience = _persistanceStore.GetInt(EXPERIENCE_PERSISTANCE_KEY, 0);

		if (_persistanceStore.HasKey(PENDING_LEVEL_UP_KEY))
		{
			// Pending info is stored as JSON and is null whenever the key is missing.
			pendingLevelUp = Json.Deserialize<LevelUpInfo>(_persistanceStore.GetString(PENDING_LEVEL_UP_KEY, string.Empty));
		}
	}

	#endregion

	#region PUBLIC METHODS

	/// <summary>
	/// <para> Saves level info into the DB. </para>
	/// </summary>
	public void Persist()
	{
		_persistanceStore.SetInt(LEVEL_PERSISTANCE_KEY, this.level, false);
		_persistanceStore.SetInt(EXPERIENCE_PERSISTANCE_KEY, this.experience, false);

		if (pendingLevelUp == null)
		{
			// A null pending value deletes the key so the next load sees no pending level-up.
			_persistanceStore.Remove(PENDING_LEVEL_UP_KEY);
		}
		else {
			_persistanceStore.SetString(PENDING_LEVEL_UP_KEY, Json.Serialize(pendingLevelUp), false);
		}

		// The sets pass false and the single Flush writes all three keys together.
		_persistanceStore.Flush();
	}

	/// <summary>
	/// <para> Sets the new level for the player. </para>
	/// </summary>
	public void SetLevel(int newLevel)
	{
		// Level is clamped to at least 1, since the level formulas start at 1.
		level = Mathf.Clamp(newLevel, 1, int.MaxValue);
	}

	/// <summary>
	/// <para> Sets the new experience for the player. </para>
	/// </summary>
	public void SetExperience(int newExperience)
	{
		this.experience = Mathf.Clamp(newExperience, 0, int.MaxValue);
	}

	/// <summary>
	/// <para> Sets the new level up info for the player. </para>
	/// </summary>
	public void SetPendingLevelUp(LevelUpInfo levelUpInfo)
	{
		this.pendingLevelUp = levelUpInfo;
	}

	#endregion

	#region PROPERTIES

	public int level
	{
		get;
		private set;
	}

	public int experience
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the pending level up info.
	/// </summary>
	public LevelUpInfo pendingLevelUp
	{
		get;
		private set;
	}

	#endregion
}
