// Stand-in for Unity's built-in audio (AudioSource, AudioClip, AudioMixer, AudioConfiguration): the game's sound
// goes through FMOD, so these only hold the values they are given; nothing is heard.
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

        public void Play()
        {
        }
    }

    public struct AudioConfiguration
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
