/*
 * Appends messages to a Text on the object tagged Console and always forwards them to the Unity
 * console. The single logger is found or created on demand. It needs no scene setup and has no
 * disable switch.
 */
using UnityEngine;
using UnityEngine.UI;

public class Logger : MonoBehaviour 
{
    public Text console;

    private static Logger instance;

    public static Logger Instance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<Logger>();

        }
        if (instance == null)
        {
            GameObject go = new GameObject("Logger");
            instance = go.AddComponent<Logger>();
            // Looking up an undefined tag throws in Unity; the catch leaves the console unset, and
            // logging still reaches the Unity console.
            try
            {
                go = GameObject.FindGameObjectWithTag("Console");
                if (go != null)
                {
                    instance.console = go.GetComponent<Text>();
                }
            }
            catch
            {
                
            }
        }
        return instance;
    }

    public void Log(string s)
    {
        try
        {
			// Retries the lookup on every call until a console is found, so a console created
			// after the logger is still picked up.
			if (console == null)
			{
                GameObject go = GameObject.FindGameObjectWithTag("Console");
                if (go != null)
                {
                    console = go.GetComponent<Text>();
                }
			}
        }
		catch
		{

		}
        if (console != null)
        {
             console.text += s + "\n";
        }
        Debug.Log(s);
    }

}
