/*
 * Drives passive income and booster effects for shapes placed on the boards. Update feeds the
 * frame time to ChangeIncome while SetSaveShape has supplied a non-empty list. Each non-booster
 * shape builds up ripening time and, once it reaches its RipeningTime, pays money and starts
 * again. Booster events from ObserverPattern reach BoosterActivate, which calls BoostersUse to
 * write SpeedProgress and BoosterDoubleIncome onto cells near the booster shape, and ChangeIncome
 * reads those cell values on later frames. Index i in TempGameBoardInfoList also indexes
 * GamePlay.Instance.GameBoardList, so both lists must hold boards in the same order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayMathematics : Singleton<GamePlayMathematics>
{
    /// <summary>
    /// True only while TempGameBoardInfoList holds placed shapes; Update uses it to gate income.
    /// </summary>
    bool isDriveIncome;
    public List<ShapeInfo> ShapeInfoList = new List<ShapeInfo>();
    /// <summary>
    /// Per-board lists of placed shapes, indexed as board i, shape j by every method below. It
    /// holds a reference to the list passed to SetSaveShape.
    /// </summary>
    public List<GamePlay.TempGameBoardInformation> TempGameBoardInfoList = new List<GamePlay.TempGameBoardInformation>();

    /// <summary>
    /// 1 normally and 2 while the money booster is active; it multiplies every payout.
    /// </summary>
    int boosterMoneyX2 = 1;

    /// <summary>
    /// Set when a scarecrow booster event is handled; this class only ever sets it to true.
    /// </summary>
    public bool IsScarecrow;

    float prevSpeedProgress = 1;



    private void Start()
    {
        // Booster events raised before Start runs are not received by this object.
        ObserverPattern.instance.OnBoosterMoneyX2ActiveAction += BoosterMoneyActive;
        ObserverPattern.instance.OnChangeBoosterActivateAction += BoosterActivate;
    }

    /// <summary>
    /// An empty list also clears the list object stored earlier, which may be one a caller passed
    /// in, and stops income.
    /// </summary>
    public void SetSaveShape(List<GamePlay.TempGameBoardInformation> shapeList)
    {
        if(shapeList.Count > 0)
        {
            TempGameBoardInfoList = shapeList;           
            isDriveIncome = true;
        }
        else
        {
            TempGameBoardInfoList.Clear();
            isDriveIncome = false;
        }
    }

    private void BoosterMoneyActive(bool isActive)
    {
        boosterMoneyX2 = isActive ? 2 : 1;
    }

    /// <summary>
    /// value is the elapsed time in seconds for this frame.
    /// </summary>
    private void ChangeIncome(float value)
    {
        for (int i = 0; i < TempGameBoardInfoList.Count; i++)
        {
            for (int j = 0; j < TempGameBoardInfoList[i].SaveSetShapeList.Count; j++)
            {
                var currentShape = TempGameBoardInfoList[i].SaveSetShapeList[j];
                if (!currentShape.Shape.isBooster)
                {
                    // Speed factors: 3 while the maturation boost is on, and a further 3 for a
                    // tapped shape.
                    var ripeningSpeed = 1f;                   
                    var tapSpeed = 1f;
                    if(GamePlayUI.Instance.MaturationBoostActive) 
                        ripeningSpeed = 3;
                    if (currentShape.IsTap) 
                        tapSpeed = 3;
                    
                    // A cell speed above 1 replaces ripeningSpeed instead of multiplying it: with
                    // the maturation boost (3) and a sprayed cell (2), the shape ripens at 2.
                    for (int k = 0; k < currentShape.BlockMatrixList.Count; k++)
                    {
                        if (currentShape.BlockMatrixList[k].SpeedProgress > 1)
                        {
                            ripeningSpeed = currentShape.BlockMatrixList[k].SpeedProgress;
                        }
                    }

                    // Example: 0.02 seconds at speed 2 on a tapped shape adds 0.02 * 2 * 3 = 0.12.
                    currentShape.CurrentRipeningTime += value * ripeningSpeed * tapSpeed;
                    for (int k = 0; k < currentShape.BlockMatrixList.Count; k++)
                    {
                        currentShape.BlockMatrixList[k].ChangeProgressBar(currentShape.CurrentRipeningTime);
                    }
                    prevSpeedProgress = ripeningSpeed;
                    // The timer is reset to 0 below, so any time beyond RipeningTime is dropped.
                    if (currentShape.CurrentRipeningTime >= currentShape.Shape.ShapeBlockInfo.RipeningTime)
                    {
                        // A shape whose BlockID is not in PlayerData.ShapeBlocks still has its
                        // timer reset but pays nothing.
                        var blockInfoIndex = PlayerData.Instance.ShapeBlocks.FindIndex((info) => info.BlockID == currentShape.Shape.ShapeBlockInfo.BlockID);
                        if (blockInfoIndex != -1)
                        {
                            Numerics.UnityBigInteger incomeValue = new Numerics.UnityBigInteger(PlayerData.Instance.ShapeBlocks[blockInfoIndex].CurrentIncomePerSecond);
                            incomeValue *= boosterMoneyX2;
                            int incomeMultiplier = 1;
                            // The largest cell multiplier applies, not the product: two gnome
                            // cells still give 2.
                            for (int k = 0; k < currentShape.BlockMatrixList.Count; k++)
                            {
                                if (currentShape.BlockMatrixList[k].BoosterDoubleIncome > incomeMultiplier)
                                    incomeMultiplier = currentShape.BlockMatrixList[k].BoosterDoubleIncome;
                            }

                            // Example: income 100 with the money booster (2), a gnome (2) and the
                            // watering boost (3) gives 100*2*2*3 = 1200.
                            incomeValue *= incomeMultiplier;
                            if (GamePlayUI.Instance.PolivBoostActive)
                            {
                                incomeValue *= 3;
                            }

                            // The floating income text is parented to the board currently shown,
                            // at the back block's position, whichever board the shape sits on.
                            if (currentShape.BackBlockShape != null)
                            {
                                var incomeAnimation = GameObject.Instantiate(GamePlay.Instance.GameBoardList[GamePlay.Instance.CurrentGameBoardId].GetIncomeAnimation, GamePlay.Instance.GameBoardList[GamePlay.Instance.CurrentGameBoardId].transform);
                                incomeAnimation.transform.position = currentShape.BackBlockShape.transform.position;
                                incomeAnimation.GetComponentInChildren<Text>().text = $"+{incomeValue.Short}";
                            }

                            PlayerData.Instance.ChangeMoney(incomeValue.ToString, true);
                        }

                        currentShape.CurrentRipeningTime = 0;
                    }

                }                
            }
        }
    }

    /// <summary>
    /// Rare boosters affect two cells on opposite sides of the booster's first cell, along the axes
    /// its current form marks as active. A target that would fall off the 0 to 4 grid gets -1,
    /// which no block matches.
    /// </summary>
    private void BoosterRare(int i,int j, BoosterTypeEnum type)
    {

        var currentShape = TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.ShapeFormsList[TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.CurrentIndexForms];
        var rowId = TempGameBoardInfoList[i].SaveSetShapeList[j].BlockMatrixList[0].rowID;
        var columnId = TempGameBoardInfoList[i].SaveSetShapeList[j].BlockMatrixList[0].columnID;
        var rowIdS = rowId;
        var rowIdE = rowId;
        var columnIdS = columnId;
        var columnIdE = columnId;

        // Vertical form: the targets are the rows below and above (row+1 and row-1). At row 4 only
        // row 3 remains, and at row 0 only row 1.
        if (currentShape.IsTopActive || currentShape.IsDownActive)
        {
            if (rowId == 4)
            {
                rowIdS = -1;
                rowIdE--;
            }
            else if(rowId == 0)
            {
                rowIdE = -1;
                rowIdS++;
            }
            else
            {
                rowIdS++;
                rowIdE--;
            }
        }
        // Horizontal form: the targets are columns -1 and +1. If both axes are active, the two
        // targets become diagonal; from (2,2) they are (3,1) and (1,3).
        if (currentShape.IsLeftActive || currentShape.IsRightActive)
        {
            if (columnId == 4)
            {
                columnIdS--;
                columnIdE = -1;
            }
            else if(columnId == 0)
            {
                columnIdS = -1;
                columnIdE++;
            }
            else
            {
                columnIdS--;
                columnIdE++;
            }
        }

        // Active sets the effect to 2, and inactive resets it to 1. Both paths show the used
        // sprite and record the cell in BoosterUsedList and in the shape's BoosterBlock, so cells
        // stay listed after deactivation.
        if(TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.BoosterBlockInfo.IsBoosterActive)
        {
            for (int k = 0; k < GamePlay.Instance.GameBoardList[i].GetAllBlockList.Count; k++)
            {
                var block = GamePlay.Instance.GameBoardList[i].GetAllBlockList[k];
                if ((block.rowID == rowIdS && block.columnID == columnIdS) || (block.rowID == rowIdE && block.columnID == columnIdE))
                {
                    if (type == BoosterTypeEnum.RareSprayer)
                    {
                        block.SpeedProgress = 2;                       
                    }
                    else if (type == BoosterTypeEnum.RareGardenGnome)
                    {
                        block.BoosterDoubleIncome = 2;
                    }
                    block.BackCellImage.color = new Color(1, 1, 1, 1);
                    block.BackCellImage.sprite = TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.BoosterUsedSprite;
                    if (!block.BoosterUsedList.Contains(type))
                        block.BoosterUsedList.Add(type);
                    if (TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock == null)
                    {
                        TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock = new List<Block>();                       
                    }

                    if (!TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock.Contains(block))
                    {
                        TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock.Add(block);
                    }
                }
            }
        }
        else
        {
            for (int k = 0; k < GamePlay.Instance.GameBoardList[i].GetAllBlockList.Count; k++)
            {
                var block = GamePlay.Instance.GameBoardList[i].GetAllBlockList[k];
                if ((block.rowID == rowIdS && block.columnID == columnIdS) || (block.rowID == rowIdE && block.columnID == columnIdE))
                {
                    if (type == BoosterTypeEnum.RareSprayer)
                    {
                        block.SpeedProgress = 1;
                    }
                    else if (type == BoosterTypeEnum.RareGardenGnome)
                    {
                        block.BoosterDoubleIncome = 1;
                    }
                    block.BackCellImage.color = new Color(1, 1, 1, 1);
                    block.BackCellImage.sprite = TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.BoosterUsedSprite;
                    if (!block.BoosterUsedList.Contains(type))
                        block.BoosterUsedList.Add(type);
                    if (TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock == null)
                    {
                        TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock = new List<Block>();                       
                    }

                    if (!TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock.Contains(block))
                    {
                        TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock.Add(block);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dispatches by booster type; any other type does nothing.
    /// </summary>
    public void BoostersUse(int i, int j, BoosterTypeEnum type)
    {

        if (type == BoosterTypeEnum.Sprayer || type == BoosterTypeEnum.GardenGnome)
        {
            BoosterStandart(i,j, type);
        }
        else if (type == BoosterTypeEnum.RareSprayer || type == BoosterTypeEnum.RareGardenGnome)
        {
            BoosterRare(i,j, type);
        }else if(type == BoosterTypeEnum.Scarecrow)
        {
            // The scarecrow changes no cells; it passes its active flag to CockRoachManager with a
            // time of 1.
            CockRoachManager.Instance.ChangeTime(TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.BoosterBlockInfo.IsBoosterActive, 1f);
        }
    }

    /// <summary>
    /// Handles every placed booster shape of the given type on all boards, so two shapes of one
    /// type are switched together.
    /// </summary>
    private void BoosterActivate(BoosterTypeEnum type, bool isActive, bool isDestroy)
    {
        for (int i = 0; i < TempGameBoardInfoList.Count; i++)
        {
            for (int j = 0; j < TempGameBoardInfoList[i].SaveSetShapeList.Count; j++)
            {
                var currentShape = TempGameBoardInfoList[i].SaveSetShapeList[j];
                if (currentShape.Shape.isBooster && currentShape.Shape.BoosterType == type)
                {
                    if(currentShape.Shape.BoosterType == BoosterTypeEnum.Scarecrow)
                    {
                        IsScarecrow = true;
                    }

                    currentShape.Shape.BoosterBlockInfo.IsBoosterActive = isActive;
                    BoostersUse(i, j, type);

                    // Only a deactivation with isDestroy asks listeners to clear the booster at
                    // board i, shape j, and those listeners run inside this loop.
                    if (isActive == false && isDestroy == true)
                    {
                        ObserverPattern.instance.OnClearBoosterAction?.Invoke(i, j);
                    }
                }

            }
        }
    }
    
    /// <summary>
    /// Standard boosters affect one cell, one step from the first cell in each active direction. If
    /// any step would leave the 0 to 4 grid, nothing changes: from (0,2) with top active it
    /// returns, and with down active the target is (1,2).
    /// </summary>
    private void BoosterStandart(int i, int j, BoosterTypeEnum type)
    {
        var currentShape = TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.ShapeFormsList[TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.CurrentIndexForms];
        var rowId = TempGameBoardInfoList[i].SaveSetShapeList[j].BlockMatrixList[0].rowID;
        var columnId = TempGameBoardInfoList[i].SaveSetShapeList[j].BlockMatrixList[0].columnID;
        if (currentShape.IsTopActive == true)
        {
            if (rowId == 0)
            {
                return;
            }
            else
            {
                rowId--;
            }
        }
        if (currentShape.IsDownActive == true)
        {
            if (rowId == 4)
            {
                return;
            }
            else
            {
                rowId++;
            }
        }
        if (currentShape.IsLeftActive == true)
        {
            if (columnId == 0)
            {
                return;
            }
            else
            {
                columnId--;
            }
        }
        if (currentShape.IsRightActive == true)
        {
            if (columnId == 4)
            {
                return;
            }
            else
            {
                columnId++;
            }
        }

        // 2 while active and 1 when inactive; ChangeIncome treats 1 as no effect.
        if (TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.BoosterBlockInfo.IsBoosterActive)
        {
            for (int k = 0; k < GamePlay.Instance.GameBoardList[i].GetAllBlockList.Count; k++)
            {
                var block = GamePlay.Instance.GameBoardList[i].GetAllBlockList[k];
                if (block.rowID == rowId && block.columnID == columnId)
                {
                    if (type == BoosterTypeEnum.Sprayer)
                    {
                        block.SpeedProgress = 2;
                    }
                    else if(type == BoosterTypeEnum.GardenGnome)
                    {
                        block.BoosterDoubleIncome = 2;
                    }
                    block.BackCellImage.sprite = TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.BoosterUsedSprite;
                    block.BackCellImage.color = new Color(1, 1, 1, 1);
                    if(!block.BoosterUsedList.Contains(type))
                        block.BoosterUsedList.Add(type);
                    if (TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock == null)
                    {
                        TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock = new List<Block>();                       
                    }

                    if (!TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock.Contains(block))
                    {
                        TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock.Add(block);
                    }
                }
            }
        }
        else
        {
            for (int k = 0; k < GamePlay.Instance.GameBoardList[i].GetAllBlockList.Count; k++)
            {
                var block = GamePlay.Instance.GameBoardList[i].GetAllBlockList[k];
                if (block.rowID == rowId && block.columnID == columnId)
                {
                    if (type == BoosterTypeEnum.Sprayer)
                    {
                        block.SpeedProgress =  1;
                    }
                    else if(type == BoosterTypeEnum.GardenGnome)
                    {
                        block.BoosterDoubleIncome = 1;
                    }
                    block.BackCellImage.color = new Color(1, 1, 1, 1);
                    block.BackCellImage.sprite = TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.BoosterUsedSprite;
                    if (!block.BoosterUsedList.Contains(type))
                        block.BoosterUsedList.Add(type);
                    if (TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock == null)
                    {
                        TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock = new List<Block>();                       
                    }

                    if (!TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock.Contains(block))
                    {
                        TempGameBoardInfoList[i].SaveSetShapeList[j].BoosterBlock.Add(block);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Income advances with Time.deltaTime, so it scales with Time.timeScale and stops while this
    /// component is disabled.
    /// </summary>
    public void Update()
    {
        if (isDriveIncome) ChangeIncome(Time.deltaTime);
    }

}
