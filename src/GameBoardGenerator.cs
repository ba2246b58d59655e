/*
 * Builds the scrolling set of game boards, saves their block and shape state through PlayerData,
 * and rebuilds that state at startup. LoadGameBoards either creates two fresh boards or recreates
 * as many boards as were saved. It then restores block contents, garbage and placed shapes in
 * ordered passes, refreshing GamePlay between them. Later boards are added one at a time when the
 * observer's create event fires, and each addition is saved at once. SaveGame returns without
 * writing while PlayerData.IsLoadSaving is false; LoadGameBoards sets it at its end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameBoardGenerator : Singleton<GameBoardGenerator>
{
	/// <summary>
	/// Prefab cloned for every board after the first.
	/// </summary>
	[Header("Создание полей")]
	[SerializeField]
	private GameBoard gameBoardPrefab;

	[SerializeField]
	private Transform gameBoardParent;

	/// <summary>
	/// Index 0 must already hold a board placed in the scene, because CreateGameBoards reuses it
	/// instead of instantiating one; after creation the list order matches board ids.
	/// </summary>
	[SerializeField]
	private List<GameBoard> gameBoardList = new List<GameBoard>();

	/// <summary>
	/// Viewport whose current width and height are copied onto every board, so each board fills it
	/// exactly.
	/// </summary>
	[SerializeField]
	private RectTransform scrollRect;

	/// <summary>
	/// Optional; when it is not assigned, board creation skips informing it.
	/// </summary>
	[SerializeField]
	private SliderMenuOld sliderMenu;

	[Header("Garbage")]
	public int MinCountGarbage = 1;

	public int MaxCountGarbage = 5;

	/// <summary>
	/// Filled from Resources in Start when left empty in the inspector.
	/// </summary>
	public GarbageConfig GarbageConfig;

	public List<GameBoard> GetGameBoardList
	{
		get
		{
			return gameBoardList;
		}
	}

	/// <summary>
	/// Looks the ScrollRect component up on every access rather than caching it.
	/// </summary>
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

	/// <summary>
	/// Builds count boards in id order, reusing the existing first entry for id 0 and instantiating
	/// the rest; with count 3 and one board present, two clones are made and the list ends with ids
	/// 0, 1, 2. The slider menu and GamePlay then receive the whole list.
	/// </summary>
	private void CreateGameBoards(int count)
	{
		if (gameBoardList == null)
		{
			gameBoardList = new List<GameBoard>();
		}
		for (int i = 0; i < count; i++)
		{
			GameBoard gameBoard = ((i != 0) ? UnityEngine.Object.Instantiate(gameBoardPrefab, gameBoardParent) : gameBoardList[0]);
			gameBoard.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollRect.rect.width, scrollRect.rect.height);
			// Moving each board to sibling index 0 places later boards ahead of earlier ones in
			// the parent's hierarchy order.
			gameBoard.transform.SetSiblingIndex(0);
			gameBoard.Init(i, scrollRect);
			// Board 0 is already in the list, so only clones are appended.
			if (i != 0)
			{
				gameBoardList.Add(gameBoard);
			}
		}
		if (sliderMenu != null)
		{
			sliderMenu.Init(gameBoardList);
		}
		GamePlay.Instance.GameBoardList = gameBoardList;
		GamePlay.Instance.SetTempGameBoardInformation();
	}

	/// <summary>
	/// Adds one board whose id is the list count before adding, so with two boards the new one gets
	/// id 2 and GamePlay's temporary info is added for index 2; the new state is saved immediately.
	/// </summary>
	private void CreateGameBoard()
	{
		GetScrollRect.enabled = false;
		GameBoard gameBoard = UnityEngine.Object.Instantiate(gameBoardPrefab, gameBoardParent);
		gameBoard.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollRect.rect.width, scrollRect.rect.height);
		gameBoard.transform.SetAsFirstSibling();
		gameBoard.Init(gameBoardList.Count, scrollRect);
		gameBoardList.Add(gameBoard);
		if (sliderMenu != null)
		{
			sliderMenu.Init(gameBoard);
		}
		GamePlay.Instance.GameBoardList = gameBoardList;
		GamePlay.Instance.AddTempGameBoardInformation(gameBoardList.Count - 1);
		GetScrollRect.enabled = false;
		SaveGame();
	}

	/// <summary>
	/// Inspector context-menu helper that raises the player's level before creating a board.
	/// </summary>
	[ContextMenu("TestCreateGameBoard")]
	private void TestCreateGameBoard()
	{
		PlayerData.Instance.Level++;
		CreateGameBoard();
	}

	[ContextMenu("SaveGame")]
	public void SaveGame()
	{
		if (!PlayerData.Instance.IsLoadSaving)
		{
			return;
		}
		// Each board becomes one record holding every block's state plus the shapes GamePlay
		// tracks for it; GameBoardId is the list position i, which LoadGameBoards uses as the
		// board index.
		List<SaveGameBoardInformation> saveGameBoardInfoList = new List<SaveGameBoardInformation>();
		for (int i = 0; i < gameBoardList.Count; i++)
		{
			SaveGameBoardInformation saveGameBoardInformation = new SaveGameBoardInformation();
			saveGameBoardInformation.FieldType = gameBoardList[i].FieldType;
			List<BlockAllMatrix> blockAllMatrixList = new List<BlockAllMatrix>();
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
				// Garbage health and type are written only for blocks that carry a garbage object;
				// other blocks keep BlockAllMatrix's defaults.
				if (gameBoardList[i].GetAllBlockList[j].GarbageObject != null)
				{
					blockAllMatrix.GarbageCurrentHealth = gameBoardList[i].GetAllBlockList[j].GarbageObject.GarbageInfo.CurrentHealth;
					blockAllMatrix.GarbageDefaultHealth = gameBoardList[i].GetAllBlockList[j].GarbageObject.GarbageInfo.DefaultHealth;
					blockAllMatrix.GarbageType = gameBoardList[i].GetAllBlockList[j].GarbageObject.GarbageInfo.GargabeType;
				}
				// The sprite reference doesn't hold the Image's color, so alpha is stored here and
				// applied back onto the block's current color on load.
				blockAllMatrix.BlockSpriteAlpha = gameBoardList[i].GetAllBlockList[j].blockImage.color.a;
				blockAllMatrixList.Add(blockAllMatrix);
			}
			saveGameBoardInformation.BlockAllMatrixList = blockAllMatrixList;
			saveGameBoardInformation.GameBoardId = i;
			List<SaveShapeInfo> saveShapeInfoList = new List<SaveShapeInfo>();
			List<GamePlay.TempGameBoardInformation> tempGameBoardInfoList = GamePlay.Instance.TempGameBoardInfoList;
			// Shapes are matched by the board's own id, not by i; when GamePlay has no entry for
			// the board, the record gets an empty shape list.
			int tempInfoIndex = tempGameBoardInfoList.FindIndex((GamePlay.TempGameBoardInformation info) => info.GameBoardId == gameBoardList[i].GetGameBoardId());
			if (tempInfoIndex != -1)
			{
				for (int k = 0; k < tempGameBoardInfoList[tempInfoIndex].SaveSetShapeList.Count; k++)
				{
					SaveShapeInfo saveShapeInfo = new SaveShapeInfo();
					saveShapeInfo.BlockMatrixList = new List<BlockMatrix>();
					// Only row and column are stored for each shape block; load finds the live
					// blocks again by these coordinates.
					for (int l = 0; l < tempGameBoardInfoList[tempInfoIndex].SaveSetShapeList[k].BlockMatrixList.Count; l++)
					{
						BlockMatrix blockMatrix = new BlockMatrix
						{
							ColumnId = tempGameBoardInfoList[tempInfoIndex].SaveSetShapeList[k].BlockMatrixList[l].columnID,
							RowId = tempGameBoardInfoList[tempInfoIndex].SaveSetShapeList[k].BlockMatrixList[l].rowID
						};
						saveShapeInfo.BlockMatrixList.Add(blockMatrix);
					}
					saveShapeInfo.CurrentRipeningTime = tempGameBoardInfoList[tempInfoIndex].SaveSetShapeList[k].CurrentRipeningTime;
					saveShapeInfo.ShapeFormIndex = tempGameBoardInfoList[tempInfoIndex].SaveSetShapeList[k].CurrentIndexForm;
					saveShapeInfo.ShapeId = tempGameBoardInfoList[tempInfoIndex].SaveSetShapeList[k].Shape.ShapeID;
					saveShapeInfo.SpeedRipeningTime = tempGameBoardInfoList[tempInfoIndex].SaveSetShapeList[k].SpeedRipeningTime;
					saveShapeInfo.IsBoosterSaveInfo = tempGameBoardInfoList[tempInfoIndex].SaveSetShapeList[k].Shape.isBooster;
					saveShapeInfoList.Add(saveShapeInfo);
				}
			}
			saveGameBoardInformation.GameShapeInfoList = saveShapeInfoList;
			saveGameBoardInfoList.Add(saveGameBoardInformation);
		}
		PlayerData.Instance.SetSaveGameBoardInfo(saveGameBoardInfoList);
	}

	public void LoadGameBoards()
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so only a stored 1 counts as a first
		// start, which ignores any save and builds two fresh boards.
		bool isFirstStart = PlayerPrefs.GetInt("IsFirstStart") == 1;
		if (!isFirstStart)
		{
			if (PlayerData.Instance.GetSaveGameBoardInfoList.Count > 0)
			{
				// Boards must exist first, because every later pass finds blocks on
				// gameBoardList[i] by row and column.
				CreateGameBoards(PlayerData.Instance.GetSaveGameBoardInfoList.Count);
				List<SaveGameBoardInformation> loadGameBoardInfo = PlayerData.Instance.GetSaveGameBoardInfoList;
				List<GamePlay.TempGameBoardInformation> tempGameBoardInfoList = new List<GamePlay.TempGameBoardInformation>();
				// First pass: rebuild GamePlay's temporary shape lists, linking each saved cell to
				// the live block with the same row and column; cells with no match are dropped.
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
						int shapeIndex = ((!loadGameBoardInfo[i].GameShapeInfoList[j].IsBoosterSaveInfo) ? BlockShapeSpawner.Instance.ShapeInfoList.FindIndex((ShapeInfo info) => info.ShapeID == loadGameBoardInfo[i].GameShapeInfoList[j].ShapeId) : BlockShapeSpawner.Instance.ShapeInfoList.FindIndex((ShapeInfo info) => info.isBooster && info.ShapeID == loadGameBoardInfo[i].GameShapeInfoList[j].ShapeId));
						tempShapeInforamtion.Shape = BlockShapeSpawner.Instance.ShapeInfoList[shapeIndex];
						tempShapeInforamtion.CurrentIndexForm = loadGameBoardInfo[i].GameShapeInfoList[j].ShapeFormIndex;
						// The shared ShapeInfo's form index is reset to 0 here; the saved form is
						// applied in the shape-creation pass.
						BlockShapeSpawner.Instance.ShapeInfoList[shapeIndex].CurrentIndexForms = 0;
						for (int k = 0; k < loadGameBoardInfo[i].GameShapeInfoList[j].BlockMatrixList.Count; k++)
						{
							int rowId = loadGameBoardInfo[i].GameShapeInfoList[j].BlockMatrixList[k].RowId;
							int columnId = loadGameBoardInfo[i].GameShapeInfoList[j].BlockMatrixList[k].ColumnId;
							int blockIndex = gameBoardList[i].GetAllBlockList.FindIndex((Block info) => info.rowID == rowId && info.columnID == columnId);
							if (blockIndex != -1)
							{
								tempShapeInforamtion.BlockMatrixList.Add(gameBoardList[i].GetAllBlockList[blockIndex]);
							}
						}
						tempGameBoardInformation.SaveSetShapeList.Add(tempShapeInforamtion);
					}
					tempGameBoardInformation.GameBoardId = i;
					tempGameBoardInfoList.Add(tempGameBoardInformation);
				}
				GamePlay.Instance.TempGameBoardInfoList = tempGameBoardInfoList;
				// Second pass: garbage cells are rebuilt through LoadGarbage with their saved type
				// and health; other cells get their saved fields and alpha back, and any garbage
				// object left on them is removed.
				for (int i = 0; i < loadGameBoardInfo.Count; i++)
				{
					for (int j = 0; j < loadGameBoardInfo[i].BlockAllMatrixList.Count; j++)
					{
						if (loadGameBoardInfo[i].BlockAllMatrixList[j].IsGarbage)
						{
							int blockIndex = gameBoardList[i].GetAllBlockList.FindIndex((Block info) => info.rowID == loadGameBoardInfo[i].BlockAllMatrixList[j].RowId && info.columnID == loadGameBoardInfo[i].BlockAllMatrixList[j].ColumnId);
							if (blockIndex != -1)
							{
								Block block = gameBoardList[i].GetAllBlockList[blockIndex];
								gameBoardList[i].LoadGarbage(loadGameBoardInfo[i].BlockAllMatrixList[j].GarbageType, loadGameBoardInfo[i].BlockAllMatrixList[j].GarbageCurrentHealth, loadGameBoardInfo[i].BlockAllMatrixList[j].GarbageDefaultHealth, block);
							}
						}
						else
						{
							int blockIndex = gameBoardList[i].GetAllBlockList.FindIndex((Block info) => info.rowID == loadGameBoardInfo[i].BlockAllMatrixList[j].RowId && info.columnID == loadGameBoardInfo[i].BlockAllMatrixList[j].ColumnId);
							if (blockIndex != -1)
							{
								Block block = gameBoardList[i].GetAllBlockList[blockIndex];
								block.PosInPrefab = loadGameBoardInfo[i].BlockAllMatrixList[j].PosInPrefab;
								block.blockID = loadGameBoardInfo[i].BlockAllMatrixList[j].BlockId;
								block.CurrentShapeType = loadGameBoardInfo[i].BlockAllMatrixList[j].CurrentShapeType;
								block.isFilled = loadGameBoardInfo[i].BlockAllMatrixList[j].IsFilled;
								block.IsGarbage = false;
								block.blockImage.sprite = loadGameBoardInfo[i].BlockAllMatrixList[j].BlockSprite;
								Color color = block.blockImage.color;
								color.a = loadGameBoardInfo[i].BlockAllMatrixList[j].BlockSpriteAlpha;
								block.blockImage.color = color;
								if (block.GarbageObject != null)
								{
									block.GarbageObject.RemoveObject();
								}
							}
						}
					}
				}
				// Called between the block pass and the shape pass, and again once the shapes
				// exist.
				GamePlay.Instance.UpdateGamePlayMathematics();
				// Third pass: recreate each saved shape from the blocks found in GetBlockList by
				// column and row.
				for (int i = 0; i < loadGameBoardInfo.Count; i++)
				{
					for (int j = 0; j < loadGameBoardInfo[i].GameShapeInfoList.Count; j++)
					{
						List<Block> blocks = new List<Block>();
						for (int k = 0; k < loadGameBoardInfo[i].GameShapeInfoList[j].BlockMatrixList.Count; k++)
						{
							int blockIndex = GamePlay.Instance.GameBoardList[i].GetBlockList.FindIndex((Block info) => info.columnID == loadGameBoardInfo[i].GameShapeInfoList[j].BlockMatrixList[k].ColumnId && info.rowID == loadGameBoardInfo[i].GameShapeInfoList[j].BlockMatrixList[k].RowId);
							if (blockIndex != -1)
							{
								blocks.Add(GamePlay.Instance.GameBoardList[i].GetBlockList[blockIndex]);
							}
						}
						// Here ShapeId is used directly as a position in ShapeInfoList; the
						// booster flag and form index are then overwritten from the save before
						// CreateAllShape receives the shape.
						ShapeInfo shapeInfo = BlockShapeSpawner.Instance.ShapeInfoList[loadGameBoardInfo[i].GameShapeInfoList[j].ShapeId];
						shapeInfo.isBooster = loadGameBoardInfo[i].GameShapeInfoList[j].IsBoosterSaveInfo;
						shapeInfo.CurrentIndexForms = loadGameBoardInfo[i].GameShapeInfoList[j].ShapeFormIndex;
						GamePlay.Instance.CreateAllShape(blocks, shapeInfo, i, j);
						// Rotation to the saved form is applied after the shape has been created.
						shapeInfo.ChangeBlockRotation(false, shapeInfo.CurrentIndexForms);
					}
				}
				GamePlay.Instance.UpdateGamePlayMathematics();
				// Each board refreshes its used blocks, takes its saved field type and updates its
				// settings; loadGameBoardInfo is indexed by board position, so both lists must
				// have the same length.
				for (int i = 0; i < gameBoardList.Count; i++)
				{
					gameBoardList[i].ChangeUsedBlockList();
					gameBoardList[i].FieldType = loadGameBoardInfo[i].FieldType;
					gameBoardList[i].UpdateSettingGameBoard();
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
		// Every branch ends here: loading is marked done in PlayerPrefs and in PlayerData, which
		// lets SaveGame write. The save is scheduled one second later by method name, so renaming
		// SaveGame breaks it.
		PlayerPrefs.SetInt("IsLoadSaving", 1);
		PlayerPrefs.Save();
		PlayerData.Instance.IsLoadSaving = true;
		Invoke("SaveGame", 1f);
	}

	private void UnlockLevel()
	{
		// Unlocks the board whose id equals PlayerData's current board id; if no board has that
		// id, nothing happens.
		int boardIndex = gameBoardList.FindIndex((GameBoard info) => info.GetGameBoardId() == PlayerData.Instance.CurrentGameBoardId);
		if (boardIndex != -1)
		{
			gameBoardList[boardIndex].UnlockGameBoard();
		}
	}

	private void Start()
	{
		// A config assigned in the inspector takes precedence; otherwise it is loaded from
		// Resources.
		if (GarbageConfig == null)
		{
			GarbageConfig = Resources.Load<GarbageConfig>("GarbageConfig");
		}
		// Board creation and level unlocking run only when the observer raises these events, so
		// its instance must exist by Start.
		ObserverPattern.instance.OnCreateGameBoardAction += CreateGameBoard;
		ObserverPattern.instance.OnUnlockNextLevelAction += UnlockLevel;
	}
}
