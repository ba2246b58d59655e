/*
 * When input is accepted, the Play button plays a click and activates the mode selection screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainScreen : MonoBehaviour
{
	public void OnPlayButtonPressed()
	{
		if (Singleton<InputManager>.Instance.canInput())
		{
			Singleton<AudioManager>.Instance.PlayButtonClickSound();
			Singleton<StackManager>.Instance.selectModeScreen.Activate();
		}
	}
}
