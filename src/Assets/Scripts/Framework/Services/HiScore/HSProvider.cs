/*
 * Keeps the player's best score, which is loaded from the local database at Start and raised only
 * by strictly higher scores. A new best is saved, posted to the game service, passed to listeners
 * and, when logged in, sent to Facebook. On Facebook login the remote score is compared with the
 * local one. A higher remote score is adopted; otherwise the local best is sent up. _highScore is
 * 0 until Start loads it.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Backend;
using Assets.Scripts.Framework.Services.Facebook;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.HiScore
{
    class HSProvider : Assets.Scripts.Framework.Services.HiScore.HighScore, Provider
    {
        private const string HIGH_SCORE_DB_KEY = "highscore";

        private readonly List<Action<long>> _listeners = new List<Action<long>>();

        private long _highScore;

        public HSProvider()
        {
        }

        public void Awake()
        {
        }

        public void Start()
        {
            // A missing key reads as 0, so any positive first score becomes the best.
            _highScore = ServiceLocator.GetDB().GetLong(HIGH_SCORE_DB_KEY, 0);

            ServiceLocator.GetFacebook().AddListener(FacebookEvent.LOGGED_IN, OnFacebookLogin);
        }

        public void Destroy()
        {
            ServiceLocator.GetFacebook().RemoveListener(FacebookEvent.LOGGED_IN, OnFacebookLogin);
        }

        /// <summary>
        /// Equal scores are ignored. For example, with a best of 500, a score of 500 does nothing,
        /// while 501 is saved, posted and tracked.
        /// </summary>
        public void NewScore(long score)
        {
            if (score > _highScore)
            {
                UpdateHighScore(score);

                // Both callbacks are empty, so the result of the Facebook score write is not
                // observed.
                ServiceLocator.GetFacebook().SetScore(_highScore, delegate
                {
                }, delegate
                {
                });
                ServiceLocator.GetAnalytics().TrackEvent(HIGH_SCORE_DB_KEY, new Dictionary<string, string> { { "score", score.ToString() } });
            }
        }

        public long GetHighScore()
        {
            return _highScore;
        }

        public void AddListener(Action<long> listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void RemoveListener(Action<long> listener)
        {
            if (_listeners.Contains(listener))
            {
                _listeners.Remove(listener);
            }
        }

        /// <summary>
        /// For example, a local 500 against a remote 300 sends 500 to Facebook, while a remote 700
        /// replaces the local 500 through UpdateHighScore. Equal scores are sent again.
        /// </summary>
        private void OnFacebookLogin()
        {
            ServiceLocator.GetFacebook().GetMyScore(delegate (long score)
            {
                if (score > _highScore)
                {
                    UpdateHighScore(score);
                }
                else
                {
                    ServiceLocator.GetFacebook().SetScore(_highScore, delegate
                    {
                    }, delegate
                    {
                    });
                }
            }, delegate
            {
            });
        }

        private void UpdateHighScore(long score)
        {
            // The new value is stored and persisted before listeners run, so they can read it
            // through GetHighScore.
            _highScore = score;
            ServiceLocator.GetDB().SetLong(HIGH_SCORE_DB_KEY, _highScore, true);

            ServiceLocator.GetGameService().PostScore(score);

            TriggerListeners();

            if (ServiceLocator.GetFacebook().IsLoggedIn())
            {
                ServiceLocator.GetFacebook().UpdateFBScore();
            }
        }

        private void TriggerListeners()
        {
            // Listeners are called on a copy so they can unsubscribe while being notified. Each
            // one receives the new best.
            List<Action<long>> temp = new List<Action<long>>();
            temp.AddRange(_listeners);
            for (int i = 0; i < temp.Count; i++)
            {
                temp[i](_highScore);
            }
        }
    }
}
