/*
 * Closes the help popup with a click sound, but only when input is currently accepted.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HelpPopup : MonoBehaviour
{
	public void OnCloseButtonPressed()
	{
		if (Singleton<InputManager>.Instance.canInput())
		{
			Singleton<AudioManager>.Instance.PlayButtonClickSound();
			gameObject.Deactivate();
		}
	}
}
