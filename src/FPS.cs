/*
 * Shows the last frame's rate, unscaled and truncated, e.g. 1/0.0167 gives 59 FPS.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    public Text fpsText;
    public void Update()
    {
        float fps = 0.0f;
        fps = (int)(1f / Time.unscaledDeltaTime);
        fpsText.text = fps.ToString() + " FPS";
    }
}
