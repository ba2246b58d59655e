/*
 * Each frame, stacks the active items of a list from the top of this RectTransform downward,
 * easing every item towards its slot instead of snapping. transformList and rectTransforms are
 * paired by index: the RectTransform decides visibility and height, and the Transform is the one
 * moved.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoostersVerticalGroup : MonoBehaviour
{
    [SerializeField] private RectTransform currentRect;
    private float offsetY;
    [SerializeField] private List<Transform> transformList = new List<Transform>();
    [SerializeField] private List<RectTransform> rectTransforms = new List<RectTransform>();
    [SerializeField] private float space = 15;
    [SerializeField] private float speed = 2;

    private void Update()
    {
        if (currentRect == null)
        {
            currentRect = GetComponent<RectTransform>();
        }

        if (rectTransforms == null || rectTransforms.Count == 0)
        {
            return;
        }

        offsetY = 0;

        // Each visible item gets a gap before it, e.g. with space 15 and heights 100 and 80 the
        // targets are max.y - 15 and max.y - 130. Hidden items take no room.
        for (int i = 0; i < rectTransforms.Count; i++)
        {
            if (rectTransforms[i].gameObject.activeSelf)
            {
                offsetY += space;
                transformList[i].localPosition = Vector3.Lerp(transformList[i].localPosition,
                    new Vector3(0, currentRect.rect.max.y - offsetY, 0),
                    speed * Time.deltaTime);
                offsetY += rectTransforms[i].rect.size.y;
            }
             
        }
    }
}
