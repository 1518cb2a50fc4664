// Stand-in for the Unity engine: audio, animation, materials, UI, text and scenes, each keeping its state plainly.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// State is only kept: an Animator bool drives no state change, and a snapshot is switched to
    /// at once, ignoring timeToReach, where Unity blends over that time.
    /// </summary>
    public class AudioClip : Object { }

    // no sound device: the source keeps what it played
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        internal AudioClip lastPlayed;
        internal int playCount;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; lastPlayed = clip; playCount++; }
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { lastPlayed = clip; playCount++; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal string state;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Play(string stateName) => state = stateName;
    }

    public class Material : Object
    {
        public Color color;
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; }
    }

    public class Texture2D : Object { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }

    public class AudioMixerSnapshot : Object
    {
        internal static AudioMixerSnapshot current;
        public void TransitionTo(float timeToReach) => current = this;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // the scene loads at the end of the frame
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
