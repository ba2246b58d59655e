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
    /// Plays the click clip once on the source; without a click clip the source's own clip is
    /// played. Nothing is played when there is no source or no clip. The source falls back to an
    /// AudioSource on this object.
    /// </summary>
    public void PlayButtonClickSound()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        if (audioSource == null)
        {
            return;
        }

        if (buttonClickClip != null)
        {
            audioSource.PlayOneShot(buttonClickClip);
        }
        else if (audioSource.clip != null)
        {
            audioSource.Play();
        }
    }
}
