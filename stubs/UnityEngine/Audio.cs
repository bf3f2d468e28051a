// Stand-in for UnityEngine.AudioSource and AudioClip: no sound; the source keeps its clip, volume and play state.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool mute { get; set; }

        public bool loop { get; set; }

        public bool isPlaying { get; private set; }

        /// <summary>The clip last played once over the others (null before any).</summary>
        public AudioClip LastOneShot { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            LastOneShot = clip;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            LastOneShot = clip;
        }
    }
}
