/*
 * Plays the fall or open clip once on the AudioSource cached in Awake when ChestFall or ChestOpen
 * is invoked.
 */
using UnityEngine;

public class ChestSounds : MonoBehaviour
{
    public AudioClip m_ChestFall;
    public AudioClip m_ChestOpen;
    private AudioSource m_Source;

    private void Awake()
    {
        m_Source = GetComponent<AudioSource>();
    }

    private void ChestFall()
    {
        m_Source.PlayOneShot(m_ChestFall);
    }

    private void ChestOpen()
    {
        m_Source.PlayOneShot(m_ChestOpen);
    }
}
