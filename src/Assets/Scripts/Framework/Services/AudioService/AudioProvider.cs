/*
 * Audio provider that creates its EffectController in Start and forwards each PlayEffect to it;
 * Destroy detaches the controller from the settings, so both PlayEffect and Destroy need Start to
 * have run first.
 */
using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using Assets.Scripts.Framework.Services.AudioService.SFX;

namespace Assets.Scripts.Framework.Services.AudioService
{
    internal class AudioProvider : Audio, Provider
    {
        private EffectController sfx;

        public void Awake()
        {
        }

        public void Start()
        {
            sfx = new EffectController();
        }

        public void Destroy()
        {
            sfx.Destroy();
        }

        public void PlayEffect(Effect effect)
        {
            sfx.PlayEffect(effect);
        }
    }
}
