/*
 * Looks up Facebook scores for the current user and their friends, keeping them in an in-memory
 * cache keyed by ID. Cache entries expire after SCORE_CACHE_EXPIRATION_DURATION. Each read tries
 * the cache first. On a miss it sends a GetScores request and writes the whole result dictionary
 * into the cache before picking out the requested value. Only positive scores are cached, so a
 * user without a positive score is fetched again on every lookup. GetScoredFriends answers from
 * the cache only when every listed user has a fresh entry, and it returns users sorted from
 * highest score to lowest.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score.Requests;
using Assets.Scripts.Framework.Util;
using Facebook.Unity;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score
{
    public class ScoreImplementation
    {
        const long SCORE_CACHE_EXPIRATION_DURATION = 3600; // in seconds


        private class ScoreComparer: IComparer<ScoredFBUser>
        {
            public int Compare(ScoredFBUser x, ScoredFBUser y)
            {
                // Orders higher scores first: comparing 9 with 5 returns -1, so 9 sorts ahead of
                // 5. Equal scores return 0.
                if (x.Score > y.Score)
                    return -1;
                if (y.Score > x.Score)
                    return 1;
                return 0;
            }
        }

        private class ScoreCache
        {
            public long Score;
            public long Timestamp;
        }

        private readonly Dictionary<string, ScoreCache> _scoreCache = new Dictionary<string, ScoreCache>(); // FacebookID, Score

        public ScoreImplementation()
        {

        }

        public void WarmupCache(Facebook fb)
        {
            // Runs the friend lookup, including the current user, with empty callbacks; the only
            // effect is filling the cache.
            GetScoredFriends(fb, true, (res) => {}, () => {});
        }

        public void SetScore(long score, Action successCallback, Action failureCallback)
        {
            new SetScore(score, () => {
                                          // The user's own entry is refreshed before
                                          // successCallback runs, so a GetMyScore call made inside
                                          // the callback sees the new score, provided it is
                                          // positive.
                                          UpdateCache(AccessToken.CurrentAccessToken.UserId, score);
                                          successCallback();
                                          ServiceLocator.GetFacebook().UpdateFBScore();
            }, failureCallback);
        }

        public void GetMyScore(Action<long> successCallback, Action failureCallback)
        {
            // A fresh cache entry answers synchronously, before this method returns. A miss
            // answers later, from the request callback.
            var entry = GetCached(AccessToken.CurrentAccessToken.UserId);
            if (entry != null)
            {
                successCallback (entry.Score);
            }
            else
            {
                new GetScores((results) => {
                    UpdateCachesFromDictionary(results);
                    // If the current user is missing from the results, the call fails. A score of
                    // zero that is present is returned but not cached.
                    if (results.ContainsKey(AccessToken.CurrentAccessToken.UserId))
                    {
                        var score = results[AccessToken.CurrentAccessToken.UserId];
                        UpdateCache(AccessToken.CurrentAccessToken.UserId, score);
                        successCallback(score);
                    }
                    else
                    {
                        failureCallback();
                    }
                }, failureCallback);
            }
        }


        public void GetScore(string facebookId,Action<long> successCallback, Action failureCallback)
        {
            var entry = GetCached(facebookId);
            if (entry != null)
            {
                successCallback (entry.Score);
            }
            else
            {
                // Follows the same flow as GetMyScore, but for any ID.
                new GetScores((results) => {
                    UpdateCachesFromDictionary(results);
                    if (results.ContainsKey(facebookId))
                    {
                        var score = results[facebookId];
                        UpdateCache(facebookId, score);
                        successCallback(score);
                    }
                    else
                    {
                        failureCallback();
                    }
                }, failureCallback);
            }
        }

        public void GetScoredFriends(Facebook fbProvider, bool includeSelf, Action<ScoredFBUser[]> successCallback, Action failureCallback)
        {
            var allCached = true;

            //1. Get Facebook Friends
            var friends = fbProvider.GetFriends();
            // A null friends list is treated as empty. With includeSelf false and no friends, the
            // cached path returns an empty array without sending a request.
            if (friends == null)
                friends = new FBUser[0];

            var res = new List<ScoredFBUser>();

            if (includeSelf && fbProvider.GetMe() != null)
            {
                // Copies the friends into an array one longer, so the current user ends up last.
                var tmp = new FBUser[friends.Length + 1];
                for (int i=0; i<friends.Length;++i)
                    tmp[i] = friends[i];
                tmp[tmp.Length-1] = fbProvider.GetMe();
                friends = tmp;
            }

            //2. See if we've got cached / valid data
            for (int i=0; i<friends.Length; ++i)
            {
                // Stops at the first user without a fresh entry, so a partly cached list is never
                // returned.
                var scoreCache = GetCached(friends[i].Id);
                if (scoreCache != null)
                {
                    var entry = new ScoredFBUser();
                    entry.Id = friends[i].Id;
                    entry.Name = friends[i].Name;
                    entry.Score = scoreCache.Score;
                    res.Add(entry);
                }
                else
                {
                    allCached = false;
                    break;
                }
            }

            if (allCached)
            {
                res.Sort(new ScoreComparer());
                successCallback(res.ToArray());
            }
            else
            {
                // Discards the partial cached results, because the full list is rebuilt from the
                // request.
                res.Clear();

                new GetScores ((results) => {
                    UpdateCachesFromDictionary(results);

                    // Only IDs that match an entry in friends are kept, and that array includes
                    // the current user when it was appended. Listed users missing from the results
                    // are left out rather than given a score of zero.
                    foreach (var kvp in results)
                    {
                        var facebookId = kvp.Key;
                        var score = kvp.Value;

                        ScoredFBUser user = null;
                        for (int i=0; i<friends.Length; ++i)
                        {
                            if (friends[i].Id == facebookId)
                            {
                                user = new ScoredFBUser();
                                user.Id = friends[i].Id;
                                user.Name = friends[i].Name;
                                break;
                            }
                        }

                        if (user != null)
                        {
                            user.Score = score;
                            res.Add(user);
                        }
                    }

                    res.Sort(new ScoreComparer());
                    successCallback(res.ToArray());
                }, failureCallback);
            }
        }

        private void UpdateCachesFromDictionary(Dictionary<string, long> scores)
        {
            foreach (var kvp in scores)
            {
                // Non-positive scores are skipped here; UpdateCache applies the same rule.
                if (kvp.Value > 0)
                    UpdateCache(kvp.Key, kvp.Value);
            }
        }

        private void UpdateCache(string userId, long score)
        {
            if (score > 0)
            {
                // An existing entry is overwritten in place with a new timestamp, so its expiry
                // window starts again.
                if (_scoreCache.ContainsKey(userId))
                {
                    _scoreCache[userId].Score = score;
                    _scoreCache[userId].Timestamp = Util.Util.GetTime();
                }
                else
                {
                    var entry = new ScoreCache {Score = score, Timestamp = Util.Util.GetTime()};
                    _scoreCache.Add(userId, entry);
                }
            }
        }

        private ScoreCache GetCached(string userId)
        {
            ScoreCache cachedScore = null;
            if (_scoreCache.ContainsKey(userId))
            {
                // Expired entries stay in the dictionary but are reported as missing until the
                // next update overwrites them.
                if (IsStillValid(_scoreCache[userId]))
                    cachedScore = _scoreCache[userId];
            }
            return cachedScore;
        }

        private bool IsStillValid(ScoreCache cachedScore)
        {
            // An entry stored at time 1000 is valid through 4599 and expired from 4600 on, because
            // the difference must be strictly below 3600.
            return Util.Util.GetTime() - cachedScore.Timestamp < SCORE_CACHE_EXPIRATION_DURATION;
        }
    }
}
