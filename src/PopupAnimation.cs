/*
 * Opening and closing animation of a popup window. OnWindowAdded grows the window from nothing to
 * its full size; OnWindowRemove shrinks it away and hides the object when the tween ends.
 */
using DG.Tweening;
using UnityEngine;

public class PopupAnimation : MonoBehaviour
{
    [Header("Длительность открытия и закрытия, сек")]
    [SerializeField]
    private float openDuration = 0.25f;
    [SerializeField]
    private float closeDuration = 0.2f;

    private Vector3 fullScale = Vector3.one;
    private bool isScaleStored;

    private void StoreScale()
    {
        if (!isScaleStored)
        {
            fullScale = transform.localScale;
            isScaleStored = true;
        }
    }

    /// <summary>
    /// Called once the window has been switched on: it starts at scale 0 and grows to its full
    /// scale over openDuration seconds.
    /// </summary>
    public void OnWindowAdded()
    {
        StoreScale();
        transform.localScale = Vector3.zero;
        transform.DOScale(fullScale, openDuration);
    }

    /// <summary>
    /// Shrinks the window to scale 0 over closeDuration seconds, then switches it off and puts its
    /// full scale back, so a later plain SetActive(true) shows it at its normal size.
    /// </summary>
    public void OnWindowRemove()
    {
        StoreScale();
        transform.DOScale(Vector3.zero, closeDuration).OnComplete(() =>
        {
            gameObject.SetActive(false);
            transform.localScale = fullScale;
        });
    }
}
