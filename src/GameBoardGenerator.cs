using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameBoardGenerator : Singleton<GameBoardGenerator>
{
	[Header("Создание полей")]
	[SerializeField]
	private GameBoard gameBoardPrefab;

	[SerializeField]
	private Transform gameBoardParent;

	[SerializeField]
	private List<GameBoard> gameBoardList = new List<GameBoard>();

	[SerializeField]
	private RectTransform scrollRect;

	[SerializeField]
	private SliderMenuOld sliderMenu;

	[Header("Garbage")]
	public int MinCountGarbage = 1;

	public int MaxCountGarbage = 5;

	public GarbageConfig GarbageConfig;

	public List<GameBoard> GetGameBoardList
	{
		get
		{
			return gameBoardList;
		}
	}

	public ScrollRect GetScrollRect
	{
		get
		{
			return scrollRect.GetComponent<ScrollRect>();
		}
	}

	public RectTransform GetRectScroll
	{
		get
		{
			return scrollRect;
		}
	}

	private void CreateGameBoards(int count)
	{
		if (gameBoardList == null)
		{
			gameBoardList = new List<GameBoard>();
		}
		for (int i = 0; i < count; i++)
		{
			// Board 0 is the instance already in the serialized list, so only boards from index 1
			// up are instantiated; an empty list would throw here.
			GameBoard gameBoard = ((i != 0) ? UnityEngine.Object.Instantiate(gameBoardPrefab, gameBoardParent) : gameBoardList[0]);
			gameBoard.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollRect.rect.width, scrollRect.rect.height);
			// Each new board goes to sibling index 0, so the newest board is drawn first in the
			// parent's order and the last created ends up at the top.
			gameBoard.transform.SetSiblingIndex(0);
			gameBoard.Init(i, scrollRect);
			if (i != 0)
			{
				// Board 0 is already in the list; adding it again would duplicate it.
				gameBoardList.Add(gameBoard);
			}
		}
		if (sliderMenu != null)
		{
			sliderMenu.Init(gameBoardList);
		}
		GamePlay.Instance.GameBoardList = gameBoardList;
		// Runs after GameBoardList is assigned, since the temp board information is built from
		// that list.
		GamePlay.Instance.SetTempGameBoardInformation();
	}

	private void CreateGameBoard()
	{
		GetScrollRect.enabled = false;
		GameBoard gameBoard = UnityEngine.Object.Instantiate(gameBoardPrefab, gameBoardParent);
		gameBoard.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollRect.rect.width, scrollRect.rect.height);
		gameBoard.transform.SetAsFirstSibling();
		// The new board's id equals the list count before it is added, so ids stay 0..n-1 in list
		// order.
		gameBoard.Init(gameBoardList.Count, scrollRect);
		gameBoardList.Add(gameBoard);
		if (sliderMenu != null)
		{
			sliderMenu.Init(gameBoard);
		}
		GamePlay.Instance.GameBoardList = gameBoardList;
		// Count - 1 is the index of the board just added, e.g. 3 after adding a fourth board.
		GamePlay.Instance.AddTempGameBoardInformation(gameBoardList.Count - 1);
		GetScrollRect.enabled = false;
		// Persists the new board right away; SaveGame returns early until loading has set
		// IsLoadSaving.
		SaveGame();
	}

	[ContextMenu("TestCreateGameBoard")]
	private void TestCreateGameBoard()
	{
		PlayerData.Instance.Level++;
		CreateGameBoard();
	}

	[ContextMenu("SaveGame")]
	public void SaveGame()
	{
		// Saving is blocked until LoadGameBoards has finished, so the stored boards are not
		// overwritten by a half-built state.
		if (!PlayerData.Instance.IsLoadSaving)
		{
			return;
		}
		List<SaveGameBoardInformation> list = new List<SaveGameBoardInformation>();
		for (int i = 0; i < gameBoardList.Count; i++)
		{
			SaveGameBoardInformation saveGameBoardInformation = new SaveGameBoardInformation();
			saveGameBoardInformation.FieldType = gameBoardList[i].FieldType;
			List<BlockAllMatrix> list2 = new List<BlockAllMatrix>();
			for (int j = 0; j < gameBoardList[i].GetAllBlockList.Count; j++)
			{
				BlockAllMatrix blockAllMatrix = new BlockAllMatrix
				{
					BlockId = gameBoardList[i].GetAllBlockList[j].blockID,
					ColumnId = gameBoardList[i].GetAllBlockList[j].columnID,
					RowId = gameBoardList[i].GetAllBlockList[j].rowID,
					CurrentShapeType = gameBoardList[i].GetAllBlockList[j].CurrentShapeType,
					IsFilled = gameBoardList[i].GetAllBlockList[j].isFilled,
					IsGarbage = gameBoardList[i].GetAllBlockList[j].IsGarbage,
					BlockSprite = gameBoardList[i].GetAllBlockList[j].blockImage.sprite,
					PosInPrefab = gameBoardList[i].GetAllBlockList[j].PosInPrefab
				};
				if (gameBoardList[i].GetAllBlockList[j].GarbageObject != null)
				{
					blockAllMatrix.GarbageCurrentHealth = gameBoardList[i].GetAllBlockList[j].GarbageObject.GarbageInfo.CurrentHealth;
					blockAllMatrix.GarbageDefaultHealth = gameBoardList[i].GetAllBlockList[j].GarbageObject.GarbageInfo.DefaultHealth;
					blockAllMatrix.GarbageType = gameBoardList[i].GetAllBlockList[j].GarbageObject.GarbageInfo.GargabeType;
				}
				blockAllMatrix.BlockSpriteAlpha = gameBoardList[i].GetAllBlockList[j].blockImage.color.a;
				list2.Add(blockAllMatrix);
			}
			saveGameBoardInformation.BlockAllMatrixList = list2;
			// The saved id is the list position, which matches how LoadGameBoards rebuilds boards
			// by index.
			saveGameBoardInformation.GameBoardId = i;
			List<SaveShapeInfo> list3 = new List<SaveShapeInfo>();
			List<GamePlay.TempGameBoardInformation> tempGameBoardInfoList = GamePlay.Instance.TempGameBoardInfoList;
			int num = tempGameBoardInfoList.FindIndex((GamePlay.TempGameBoardInformation info) => info.GameBoardId == gameBoardList[i].GetGameBoardId());
			// A board with no temp information is saved with an empty pending-shape list.
			if (num != -1)
			{
				for (int k = 0; k < tempGameBoardInfoList[num].SaveSetShapeList.Count; k++)
				{
					SaveShapeInfo saveShapeInfo = new SaveShapeInfo();
					saveShapeInfo.BlockMatrixList = new List<BlockMatrix>();
					for (int l = 0; l < tempGameBoardInfoList[num].SaveSetShapeList[k].BlockMatrixList.Count; l++)
					{
						BlockMatrix blockMatrix = new BlockMatrix
						{
							ColumnId = tempGameBoardInfoList[num].SaveSetShapeList[k].BlockMatrixList[l].columnID,
							RowId = tempGameBoardInfoList[num].SaveSetShapeList[k].BlockMatrixList[l].rowID
						};
						saveShapeInfo.BlockMatrixList.Add(blockMatrix);
					}
					saveShapeInfo.CurrentRipeningTime = tempGameBoardInfoList[num].SaveSetShapeList[k].CurrentRipeningTime;
					saveShapeInfo.ShapeFormIndex = tempGameBoardInfoList[num].SaveSetShapeList[k].CurrentIndexForm;
					saveShapeInfo.ShapeId = tempGameBoardInfoList[num].SaveSetShapeList[k].Shape.ShapeID;
					saveShapeInfo.SpeedRipeningTime = tempGameBoardInfoList[num].SaveSetShapeList[k].SpeedRipeningTime;
					saveShapeInfo.IsBoosterSaveInfo = tempGameBoardInfoList[num].SaveSetShapeList[k].Shape.isBooster;
					list3.Add(saveShapeInfo);
				}
			}
			saveGameBoardInformation.GameShapeInfoList = list3;
			list.Add(saveGameBoardInformation);
		}
		PlayerData.Instance.SetSaveGameBoardInfo(list);
	}

	public void LoadGameBoards()
	{
		// A value of 1 under this key skips restoring and always builds two fresh boards.
		bool flag = PlayerPrefs.GetInt("IsFirstStart") == 1;
		if (!flag)
		{
			if (PlayerData.Instance.GetSaveGameBoardInfoList.Count > 0)
			{
				// Boards are created first so that every saved board index i has a board at
				// gameBoardList[i].
				CreateGameBoards(PlayerData.Instance.GetSaveGameBoardInfoList.Count);
				List<SaveGameBoardInformation> loadGameBoardInfo = PlayerData.Instance.GetSaveGameBoardInfoList;
				List<GamePlay.TempGameBoardInformation> list = new List<GamePlay.TempGameBoardInformation>();
				for (int i = 0; i < loadGameBoardInfo.Count; i++)
				{
					GamePlay.TempGameBoardInformation tempGameBoardInformation = new GamePlay.TempGameBoardInformation();
					for (int j = 0; j < loadGameBoardInfo[i].GameShapeInfoList.Count; j++)
					{
						GamePlay.TempShapeInforamtion tempShapeInforamtion = new GamePlay.TempShapeInforamtion();
						tempShapeInforamtion.BlockMatrixList = new List<Block>();
						tempShapeInforamtion.CurrentRipeningTime = loadGameBoardInfo[i].GameShapeInfoList[j].CurrentRipeningTime;
						tempShapeInforamtion.SpeedRipeningTime = loadGameBoardInfo[i].GameShapeInfoList[j].SpeedRipeningTime;
						tempShapeInforamtion.IsBoosterSaveInfo = loadGameBoardInfo[i].GameShapeInfoList[j].IsBoosterSaveInfo;
						// Boosters are found by their BlockID among the shelf's booster shapes in
						// ShapeInfoList, the list the index is used on.
						int num = ((!loadGameBoardInfo[i].GameShapeInfoList[j].IsBoosterSaveInfo) ? BlockShapeSpawner.Instance.ShapeInfoList.FindIndex((ShapeInfo info) => info.ShapeID == loadGameBoardInfo[i].GameShapeInfoList[j].ShapeId) : BlockShapeSpawner.Instance.ShapeInfoList.FindIndex((ShapeInfo info) => info.isBooster && info.ShapeID == loadGameBoardInfo[i].GameShapeInfoList[j].ShapeId));
						tempShapeInforamtion.Shape = BlockShapeSpawner.Instance.ShapeInfoList[num];
						tempShapeInforamtion.CurrentIndexForm = loadGameBoardInfo[i].GameShapeInfoList[j].ShapeFormIndex;
						BlockShapeSpawner.Instance.ShapeInfoList[num].CurrentIndexForms = 0;
						for (int k = 0; k < loadGameBoardInfo[i].GameShapeInfoList[j].BlockMatrixList.Count; k++)
						{
							int rowId = loadGameBoardInfo[i].GameShapeInfoList[j].BlockMatrixList[k].RowId;
							int columnId = loadGameBoardInfo[i].GameShapeInfoList[j].BlockMatrixList[k].ColumnId;
							// Saved cells that no longer match a row and column on the board are
							// dropped silently.
							int num2 = gameBoardList[i].GetAllBlockList.FindIndex((Block info) => info.rowID == rowId && info.columnID == columnId);
							if (num2 != -1)
							{
								tempShapeInforamtion.BlockMatrixList.Add(gameBoardList[i].GetAllBlockList[num2]);
							}
						}
						tempGameBoardInformation.SaveSetShapeList.Add(tempShapeInforamtion);
					}
					tempGameBoardInformation.GameBoardId = i;
					list.Add(tempGameBoardInformation);
				}
				// Temp shape information must be in place before the cells are restored and
				// UpdateGamePlayMathematics runs.
				GamePlay.Instance.TempGameBoardInfoList = list;
				for (int l = 0; l < loadGameBoardInfo.Count; l++)
				{
					for (int m = 0; m < loadGameBoardInfo[l].BlockAllMatrixList.Count; m++)
					{
						if (loadGameBoardInfo[l].BlockAllMatrixList[m].IsGarbage)
						{
							int num3 = gameBoardList[l].GetAllBlockList.FindIndex((Block info) => info.rowID == loadGameBoardInfo[l].BlockAllMatrixList[m].RowId && info.columnID == loadGameBoardInfo[l].BlockAllMatrixList[m].ColumnId);
							if (num3 != -1)
							{
								Block block = gameBoardList[l].GetAllBlockList[num3];
								// Garbage cells are rebuilt through LoadGarbage with their saved
								// type and health, not by copying the plain fields.
								gameBoardList[l].LoadGarbage(loadGameBoardInfo[l].BlockAllMatrixList[m].GarbageType, loadGameBoardInfo[l].BlockAllMatrixList[m].GarbageCurrentHealth, loadGameBoardInfo[l].BlockAllMatrixList[m].GarbageDefaultHealth, block);
							}
						}
						else
						{
							int num4 = gameBoardList[l].GetAllBlockList.FindIndex((Block info) => info.rowID == loadGameBoardInfo[l].BlockAllMatrixList[m].RowId && info.columnID == loadGameBoardInfo[l].BlockAllMatrixList[m].ColumnId);
							if (num4 != -1)
							{
								Block block2 = gameBoardList[l].GetAllBlockList[num4];
								block2.PosInPrefab = loadGameBoardInfo[l].BlockAllMatrixList[m].PosInPrefab;
								block2.blockID = loadGameBoardInfo[l].BlockAllMatrixList[m].BlockId;
								block2.CurrentShapeType = loadGameBoardInfo[l].BlockAllMatrixList[m].CurrentShapeType;
								block2.isFilled = loadGameBoardInfo[l].BlockAllMatrixList[m].IsFilled;
								block2.IsGarbage = false;
								block2.blockImage.sprite = loadGameBoardInfo[l].BlockAllMatrixList[m].BlockSprite;
								Color color = block2.blockImage.color;
								color.a = loadGameBoardInfo[l].BlockAllMatrixList[m].BlockSpriteAlpha;
								block2.blockImage.color = color;
								// A non-garbage saved cell clears any garbage object still on that
								// block.
								if (block2.GarbageObject != null)
								{
									block2.GarbageObject.RemoveObject();
								}
							}
						}
					}
				}
				// Recomputed once after cells are restored, so the shape placement below sees the
				// restored board.
				GamePlay.Instance.UpdateGamePlayMathematics();
				for (int n = 0; n < loadGameBoardInfo.Count; n++)
				{
					for (int num5 = 0; num5 < loadGameBoardInfo[n].GameShapeInfoList.Count; num5++)
					{
						List<Block> array = new List<Block>();
						for (int num6 = 0; num6 < loadGameBoardInfo[n].GameShapeInfoList[num5].BlockMatrixList.Count; num6++)
						{
							// Looks up in GetBlockList, not GetAllBlockList as in the earlier
							// passes.
							int num7 = GamePlay.Instance.GameBoardList[n].GetBlockList.FindIndex((Block info) => info.columnID == loadGameBoardInfo[n].GameShapeInfoList[num5].BlockMatrixList[num6].ColumnId && info.rowID == loadGameBoardInfo[n].GameShapeInfoList[num5].BlockMatrixList[num6].RowId);
							if (num7 != -1)
							{
								array.Add(GamePlay.Instance.GameBoardList[n].GetBlockList[num7]);
							}
						}
						// ShapeId is used here directly as an index into ShapeInfoList, unlike the
						// FindIndex lookup above.
						ShapeInfo shapeInfo = BlockShapeSpawner.Instance.ShapeInfoList[loadGameBoardInfo[n].GameShapeInfoList[num5].ShapeId];
						shapeInfo.isBooster = loadGameBoardInfo[n].GameShapeInfoList[num5].IsBoosterSaveInfo;
						shapeInfo.CurrentIndexForms = loadGameBoardInfo[n].GameShapeInfoList[num5].ShapeFormIndex;
						GamePlay.Instance.CreateAllShape(array, shapeInfo, n, num5);
						// Rotation is applied after CreateAllShape using the restored form index.
						shapeInfo.ChangeBlockRotation(false, shapeInfo.CurrentIndexForms);
					}
				}
				// Recomputed again after the pending shapes have been placed.
				GamePlay.Instance.UpdateGamePlayMathematics();
				for (int num8 = 0; num8 < gameBoardList.Count; num8++)
				{
					gameBoardList[num8].ChangeUsedBlockList();
					// FieldType is assumed to be at the same index in the saved list as the board,
					// since both lists have the same count.
					gameBoardList[num8].FieldType = loadGameBoardInfo[num8].FieldType;
					gameBoardList[num8].UpdateSettingGameBoard();
				}
			}
			else
			{
				CreateGameBoards(2);
			}
		}
		else
		{
			CreateGameBoards(2);
		}
		// Set on every path, including first start, so the next launch and SaveGame treat the data
		// as loaded.
		PlayerPrefs.SetInt("IsLoadSaving", 1);
		PlayerPrefs.Save();
		PlayerData.Instance.IsLoadSaving = true;
		// The delayed save lets the boards finish setting up before they are written.
		Invoke("SaveGame", 1f);
	}

	private void UnlockLevel()
	{
		// Only the board whose id matches CurrentGameBoardId is unlocked; no match does nothing.
		int num = gameBoardList.FindIndex((GameBoard info) => info.GetGameBoardId() == PlayerData.Instance.CurrentGameBoardId);
		if (num != -1)
		{
			gameBoardList[num].UnlockGameBoard();
		}
	}

	private void Start()
	{
		if (GarbageConfig == null)
		{
			// Falls back to a Resources asset only when nothing was assigned in the inspector.
			GarbageConfig = Resources.Load<GarbageConfig>("GarbageConfig");
		}
		// Subscriptions happen in Start, so events raised before Start are not handled here.
		ObserverPattern.instance.OnCreateGameBoardAction += CreateGameBoard;
		ObserverPattern.instance.OnUnlockNextLevelAction += UnlockLevel;
	}
}
