// Stand-in for UnityEngine's AudioSource, AudioClip and Animator (not Unity's code): they print what is played and record what is set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class AudioClip : Object
{
    public float length { get; internal set; }
}

public class AudioSource : Behaviour
{
    private bool _playing;
    private float _startedAt;

    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1f;
    public bool loop { get; set; }
    public bool playOnAwake { get; set; } = true;
    public float spatialBlend { get; set; }

    public bool isPlaying => _playing && (loop || clip == null || clip.length <= 0f || Time.time - _startedAt < clip.length);

    public void Play() => Start(clip);

    private void Start(AudioClip played)
    {
        _playing = true;
        _startedAt = Time.time;
        System.Console.Out.WriteLine("[sound] " + (played != null ? played.name : "none"));
    }

    public void Stop() => _playing = false;

    public void PlayOneShot(AudioClip clip) => Start(clip);

    /// <summary>
    /// volumeScale is ignored here. Unity scales the one-shot's volume by it.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volumeScale) => Start(clip);
}

public class AnimatorControllerParameter
{
    public string name { get; set; }
    public int nameHash => Animator.StringToHash(name);
}

public class Animator : Behaviour
{
    private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
    private readonly Dictionary<int, string> _params = new Dictionary<int, string>();

    public float speed { get; set; } = 1f;
    private string _playedState;

    public AnimatorControllerParameter[] parameters => _params.Values.Select(n => new AnimatorControllerParameter { name = n }).ToArray();

    public static int StringToHash(string name)
    {
        unchecked
        {
            int h = (int)2166136261;
            foreach (char c in name ?? "")
            {
                h = (h ^ c) * 16777619;
            }
            return h;
        }
    }

    private void Set(string name, object value)
    {
        int hash = StringToHash(name);
        _params[hash] = name;
        _values[hash] = value;
    }

    private T Get<T>(int hash) => _values.TryGetValue(hash, out object v) && v is T t ? t : default(T);

    /// <summary>
    /// A trigger stays set to true here. Unity's Animator resets a trigger once a transition
    /// consumes it.
    /// </summary>
    public void SetTrigger(string name) => Set(name, true);
    public void SetBool(string name, bool value) => Set(name, value);
    public void SetFloat(string name, float value) => Set(name, value);
    public void SetInteger(string name, int value) => Set(name, value);
    public void SetFloat(int id, float value) => _values[id] = value;
    public bool GetBool(string name) => Get<bool>(StringToHash(name));
    public float GetFloat(string name) => Get<float>(StringToHash(name));
    public float GetFloat(int id) => Get<float>(id);
    public int GetInteger(string name) => Get<int>(StringToHash(name));

    /// <summary>
    /// Play only records the state name here. Unity's Animator switches to that state.
    /// </summary>
    public void Play(string stateName) => _playedState = stateName;
}
