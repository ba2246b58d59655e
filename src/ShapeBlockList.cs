/*
 * Editor asset listing shape and booster entries; GetShapeInfo finds shapes by BlockID, and
 * DefaultSettings, run from the inspector context menu, resets every entry's progress fields in
 * place.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(fileName = "ShapeBlockList", menuName = "BlockPuzzle/ShapeBlockList", order = 1)]
public class ShapeBlockList : ScriptableObject
{
	public List<ShapeBlockSpawn> ShapeBlocks;

	[Header("Бустеры")]
	public List<BoosterInfo> BoosterBlocks;

	public ShapeBlockSpawn GetShapeInfo(int blockID)
	{
		// The argument is matched against BlockID, not used as a list position; an unknown ID logs
		// an error and returns null.
		int findIndex = ShapeBlocks.FindIndex((ShapeBlockSpawn info) => { return info.BlockID == blockID; });
		if (findIndex == -1)
		{
			Debug.LogError("Not found shape id");
			return null;
		}

		return ShapeBlocks[findIndex];
	}

	[ContextMenu("DefaultSettings")]
	public void DefaultSettings()
	{
		for (int i = 0; i < ShapeBlocks.Count; i++)
		{
			ShapeBlocks[i].CurrentSaplingCount = 0;
			ShapeBlocks[i].MaxSaplingCount = 1;

			// SaveDefaultIncome is copied first so that current income takes the restored default,
			// not the old one.
			ShapeBlocks[i].DefaultIncomePerSecond = ShapeBlocks[i].SaveDefaultIncome;
			ShapeBlocks[i].CurrentIncomePerSecond = ShapeBlocks[i].DefaultIncomePerSecond;

			ShapeBlocks[i].CurrentLevelUp = 1;
			ShapeBlocks[i].CurrentExp = 0;
			// The first entry gets 25 max experience and all others get 50.
			ShapeBlocks[i].MaxExp = i == 0 ? 25 : 50;
			ShapeBlocks[i].CurrentCostLevelUp = ShapeBlocks[i].DefaultCostLevelUp;
			ShapeBlocks[i].BlockColor.a = 0.5f;
			ShapeBlocks[i].UpgradeAlpha = 0.0954f;
		}

		for (int i = 0; i < BoosterBlocks.Count; i++)
		{
			BoosterBlocks[i].CurrentBoosterTimer = BoosterBlocks[i].DefaultBoosterTimer;
			BoosterBlocks[i].IsBoosterActive = false;
			BoosterBlocks[i].IsPosted = false;

			BoosterBlocks[i].CurrentBoosterCount = 0;
			BoosterBlocks[i].MaxBoosterCount = 1;
		}
	}
}
