/*
 * Singleton holding the list of game-mode entries, reached through Instance.
 */
using System.Collections.Generic;

	public class GameInfo : Singleton<GameInfo>
	{
		public List<GameModesInfo> gameModesInfo;
	}
