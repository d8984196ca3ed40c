/*
 * Adds per-id bonuses to piece weights and carries those bonuses from one session to the next in a
 * stored JSON dictionary. Construction subscribes to the score and weight-save topics and listens
 * for new high scores. It then loads any saved bonuses and tops ids 5 and 6 up by 7. Callers pass
 * weight tables through UpdateWeights to get boosted copies. Reaching the high score turns saving
 * off, so the next save writes an empty string and the following load starts with no bonuses.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Util;

public class DynamicWeightChanger : MessageBus.Subscriber
{
	protected enum SaveStatus
    {
        DontSave,
		Save,

		Count
    }

    protected const string savedPreviousWeightKey = "saved_prev_weights";

    protected SaveStatus CurrentSaveStatus;

    protected IScoreManager scoreManager;

	/// <summary>
	/// Maps a weight id to the amount added to that weight. When the dictionary is empty, weights
	/// pass through unchanged.
	/// </summary>
	protected Dictionary<int, int> weightToChange = new Dictionary<int, int>();	

	public DynamicWeightChanger()
	{
		// This calls a virtual method from the constructor, so a subclass override runs before the
		// subclass's own constructor body.
		InitializationFacade();
	}

	protected virtual void InitializationFacade ()
	{
		InitializeSubcriber();
		LoadPreviousWeightToChange();
	}

	protected virtual void InitializeSubcriber ()
	{
		MergedServiceProvider.GetService<MessageBus>().Subscribe(MessageBus.Topic.SCORE_UPDATE, this);
		MergedServiceProvider.GetService<MessageBus>().Subscribe(MessageBus.Topic.UPDATE_DYNAMIC_WEIGHTS, this);

		ServiceLocator.GetHighScore().AddListener(ListenerToHighscoreEvent);
		scoreManager = MergedServiceProvider.GetService<IScoreManager>();

		CurrentSaveStatus = SaveStatus.Save;
	}

	protected virtual void ListenerToHighscoreEvent(long highscore)
	{
		DisableSaveAtEnd();
	}

	protected void DisableSaveAtEnd ()
	{
		CurrentSaveStatus = SaveStatus.DontSave;
	}
	
	protected virtual void LoadPreviousWeightToChange ()
	{
		string prevChange = ServiceLocator.GetDB().GetString(savedPreviousWeightKey, string.Empty);

		if (!string.IsNullOrEmpty(prevChange))
		{
			// Loading happens only when a saved string exists, and the top-up comes after it. For
			// example, a saved {5:7, 6:7} becomes {5:14, 6:14}.
			weightToChange = Json.Deserialize<Dictionary<int, int>>(prevChange);
			InitializeWeightToChange();
		}
	}

	protected virtual void InitializeWeightToChange ()
	{
		AddWeightToChange(5, 7);
		AddWeightToChange(6, 7);
	}

	protected void AddWeightToChange (int weightId, int weightToAddEachSession)
	{
		if (weightToChange.ContainsKey(weightId))
		{
			weightToChange[weightId] += weightToAddEachSession;
		}
		else
		{
			weightToChange.Add(weightId, weightToAddEachSession);
		}
	}

	/// <summary>
	/// Returns a new dictionary and leaves the input untouched. For example, weights {5:10, 7:3}
	/// with bonuses {5:14} give {5:24, 7:3}.
	/// </summary>
	public virtual Dictionary<int, int> UpdateWeights (Dictionary<int, int> weights)
	{		
		Dictionary<int, int> changedWeights = new Dictionary<int, int>();

		foreach (KeyValuePair<int, int> pair in weights) 
		{
			int key = pair.Key;
			int weightVal = pair.Value;
			
			changedWeights.Add(key, GetChangedWeight(key, weightVal));
		}

		return changedWeights;
	}

    public int GetChangedWeight(int weightId, int weightValue)
    {
        if (weightToChange.ContainsKey(weightId))
        {
            return weightValue + weightToChange[weightId];
        }
        else
        {
            return weightValue;            
        }
	}

	public virtual void OnEvent (MessageBus.Event anEvent)
	{
		if (anEvent.topic.Equals(MessageBus.Topic.UPDATE_DYNAMIC_WEIGHTS))
		{
			SaveWeightValues();
		}
		else if (anEvent.topic.Equals(MessageBus.Topic.SCORE_UPDATE))
		{
			ProcessScoreAndWeight();
		}
	}

	protected virtual void SaveWeightValues ()
	{
		// With saving disabled an empty string is stored, which LoadPreviousWeightToChange treats
		// as nothing saved.
		string serializedSet = CurrentSaveStatus.Equals(SaveStatus.Save) ? Json.Serialize(weightToChange) : string.Empty;
		ServiceLocator.GetDB().SetString(savedPreviousWeightKey, serializedSet, true);
    }

	protected virtual void ProcessScoreAndWeight ()
	{
		if (IsHighScorePassed())
		{
			DisableSaveAtEnd();
			weightToChange.Clear();		
		}
	}
	
	protected virtual bool IsHighScorePassed ()
	{
		// The save status is checked first, so once saving is off the high-score comparison stops
		// and the clear below runs only once.
		return CurrentSaveStatus.Equals(SaveStatus.Save) && scoreManager.rawScore >= ServiceLocator.GetHighScore().GetHighScore();
	}
}
