/*
 * Mirrors messages to the Unity console and, when a Text is assigned, appends them to an on-screen
 * log. Warnings are marked with "!!!!!" and errors with "?????". The first instance to wake
 * becomes the static target, and its disable flag silences every method except Clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class GMALogger : MonoBehaviour 
{
    public Text console;
    public bool disable;

    private static GMALogger instance;
    void Awake()
    {
        // A second logger destroys its whole GameObject at once, so only the first one's console
        // ever receives text.
        if (instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    public static void Log(string s)
    {
        // Unlike LogWarning and LogError, plain messages reach neither the Unity console nor the
        // screen while no logger exists.
        if (instance == null)
        {
            return;
        }
        if (instance.disable)
        {
            return;
        }
        Debug.Log(s);
        if (instance == null)
		{
			return;
		}
		if (instance.console == null)
		{
			return;
		}
        instance.console.text += s + "\n";

    }

    public static void LogWarning(string s)
    {
        if (instance != null && instance.disable)
        {
            return;
        }
        Debug.LogWarning(s);
        if (instance == null)
		{
			return;
		}
		if (instance.console == null)
		{
			return;
		}
        instance.console.text += "!!!!!" + s + "\n";
    }

    public static void LogError(string s)
    {
        if (instance != null && instance.disable)
        {
            return;
        }
        Debug.LogError(s);
        if (instance == null)
		{
			return;
		}
		if (instance.console == null)
		{
			return;
		}
        instance.console.text += "?????" + s + "\n";
    }

	public static void Clear()
	{
		if (instance == null)
		{
			return;
		}
		if (instance.console == null)
		{
			return;
		}
		instance.console.text = string.Empty;
	}
}
