/*
 * At start, on screens whose aspect is above 1.86, sets the canvas scaler to match width only.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class CanvasScaleSetter : MonoBehaviour
{
    private void Start()
    {
        if(Singleton<GameController>.Instance.screenAspect > 1.86f)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
        }
    }
}
