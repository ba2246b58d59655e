/*
 * Serializable inspector entry for one game mode: its name, mode, index and active flag.
 */
using System;

[Serializable]
public class GameModesInfo
{
	public string 	modeName;
	public GameMode	gameMode;
	public int		modeIndex;
	public bool		isActive;
}
