/*
 * Buttons of the settings popup, each acting only when input is accepted: Rate just plays a click
 * sound, while Close also deactivates the popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
	public void OnRateButtonPressed()
	{
		if (Singleton<InputManager>.Instance.canInput())
		{
			Singleton<AudioManager>.Instance.PlayButtonClickSound();
		}
	}


	public void OnCloseButtonPressed()
	{
		if (Singleton<InputManager>.Instance.canInput())
		{
			Singleton<AudioManager>.Instance.PlayButtonClickSound();
			gameObject.Deactivate();
		}
	}
}
