// Stand-in for Unity: AudioSource. There is no sound device: it records what plays, for the host to show.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Component
    {
        public AudioClip clip { get; set; }

        public bool playOnAwake { get; set; } = true;

        public bool mute { get; set; }

        public bool isPlaying { get; private set; }

        /// <summary>
        /// The clips that played, oldest first; the host reads and clears it.
        /// </summary>
        public List<AudioClip> Played { get; } = new List<AudioClip>();

        public void Play()
        {
            isPlaying = true;
            Played.Add(clip);
        }

        private void Awake()
        {
            if (playOnAwake && clip != null)
                Play();
        }
    }
}
