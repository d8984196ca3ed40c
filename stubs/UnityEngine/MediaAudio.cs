// Stand-in for Unity's audio (AudioClip, AudioSource): nothing sounds; what would be heard is recorded in AudioSource.played
// and printed ("sound: <clip>"), as the player prints the screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1;

        // Stand-in only: every clip started while the source could be heard (active, enabled, not muted, volume above 0).
        [System.NonSerialized] public List<AudioClip> played = new List<AudioClip>();

        bool audible { get { return enabled && gameObject.activeInHierarchy && !mute && volume > 0; } }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && audible) Record(clip);
        }

        public void Play()
        {
            if (clip != null && audible) Record(clip);
        }

        void Record(AudioClip clip)
        {
            played.Add(clip);
            System.Console.WriteLine("sound: " + clip.name);
        }
    }
}
