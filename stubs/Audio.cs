// Stands in for Unity's audio: AudioClip and an AudioSource that keeps its clip and whether it plays.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool isPlaying { get; private set; }
        /// <summary>Plays the clip, if there is one, from the start.</summary>
        public void Play() => isPlaying = m_Clip != null;
        public void Stop() => isPlaying = false;
    }
}
