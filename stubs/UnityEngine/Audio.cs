// Stand-in for Unity's UnityEngine.Audio mixer assets (referenced only).
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }

    public class AudioMixerGroup : Object
    {
    }
}
