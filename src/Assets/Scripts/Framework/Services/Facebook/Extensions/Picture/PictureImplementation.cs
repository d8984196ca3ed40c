/*
 * Caches profile pictures per Facebook id. GetPicture answers from the cache while an entry is
 * fresh and otherwise starts a GetPicture request whose success stores the texture before it
 * reaches the caller; failures pass straight through and are not cached, so the next call tries
 * again. Freshness is measured against Util.GetTime at store time, and expired entries stay in the
 * dictionary until a new download overwrites them.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Picture.Requests;
using Assets.Scripts.Framework.Util;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Picture
{
    public class PictureImplementation
    {
        /// <summary>
        /// Maximum age of an entry in Util.GetTime units: an entry stored at 1000 is still served
        /// at 4599 and fetched again from 4600.
        /// </summary>
        private const long PICTURE_CACHE_EXPIRATION_DURATION = 3600;
        readonly Dictionary<string, TextureCache> _pictureCache = new Dictionary<string, TextureCache>();

        /// <summary>
        /// Fetches each id with empty callbacks so later GetPicture calls hit the cache; ids that
        /// are still fresh cause no request.
        /// </summary>
        public void WarmupCache(string[] facebookIds)
        {
            for (int i = 0; i < facebookIds.Length; i++)
            {
                this.GetPicture(facebookIds[i], res => { }, () => { });
            }
        }

        public void GetPicture(string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            TextureCache cachedTexture = this.GetCached(facebookId);
            if (cachedTexture != null)
            {
                // A cache hit calls back before GetPicture returns.
                successCallback.Invoke(cachedTexture.Texture);
            }
            else
            {
                new GetPicture(facebookId, picture =>
                {
                    this.UpdateCache(facebookId, picture);
                    successCallback.Invoke(picture);
                }, failureCallback);
            }
        }

        /// <summary>
        /// Overwrites both texture and timestamp of an existing entry, which restarts its expiry
        /// window.
        /// </summary>
        void UpdateCache(string userId, Texture2D texture)
        {
            if (_pictureCache.ContainsKey(userId))
            {
                _pictureCache[userId].Texture = texture;
                _pictureCache[userId].Timestamp = Util.Util.GetTime();
            }
            else
            {
                TextureCache cache = new TextureCache
                {
                    Texture = texture,
                    Timestamp = Util.Util.GetTime()
                };

                _pictureCache.Add(userId, cache);
            }
        }

        /// <summary>
        /// Returns null both for unknown ids and for expired ones, which makes GetPicture download
        /// again.
        /// </summary>
        private TextureCache GetCached(string userId)
        {
            TextureCache textureCache = null;
            if (_pictureCache.ContainsKey(userId) && this.IsStillValid(_pictureCache[userId]))
            {
                textureCache = _pictureCache[userId];
            }
            return textureCache;
        }

        private bool IsStillValid(TextureCache cachedTexture)
        {
            return Util.Util.GetTime() - cachedTexture.Timestamp < PICTURE_CACHE_EXPIRATION_DURATION;
        }

        private class TextureCache
        {
            public Texture2D Texture;
            public long Timestamp;
        }
    }
}
