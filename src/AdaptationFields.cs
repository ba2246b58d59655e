/*
 * Marks the object that holds a game board's cells. GameBoard reads its transform as the cells'
 * parent and its RectTransform size as the size of the field area.
 */
using UnityEngine;

public class AdaptationFields : MonoBehaviour
{

}
