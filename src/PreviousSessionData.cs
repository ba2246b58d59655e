/*
 * Stores an unfinished round so it can be restored later: grid rows as strings, shape data, mode,
 * score, rescue and coin counts, time, moves, and each placed bomb's cell and counter.
 */
using System.Collections.Generic;

public class PreviousSessionData
{
	public List<string> blockGridInfo = new List<string>();
	public string shapeInfo = string.Empty;
	public GameMode currentMode;
	public int score;
	public int totalRescueDone;
	public int totalFreeRescueDone;
	public int coinsEarned;
	public int remainingTime;

	// Additional info
	public int movesCount;
	public List<PlacedBomb> placedBombInfo = new List<PlacedBomb>();
}

public class PlacedBomb
{
	public int bombCounter;
	public int rowID;
	public int columnID;

	public PlacedBomb(int _rowID, int _columnID, int _bombCounter)
	{
		this.rowID = _rowID;
		this.columnID = _columnID;
		this.bombCounter = _bombCounter;
	}
}
