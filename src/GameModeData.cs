/*
 * Component that keeps a game-mode name on its object, empty by default.
 */
using UnityEngine;

public class GameModeData : MonoBehaviour
{
	public string GameModeName = string.Empty;
}
