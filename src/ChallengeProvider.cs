/*
 * Tracks the challenge mode flag and the best challenge score. Start loads the score from the DB;
 * SetScore keeps a value only when it beats the current one, saves it and notifies listeners; each
 * new listener is called once with the current score as it is added. Destroy drops all listeners.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;

internal class ChallengeProvider : Challenge, Provider
{
    private bool isInChallenge;
    /// <summary>
    /// Stays 0 until Start loads the stored best, which itself defaults to 0.
    /// </summary>
    private int challengeScore;
    private readonly string CHALLENGE_SCORE_KEY = "UserChallengeScore";
    private readonly List<System.Action<int>> scoreListeners = new List<System.Action<int>>();

    public void Awake()
    {
    }

    public void Start()
    {       
        challengeScore = ServiceLocator.GetDB().GetInt(CHALLENGE_SCORE_KEY, 0);
    }

    public void Destroy()
    {
        scoreListeners.Clear();
    }

    public int GetChallengeSeed()
    {
        return 0;
    }

    public int GetScore()
    {
        return challengeScore;
    }

    /// <summary>
    /// Example: with 50 stored, SetScore(40) and SetScore(50) do nothing, while SetScore(75) saves
    /// 75 and sends 75 to every listener.
    /// </summary>
    public void SetScore(int value)
    {
        if(value > challengeScore)
        {
            challengeScore = value;
            ServiceLocator.GetDB().SetInt(CHALLENGE_SCORE_KEY, value, false);
            this.DispatchScoreUpdate();
        }
    }

    public void SetIsInChallenge(bool value)
    {
        this.isInChallenge = value;
    }

    public bool IsInChallenge()
    {
        return this.isInChallenge;
    }

    public void AddScoreListener(System.Action<int> listener)
    {
        this.scoreListeners.Add(listener);
        this.DispatchScoreUpdate();
    }

    /// <summary>
    /// Removing a listener that is not registered throws; a listener added twice loses only one
    /// registration per call.
    /// </summary>
    public void RemoveScoreListener(System.Action<int> listener)
    {
        if (this.scoreListeners.Contains(listener))
        {
            this.scoreListeners.Remove(listener);
            return;
        }
        else
        {
            throw new System.Exception("Challenge Service does not contain this score listener");
        }
    }

    private void DispatchScoreUpdate()
    {
        // Iterates over a copy so listeners can add or remove listeners during the dispatch
        // without disturbing the loop; null entries are skipped.
        List<System.Action<int>> copyList = new List<System.Action<int>>();
        copyList.AddRange(this.scoreListeners);
        for (int i = 0; i < copyList.Count; i++)
        {
            if (copyList[i] != null)
            {
                copyList[i].Invoke(this.challengeScore);
            }
        }
    }
}
