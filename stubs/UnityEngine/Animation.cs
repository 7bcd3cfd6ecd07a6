// Stand-in for Unity's legacy Animation component (a played clip counts as playing until the next frame).
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        private int _playedFrame = -1;

        // Stand-in only: the last clip name asked for.
        public string LastPlayed { get; private set; }

        public bool isPlaying => _playedFrame == Time.frameCount;

        public bool Play(string animation)
        {
            LastPlayed = animation;
            _playedFrame = Time.frameCount;
            return true;
        }

        public void Stop() => _playedFrame = -1;
    }
}
