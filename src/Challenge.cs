/*
 * Service contract for challenge mode: a seed, an in-challenge flag, and a score whose changes are
 * pushed to registered listeners.
 */
using System;
using Assets.Scripts.Framework.Services;
using UnityEngine;

public interface Challenge : Provider {
    int GetChallengeSeed();
    int GetScore();
    void SetScore(int value);
    void SetIsInChallenge(bool value);
    bool IsInChallenge();
    void AddScoreListener(Action<int> listener);
    void RemoveScoreListener(Action<int> listener);
}
