/*
 * Plays looping background music and one-shot UI sounds through two AudioSources on the same
 * GameObject, and saves the chosen volumes through PlayerPrefsHelper. Awake must run before any
 * static call: it stores the instance, sorts the sources by their loop flag and applies the saved
 * volumes. The music calls record the current MusicType, so asking again for the kind already
 * playing does not restart the track.
 */
using Game.Utils;
using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioClip[] m_PlanetMusic = null;
    public AudioClip[] m_DungeonMusic = null;
    public AudioClip m_ButtonClick = null;
    public AudioClip m_ShowMessage = null;
    public AudioClip m_RuneUpgradeSuccess = null;
    public AudioClip m_RuneUpgradeFailed = null;

    private AudioSource m_MusicSource = null;
    private AudioSource m_SoundsSource = null;

    private enum MusicType
    {
        None,
        Planet,
        Dungeon
    }

    /// <summary>
    /// Set in Awake; every static method reaches the audio sources through this field.
    /// </summary>
    private static SoundManager m_Instance = null;
    private MusicType m_MusicType = MusicType.None;

    private const float SoundsMinVolume = -80f;
    private const float SoundsMaxVolume = 10f;
    private const float m_SoundsDelay = 0.2f;

    public void Awake()
    {
        m_Instance = this;

        var sources = GetComponents<AudioSource>();
        for (int i = 0; i < sources.Length; ++i)
        {
            // The looping source is taken for music and any other for effects; if several share a
            // kind, the last one found is kept.
            if (sources[i].loop)
                m_MusicSource = sources[i];
            else
                m_SoundsSource = sources[i];
        }

        // AudioListener.volume scales all audio, so the sounds slider also lowers music on top of
        // the music source's own volume.
        AudioListener.volume = GetSoundsSliderValue();
        m_MusicSource.volume = GetMusicSliderValue();
    }
    private static float GetMixerVolumeFromSlider(float slider)
    {
        return slider > 0.5f ? (slider - 0.5f) * SoundsMaxVolume * 2f : (0.5f - slider) * SoundsMinVolume * 2f;
    }
    private static float GetSliderValueFromMixerVolume(float volume)
    {
        return volume >= 0f ? 0.5f + 0.5f * volume / SoundsMaxVolume : 0.5f - 0.5f * volume / SoundsMinVolume;
    }
    public static float GetSoundsSliderValue()
    {
        return PlayerPrefsHelper.GetSoundsVolume();
    }

    public static float GetMusicSliderValue()
    {
        return PlayerPrefsHelper.GetMusicVolume();
    }
    public static void ChangeMusicVolume(float slider)
    {
        // The slider value is used directly as the AudioSource volume and is also saved, so Awake
        // restores it next time.
        m_Instance.m_MusicSource.volume = slider;
        PlayerPrefsHelper.SetMusicVolume(slider);
    }
    public static void ChangeSoundsVolume(float slider)
    {
        AudioListener.volume = slider;
        PlayerPrefsHelper.SetSoundsVolume(slider);
    }

    void PlaySound(AudioClip clip, float volume = 1f)
    {
        m_SoundsSource.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Real-time stamp of the last accepted click, shared by all callers.
    /// </summary>
    static float m_LastTimeClick = 0f;
    public static void PlayButtonClick()
    {
        // Clicks closer together than m_SoundsDelay are dropped, e.g. last at 1.00 and a new click
        // at 1.15 gives 0.15, which is not above 0.2. The stamp is updated even when no instance
        // exists.
        if (GameManager.m_LastRealTime - m_LastTimeClick > m_SoundsDelay)
        {
            m_LastTimeClick = GameManager.m_LastRealTime;

            if (m_Instance != null)
                m_Instance.PlaySound(m_Instance.m_ButtonClick, 0.5f);
        }
    }
    public static void PlayMessageSound()
    {
        if (m_Instance != null)
            m_Instance.PlaySound(m_Instance.m_ShowMessage, 0.5f);
    }
    public static void PlayRuneUpgradeSuccess()
    {
        if (m_Instance != null)
            m_Instance.PlaySound(m_Instance.m_RuneUpgradeSuccess, 0.5f);
    }
    public static void PlayRuneUpgradeFailed()
    {
        if (m_Instance != null)
            m_Instance.PlaySound(m_Instance.m_RuneUpgradeFailed, 0.5f);
    }

    public static void StartPlayingPlanetMusic()
    {
        if (m_Instance.m_MusicType == MusicType.Planet)
            return;

        m_Instance.m_MusicType = MusicType.Planet;
        // The integer Random.Range excludes its upper bound, so any clip in the array can be
        // chosen.
        m_Instance.m_MusicSource.clip = m_Instance.m_PlanetMusic[UnityEngine.Random.Range(0, m_Instance.m_PlanetMusic.Length)];
        m_Instance.m_MusicSource.Play();
    }
    public static void StartPlayingDungeonMusic()
    {
        if (m_Instance.m_MusicType == MusicType.Dungeon)
            return;

        m_Instance.m_MusicType = MusicType.Dungeon;
        m_Instance.m_MusicSource.clip = m_Instance.m_DungeonMusic[UnityEngine.Random.Range(0, m_Instance.m_DungeonMusic.Length)];
        m_Instance.m_MusicSource.Play();
    }
    public static void StopMusic()
    {
        if (m_Instance.m_MusicType == MusicType.None)
            return;

        // Resetting to None lets the next start call pick a fresh random track, even of the same
        // kind.
        m_Instance.m_MusicType = MusicType.None;
        m_Instance.m_MusicSource.Stop();
    }
}
