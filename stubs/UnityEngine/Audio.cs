// Stand-in for the Unity engine (not Unity): AudioClip, AudioSource, AudioListener; no sound output.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
