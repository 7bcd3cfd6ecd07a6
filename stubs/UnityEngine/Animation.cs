// Stand-in for Unity's legacy Animation component (a played clip counts as playing until the next frame;
// a clip that the host gave it runs when played: here a clip sets one child object active or inactive).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        private int _playedFrame = -1;
        [SerializeField] private List<(string name, string path, bool active)> _clips = new List<(string name, string path, bool active)>();

        // Stand-in only: the last clip name asked for.
        public string LastPlayed { get; private set; }

        public bool isPlaying => _playedFrame == Time.frameCount;

        // Stand-in only: the host's clip asset, under its name.
        public void AddClip(string name, string path, bool active) => _clips.Add((name, path, active));

        public bool Play(string animation)
        {
            LastPlayed = animation;
            _playedFrame = Time.frameCount;
            foreach (var clip in _clips)
                if (clip.name == animation)
                    transform.Find(clip.path).gameObject.SetActive(clip.active);
            return true;
        }

        public void Stop() => _playedFrame = -1;
    }
}
