/*
 * Plays the interface sounds through one AudioSource.
 */
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    [Header("Источник звука")]
    [SerializeField]
    private AudioSource audioSource;

    [Header("Звук нажатия кнопки")]
    [SerializeField]
    private AudioClip buttonClickClip;

    /// <summary>
    /// Plays the click clip once on the source.
    /// </summary>
    public void PlayButtonClickSound()
    {
        audioSource.PlayOneShot(buttonClickClip);
    }
}
