/*
 * Gates sound effects on the SFX setting: it creates the effect player, caches the setting at
 * construction, keeps that copy current through a settings listener, and Destroy removes the
 * listener.
 */
using Assets.Scripts.Framework.Message;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Assets.Scripts.Framework.Services.AudioService.SFX
{
    internal class EffectController
    {
        private readonly EffectPlayer _player;
        /// <summary>
        /// Cached so PlayEffect needs no settings lookup; only OnSfxSettingsChanged refreshes it
        /// after construction.
        /// </summary>
        private bool _isSfxOn = true;

        public EffectController()
        {
            _player = EffectPlayer.NewPlayer();
            _isSfxOn = ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX);
            ServiceLocator.GetSettings().AddSettingsListener(SettingsType.SFX, OnSfxSettingsChanged);
        }

        public void PlayEffect(Effect effect)
        {
            // With SFX off the effect is dropped, not queued for later.
            if (_isSfxOn)
            {
                _player.PlayEffect(effect);
            }
        }

        private void OnSfxSettingsChanged()
        {
            _isSfxOn = ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX);
        }

        public void Destroy()
        {
            ServiceLocator.GetSettings().RemoveSettingsListener(SettingsType.SFX, OnSfxSettingsChanged);
        }
    }
}
