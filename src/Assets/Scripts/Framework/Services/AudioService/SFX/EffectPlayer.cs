/*
 * Scene-independent component that plays effects: the factory creates it, Awake loads the
 * AudioData asset and adds an AudioSource, and PlayEffect resolves a clip through AudioData and
 * plays it one-shot.
 */
using UnityEngine;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Assets.Scripts.Framework.Services.AudioService.SFX
{
    internal class EffectPlayer : MonoBehaviour
    {
        private AudioData _audioData;
        private AudioSource _audioSource;

        public static EffectPlayer NewPlayer()
        {
            GameObject go = new GameObject("EffectPlayer");
            // AddComponent runs Awake at once, so both fields are set before the player is
            // returned.
            return go.AddComponent<EffectPlayer>();
        }

        public void PlayEffect(Effect effect)
        {
            AudioClip effectClip = _audioData.GetEffectClip(effect);
            if (effectClip != null)
            {
                Play(effectClip);
            }
        }

        private void Play(AudioClip clip)
        {
            // PlayOneShot lets effects overlap instead of cutting each other off.
            _audioSource.PlayOneShot(clip);
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // Needs an asset named "AudioData" under a Resources folder; Load returns null when
            // there is none.
            _audioData = Resources.Load<AudioData>("AudioData");
            _audioSource = gameObject.AddComponent<AudioSource>();
        }
    }
}
