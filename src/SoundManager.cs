/*
 * Plays audio through one lazily created component that survives level loads. It holds two
 * AudioSources: one reused for every sound effect and one for looping music.
 */
using UnityEngine;

/// <summary>
/// Plays the sound effects and the music from the sound resources.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;
    private AudioSource _sfx;
    private AudioSource _music;
    public bool MuteSfx;

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("SoundManager").AddComponent<SoundManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _sfx = gameObject.AddComponent<AudioSource>();
        _music = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySfx(string path, bool loop)
    {
        // A single effect source means a new effect cuts off the one playing. An unknown path
        // makes Resources.Load return null, and then nothing plays.
        _sfx.clip = Resources.Load<AudioClip>(path);
        _sfx.loop = loop;
        // MuteSfx is read only when an effect starts, so changing it does not affect an effect
        // already playing.
        _sfx.mute = MuteSfx;
        _sfx.Play();
    }

    public void PlayMusic(string path)
    {
        _music.clip = Resources.Load<AudioClip>(path);
        _music.loop = true;
        _music.Play();
    }
}
