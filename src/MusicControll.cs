/*
 * Plays the button click sound through an AudioSource it adds to its own object on Awake;
 * clickSound is assigned from outside.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds.
/// </summary>
public class MusicControll : Singleton<MusicControll>
{
    public AudioClip clickSound;

    private AudioSource m_AudioSource;

    private void Awake()
    {
        m_AudioSource = gameObject.AddComponent<AudioSource>();
    }

    public void MakeSoundClickButton()
    {
        m_AudioSource.PlayOneShot(clickSound);
    }
}
