/*
 * Shows an ad panel with an optional countdown and, on close, reports whether the countdown ran
 * out. Show starts a coroutine that ticks the timer down each frame, and Close fires onClose, then
 * hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class DummyAd : MonoBehaviour
{
	[System.Serializable]
	public class OnClose : UnityEvent<bool>{}

	private float timer = 0;

	public Text lblTimer;

	public OnClose onClose;

	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public void Show(float seconds)
	{
		gameObject.SetActive(true);
		timer = seconds;
		if (lblTimer != null)
		{
			lblTimer.gameObject.SetActive(false);
		}
		// With seconds of 0 or less no countdown runs, so a later Close reports true.
		if (seconds > 0)
		{
			StartCoroutine(Timer());
		}
	}


	public void Close()
	{
		if (onClose != null)
		{
			// Closing early, say with 1.5 seconds left, passes false.
			onClose.Invoke(timer <= 0);
		}
		gameObject.SetActive(false);
	}

	private IEnumerator Timer()
	{
		if (lblTimer != null)
		{
			lblTimer.gameObject.SetActive (true);
		}
		while (timer > 0)
		{
			timer -= Time.deltaTime;
			if (lblTimer != null)
			{
				// Shows whole seconds truncated: 2.7 remaining displays 2, and the last second
				// shows 0.
				lblTimer.text = string.Empty + ((int)timer);
			}
			yield return null;
		}
		if (lblTimer != null)
		{
			lblTimer.gameObject.SetActive (false);
		}
	}
}
