/*
 * Asset that maps Effect values to AudioClips; GetEffectClip swaps the generic merge effects for a
 * random numbered variant, then searches the info array, and returns null when nothing should or
 * can play.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.Framework.Services.AudioService.Dictionary
{
    public class AudioData : ScriptableObject
    {
        [Serializable]
        public struct AudioInfo
        {
            public Effect effect;
            public AudioClip clip;
        }
        public AudioInfo[] info;

        /// <summary>
        /// The search is linear and the first matching entry wins, so a second entry for the same
        /// effect is never played.
        /// </summary>
        public AudioClip GetEffectClip(Effect effect)
        {
            if (effect == Effect.NEW_PIECE)
            {
                return null;
            }
            if(effect == Effect.MERGE)
            {
                // Range with ints excludes the upper bound, so this picks one of MERGE1 to MERGE6;
                // Enum.Parse throws if the chosen name is not an Effect member.
                string effectKey = "MERGE" + UnityEngine.Random.Range(1, 7);
                effect = (Effect)Enum.Parse(typeof(Effect), effectKey);
            }
            if (effect == Effect.MERGE_CHAIN_2_1)
            {
                // Picks one of MERGE_CHAIN_2_1 to MERGE_CHAIN_2_3, so the input value itself can
                // be chosen again.
                string chainKey = "MERGE_CHAIN_2_" + UnityEngine.Random.Range(1, 4);
                effect = (Effect)Enum.Parse(typeof(Effect), chainKey);
            }
            foreach (AudioInfo currentInfo in info)
            {
                if (currentInfo.effect == effect)
                {
                    return currentInfo.clip;
                }
            }
            return null;
        }
    }
}
