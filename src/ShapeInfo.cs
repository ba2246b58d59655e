/*
 * Stores per-piece data for sapling and booster shapes and switches a piece between its forms.
 * ChangeBlockRotation either steps CurrentIndexForms to the next form, wrapping around, or jumps
 * to a given form. It hides the other forms and shows the chosen one, then rebuilds ShapeBlocks
 * from block names of the form prefix-row-column. On create it also spawns animation objects. It
 * then restyles the blocks through SetSprite and saves the game. firstBlock, blockImage and the
 * start offsets are reset from the first rebuilt block at the end of every form change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#region Shape info
/// <summary>
/// Serializable inspector data for one sapling kind; ShapeInfo reads its ShapeAnimationObject when
/// a sapling piece is created.
/// </summary>
[Serializable]
public class ShapeBlockSpawn
{
	[Header("ID саженца")]
	public int 			BlockID;

	[Header("Префаб с формой саженца")]
	public GameObject 	shapeBlock;

	[Header("Название саженца")]
	public string		SaplingName;

	[Header("Картинка саженца")]
	public Sprite 		SaplingSprite;

	[Header("Количество саженцев")]
	public int 			CurrentSaplingCount;
	public int 			MaxSaplingCount;

	[Header("Доход саженца")]
	public string		SaveDefaultIncome;
	public string 		DefaultIncomePerSecond;
	public string 		CurrentIncomePerSecond;

	[Header("Текущий уровень саженца")]
	public int 			CurrentLevelUp;

	[Header("Текущий и максимальный опыт необходимый для повышения уровня")]
	public int 			CurrentExp;
	public int 			MaxExp = 50;

	[Header("Время созревания урожая")]
	public float 		RipeningTime;

	[Header("Стоимость прокачки")]
	public string 		DefaultCostLevelUp;
	public string 		CurrentCostLevelUp;

	[Header("Показатель сложности апгрейда")]
	public float 		UpgradeAlpha;

	[Header("Уровень открытия карточки")]
	public int 			UnlockedLevel;

	[Header("Цвет фона")]
	public Color 		BlockColor;

	[Header("Объект с анимацией")]
	public GameObject	ShapeAnimationObject;
}

/// <summary>
/// Serializable inspector data for one booster kind; ShapeInfo reads its BoosterAnimationObject
/// when a booster piece is created.
/// </summary>
[Serializable]
public class BoosterInfo
{
	public string 			BoosterName;
	public string 			BoosterDescription;
	public int 				BlockID;

	public BoosterTypeEnum	BoosterType;
	public GameObject 		BoosterBlock;
	public Sprite 			BoosterSprite;

	public bool 			IsBoosterActive;
	public bool				IsPosted;

	public float 			DefaultBoosterTimer;
	public float 			CurrentBoosterTimer;

	public Color 			BlockColor;

	[Header("Количество бустов")]
	public int 				CurrentBoosterCount;
	public int 				MaxBoosterCount;

	[Header("Объект с анимацией")]
	public GameObject		BoosterAnimationObject;
}

public class ShapeInfo : MonoBehaviour 
{
    public int ShapeID;

    /// <summary>
    /// Must be set before a create call on a sapling piece, because its ShapeAnimationObject is
    /// instantiated once per block.
    /// </summary>
    [HideInInspector] public ShapeBlockSpawn	ShapeBlockInfo;

    [Header("Settings Shape")] 
    public ShapeTypeEnum ShapeType ;
    public Sprite ShapeSprite ;
    /// <summary>
    /// Index into ShapeFormsList of the form on show, from 0 to Count-1.
    /// </summary>
    public int 	CurrentIndexForms;
    public List<ShapeForms> ShapeFormsList ;

    /// <summary>
    /// These four are reset from ShapeBlocks[0] after each form change: startOffsetX takes its
    /// rowID and startOffsetY takes its columnID.
    /// </summary>
    [HideInInspector] public ShapeBlock firstBlock;
    [HideInInspector] public Sprite blockImage;
    [HideInInspector] public int startOffsetX;
    [HideInInspector] public int startOffsetY;

    [Header("Настройки бустера")]
    public BoosterInfo	BoosterBlockInfo;
    public BoosterTypeEnum	BoosterType;
    public Sprite		BoosterSprite;

    public int 			BoosterIndexForms;
    /// <summary>
    /// Selects the booster branches: background hiding, parent sprite clearing, parent colour in
    /// SetSprite, the animation source and the tutorial step 9 check.
    /// </summary>
    public bool			isBooster;
    public bool			IsBoosterActive;

    public Color 		BackColor;
    public Color 		BackCellColor;

    /// <summary>
    /// When assigned, create calls put this sprite on every Cell image of the chosen form.
    /// </summary>
    public Sprite 		BoosterUsedSprite;

    public bool 		IsTapBlockShape;

    [Space]
    public List<ShapeBlock> ShapeBlocks;

    /// <summary>
    /// Maps -1 to 0 because ChangeBlockRotation treats -1 as "advance to the next form", while Init
    /// always shows an explicit form.
    /// </summary>
    public void Init(bool isCreate, int indexForm = 0)
    {
		if(indexForm == -1)
			indexForm = 0;
        ChangeBlockRotation(isCreate, indexForm);
    }

    /// <summary>
    /// Takes every descendant whose name splits on '-' into exactly three parts; a child named
    /// "Block-2-3" becomes row 2, column 3. The root is removed because GetComponentsInChildren
    /// includes it.
    /// </summary>
    private void CreateBlockList(bool isCreate = false)
    {
	    ShapeBlocks = new List<ShapeBlock>();

	    List<Transform> allBlocks = GetComponentsInChildren<Transform>().ToList();
	    if (allBlocks.Contains(transform))
		    allBlocks.Remove(transform);
	    foreach(Transform item in allBlocks)
	    {
		    string[] data =  item.name.Split('-');
		    if (data.Length == 3)
		    {
			    int row = data[1].TryParseInt();
			    int column = data[2].TryParseInt();

			    ShapeBlock block = new ShapeBlock(item.GetComponent<Image>(), row, column);
			    if (!ShapeBlocks.Contains(block))
				    ShapeBlocks.Add(block);
		    }
	    }
	    
	    SetSprite();

	    // Throws if no child matched the three-part name pattern, since the list is then empty.
	    firstBlock = ShapeBlocks[0];
	    blockImage = firstBlock.block.sprite;
	    startOffsetX = firstBlock.rowID;
	    startOffsetY = firstBlock.columnID;
    }

    /// <summary>
    /// Makes each block image fully transparent with no sprite, then switches its parent on. If the
    /// parent has an Image, it is painted BackColor for boosters or transparent white for saplings.
    /// </summary>
    void SetSprite()
    {
	    for(int i = 0; i < ShapeBlocks.Count; i++)
	    {
		    ShapeBlocks[i].block.sprite = null;
		    ShapeBlocks[i].block.color = BackColor;

		    // Color is a struct, so the alpha change is made on a copy and written back.
		    Color tempColor = ShapeBlocks[i].block.color;
		    tempColor.a = 0.00f;
		    ShapeBlocks[i].block.color = tempColor;

		    Transform ParentBack = ShapeBlocks[i].block.gameObject.transform.parent;

		    if (ParentBack != null)
		    {
			    ParentBack.gameObject.SetActive(true);
	
				if (ParentBack.GetComponent<Image>() != null)
			    {
				    ParentBack.GetComponent<Image>().color = isBooster == true ? BackColor : new Color(1, 1, 1, 0f);
			    }
		    }
	    }
    }

    /// <summary>
    /// indexForm -1 advances cyclically, and any other value selects that form directly. isCreate
    /// adds the Cell sprite swap and the spawn animations. Every call ends by saving the game.
    /// </summary>
    public void ChangeBlockRotation(bool isCreate, int indexForm = -1)
    {
	    #region change rotation
	    
	    if (indexForm == -1)
	    {
		    int oldFormIndex = CurrentIndexForms;
		    // With three forms the index goes 0, 1, 2, then back to 0.
		    CurrentIndexForms = CurrentIndexForms < ShapeFormsList.Count - 1 ? CurrentIndexForms + 1 : 0;
		    
		    // Boosters hide the BackBlock of every form without a null check, so each booster form
		    // needs one. Saplings hide only the old form's blocks, their parents and its BackBlock
		    // if it has one.
		    if (isBooster == true)
		    {
			    for (int i = 0; i < ShapeFormsList.Count; i++)
			    {
				    ShapeFormsList[i].BackBlock.SetActive(false);
			    }
		    }
		    else
		    {
			    for (int i = 0; i < ShapeFormsList[oldFormIndex].BlockList.Count; i++)
			    {
				    
				    if (ShapeFormsList[oldFormIndex].BackBlock != null)
				    {
					    ShapeFormsList[oldFormIndex].BackBlock.SetActive(false);
				    }
					    
				    ShapeFormsList[oldFormIndex].BlockList[i].gameObject.SetActive(false);

				    Transform ParentBack = ShapeFormsList[oldFormIndex].BlockList[i].gameObject.transform.parent;
				    
				    if (ParentBack != null)
					    ParentBack.gameObject.SetActive(false);
			    }
			    
			    // At tutorial step 5, a rotation restarts the tap hint, pointing from the first
			    // spawner's ShapeSpawn to the first block of the first board.
			    if(PlayerData.Instance.IsTutorial && ((TutorialStepEnum)Singleton<GamePlay>.Instance.TutorialStep == TutorialStepEnum.STEP_5))
			    {
				    Singleton<ScreenTutorial>.Instance.StopTap();
				    Transform shapeSpawn = Singleton<BlockShapeSpawner>.Instance.ShapeInfoPrefabList[0].ShapeSpawn;
				    Transform boardBlock = Singleton<GamePlay>.Instance.GameBoardList[0].GetAllBlockList[0].transform;
				    Singleton<ScreenTutorial>.Instance.TutorialSteps(shapeSpawn, boardBlock, Singleton<ScreenTutorial>.Instance.gameObject.transform);

				    // The override Canvas is added only once, so repeated rotations don't stack
				    // canvases; ForceUpdateCanvases applies sort order 5 at once.
				    if (Singleton<ScreenTutorial>.Instance.TutorialStep.gameObject.GetComponent<Canvas>() == null)
				    {
					    Canvas ChangeSortTarget = Singleton<ScreenTutorial>.Instance.TutorialStep.gameObject.AddComponent<Canvas>();
					    ChangeSortTarget.overrideSorting = true;
					    ChangeSortTarget.sortingOrder = 5;
					    Canvas.ForceUpdateCanvases();
				    }
			    }
		    }
	    }
	    else
	    {
		    // Direct selection hides every form other than indexForm, using the same booster and
		    // sapling rules as the advancing branch.
		    for (int i = 0; i < ShapeFormsList.Count; i++)
		    {
			    if (i != indexForm)
			    {
				    if (isBooster == true)
				    {
					    ShapeFormsList[i].BackBlock.SetActive(false);
				    }
				    else
				    {
					    if (ShapeFormsList[i].BackBlock != null)
					    {
						    ShapeFormsList[i].BackBlock.SetActive(false);
					    }
						    
					    for (int j = 0; j < ShapeFormsList[i].BlockList.Count; j++)
					    {
							// CurrentIndexForms still holds the previously shown form here, so
							// this also hides that form's background before the index is replaced.
							if(ShapeFormsList[CurrentIndexForms].BackBlock != null)
								ShapeFormsList[CurrentIndexForms].BackBlock.SetActive(false);

						    ShapeFormsList[i].BlockList[j].gameObject.SetActive(false);

						    Transform ParentBack = ShapeFormsList[i].BlockList[j].gameObject.transform.parent;

						    if (ParentBack != null)
							    ParentBack.gameObject.SetActive(false);
					    }
				    }
			    }
		    }

		    // No range check is made: indexForm must lie within ShapeFormsList or the accesses
		    // below throw.
		    CurrentIndexForms = indexForm;
	    }
	    
	    #endregion
	    
	    // The list is reused when it exists, so it holds only the new form's blocks.
	    if (ShapeBlocks != null)
		    ShapeBlocks.Clear();
	    else
		    ShapeBlocks = new List<ShapeBlock>();
	    
	    if (ShapeFormsList[CurrentIndexForms].BackBlock != null)
	    {
		    ShapeFormsList[CurrentIndexForms].BackBlock.SetActive(true);
	    }

		if(isCreate)
		{
			if(ShapeFormsList[CurrentIndexForms].BackBlock != null)
			{
				ShapeFormsList[CurrentIndexForms].BackBlock.SetActive(true);
			}

			if(ShapeFormsList[CurrentIndexForms].Cell.Length > 0)
			{
				for(int i = 0; i < ShapeFormsList[CurrentIndexForms].Cell.Length; i++)
				{
					if(BoosterUsedSprite != null)
					{
						ShapeFormsList[CurrentIndexForms].Cell[i].GetComponent<Image>().sprite = BoosterUsedSprite;
					}
				}
			}
		}
	    
	    #region change block color
	    
	    // Shows the chosen form's blocks and their parents and parses row and column from each
	    // block name, as CreateBlockList does. Every block here needs a parent, since it is
	    // dereferenced without a check.
	    for(int i = 0; i < ShapeFormsList[CurrentIndexForms].BlockList.Count; i++)
	    {
		    Image item = ShapeFormsList[CurrentIndexForms].BlockList[i];
		    item.gameObject.SetActive(true);

		    if (isBooster == true)
		    {
			    ShapeFormsList[CurrentIndexForms].BlockList[i].gameObject.transform.parent.gameObject.SetActive(true);
			    ShapeFormsList[CurrentIndexForms].BlockList[i].gameObject.transform.parent.gameObject.GetComponent<Image>().sprite = null;
		    }
		    else
		    {
			    ShapeFormsList[CurrentIndexForms].BlockList[i].gameObject.transform.parent.gameObject.SetActive(true);
		    }

		    string[] data = item.name.Split('-');
		    if (data.Length == 3)
		    {
			    int row = data[1].TryParseInt();
			    int column = data[2].TryParseInt();

			    ShapeBlock block = new ShapeBlock(item, row, column);
			    if (!ShapeBlocks.Contains(block))
				    ShapeBlocks.Add(block);
		    }
	    }
	    
	    #endregion

		// A booster reaching its third form, index 2, during tutorial step 9 advances the tutorial
		// through the observer event; the call is skipped when nothing subscribed.
		if(CurrentIndexForms == 2)
		{
			if(isBooster)
			{
				if(PlayerData.Instance.IsTutorial && ((TutorialStepEnum)Singleton<GamePlay>.Instance.TutorialStep == TutorialStepEnum.STEP_9))
				{
					ObserverPattern.instance.OnChangeTutorialStepAction?.Invoke();
				}
			}
		}

		// One animation object is parented under each block, and any MeshRenderer in it gets
		// sortingOrder 4.
		if(isCreate)
		{
			if(isBooster)	//for booster shape
			{
				for (int i = 0; i < ShapeBlocks.Count; i++)
				{
					GameObject anim = Instantiate(BoosterBlockInfo.BoosterAnimationObject, ShapeBlocks[i].block.gameObject.transform);

					if (anim.GetComponentInChildren<MeshRenderer>() != null)
					{
						anim.GetComponentInChildren<MeshRenderer>().sortingOrder = 4;
					}
				}
			}
			else	//for sapling shape
			{
				for (int i = 0; i < ShapeBlocks.Count; i++)
				{
					GameObject anim = Instantiate(ShapeBlockInfo.ShapeAnimationObject, ShapeBlocks[i].block.gameObject.transform);

					if(anim.GetComponentInChildren<MeshRenderer>() != null)
					{
						anim.GetComponentInChildren<MeshRenderer>().sortingOrder = 4;
					}
				}
			}
		}

		// SetSprite runs before the refresh and clears every block sprite, so blockImage is null
		// after this.
		SetSprite();
	    // Throws when no block of the chosen form has a three-part name.
	    firstBlock = ShapeBlocks[0];
	    blockImage = firstBlock.block.sprite;
	    startOffsetX = firstBlock.rowID;
	    startOffsetY = firstBlock.columnID;
	    
	    // Saving runs on every rotation and on Init, so each form change is persisted.
	    Singleton<GameBoardGenerator>.Instance.SaveGame ();
    }
}


/// <summary>
/// Pairs a block Image with the grid row and column parsed from its name.
/// </summary>
[Serializable]
public class ShapeBlock
{
    public Image block;
    public int rowID;
    public int columnID;

    public ShapeBlock(Image _block, int _rowID, int _columnID)
    {
        block = _block;
        rowID = _rowID;
        columnID = _columnID;
    }
}

/// <summary>
/// One form of a piece: BlockList holds the images shown for it, BackBlock is its optional
/// background, which is toggled with the form, and the Cell images receive BoosterUsedSprite on
/// create.
/// </summary>
[Serializable]
public class ShapeForms
{
	public GameObject 		BackBlockPrefab;
    public GameObject 		BackBlock;

    public GameObject[]		Cell;

    public List<Image>		BlockList;
    
    public bool IsTopActive;
    public bool IsRightActive;
    public bool IsDownActive;
    public bool IsLeftActive;
}
#endregion
