/*
 * Declares an audio provider whose single operation plays one sound effect from the Effect enum.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Assets.Scripts.Framework.Services.AudioService
{
    public interface Audio : Provider
    {
        void PlayEffect(Effect effect);
    }
}
