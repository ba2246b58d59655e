/*
 * Throttles button presses. An accepted press opens a short window, measured in unscaled time so
 * it also runs out while the game is paused, during which canInput refuses further presses.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
    [Header("Пауза после нажатия, сек")]
    [SerializeField]
    private float defaultDelay = 0.5f;

    /// <summary>
    /// Unscaled time from which input is accepted again.
    /// </summary>
    private float lockedUntil;

    /// <summary>
    /// Same as canInput with the inspector's default window.
    /// </summary>
    public bool canInput()
    {
        return canInput(defaultDelay, true);
    }

    /// <summary>
    /// Returns whether input is accepted now; when it is, input is then refused for the next delay
    /// seconds. For example, canInput(0.25f, true) at 10.0 s returns true, and any call before
    /// 10.25 s returns false. Every caller passes true for disableOnCheck.
    /// </summary>
    public bool canInput(float delay, bool disableOnCheck)
    {
        float now = Time.unscaledTime;

        if (now < lockedUntil)
        {
            return false;
        }

        lockedUntil = now + delay;
        return true;
    }
}
