// Stand-in for Unity's AudioSource: playing is recorded, no sound.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        // Stand-in only: how often Play was called.
        public int PlayCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
            PlayCount++;
        }
    }
}
