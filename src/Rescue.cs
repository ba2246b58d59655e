/*
 * Holds inspector-assigned references to a watch-video button and a reason text, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class Rescue : MonoBehaviour
{
	[SerializeField]
	private Button btnWatchVideo;

	[SerializeField]
	private Text txtRescueReason;
}
