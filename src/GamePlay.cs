/*
 * Runs touch play on the boards: dragging a copy of a plant or booster card onto free cells,
 * lifting placed ones to move, return or rotate them, speeding a tapped plant's animation and
 * hitting garbage cells. OnPointerDown records what was pressed. Update then runs a hold timer and
 * drags the floating copy, with a raycast and CanPlaceShape marking the target cells in
 * highlightingBlocks. On release it commits, moves or removes a placement and resets the shared
 * press state. Placements are kept per board in TempGameBoardInfoList, handed to
 * GamePlayMathematics and saved through the board generator. Offline income is computed from the
 * saved last-play time at start and on regaining focus.
 */
using Assets.Scripts.MenuGui.MainGuiMenu;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Implementing IPointerDownHandler makes Unity's EventSystem call OnPointerDown for presses routed
/// to this object. Movement, hold and release are polled in Update, so both paths write the same
/// press fields.
/// </summary>
public class GamePlay : Singleton<GamePlay>, IPointerDownHandler
{
    [HideInInspector] public List<Block> blockGrid = new List<Block>();
    /// <summary>
    /// The floating ShapeInfo copy being dragged, or null when nothing is dragged. Update allows
    /// scrolling only while this is null, and on release the copy it points to is destroyed. A
    /// stored placement therefore never keeps this object; it keeps the spawner's ShapeInfo.
    /// </summary>
    public ShapeInfo currentShape = null;
    /// <summary>
    /// Placements per board. Most code indexes this list directly by CurrentGameBoardId, so entry i
    /// must describe board i. SetTempGameBoardInformation builds it in that order.
    /// CreateShapeOfBlock instead looks the entry up by GameBoardId.
    /// </summary>
    public List<TempGameBoardInformation> TempGameBoardInfoList = new List<TempGameBoardInformation>();

    /// <summary>
    /// Cell last hit by the raycast from the dragged shape's first block. CanPlaceShape is re-run
    /// only when the hit cell changes, so a shape held still costs no search. StopHighlighting sets
    /// this back to null so the next hit is evaluated again.
    /// </summary>
    private Transform hittingBlock = null;
    /// <summary>
    /// Cells the dragged shape would cover, filled by CanPlaceShape in ShapeBlocks order and
    /// emptied whenever the fit fails. On release a non-empty list means a valid drop.
    /// SetImageToPlacingBlocks pairs entry i with ShapeBlocks[i], so the order matters.
    /// </summary>
    public List<Block> highlightingBlocks;
    [HideInInspector] public int TotalFreeRescueDone = 0;
    [HideInInspector] public int TotalRescueDone = 0;
    [HideInInspector] public int MoveCount = 0;
    public Sprite BombSprite;
    public bool isHelpOnScreen = false;
    /// <summary>
    /// Screen-space bounding box of board 0's cells, filled once by CheckMinMaxPosition. When a
    /// lifted placement is released on no valid cell, a pointer outside this box sends it back to
    /// the inventory, and a pointer inside it returns the placement to its old cells.
    /// </summary>
    public float minXPosition;
    public float maxXPosition;
    public float minYPosition;
    public float maxYPosition;

    /// <summary>
    /// Set after the first bounds pass, so later calls to CheckMinMaxPosition, for example on a
    /// board change, return at once. The bounds stay those measured at that first pass.
    /// </summary>
    private bool isCheckPosition = false;

    [SerializeField] private GameBoardGenerator gameBoardGenerator;
    public List<GameBoard> GameBoardList { get; set; } = new List<GameBoard>();

    /// <summary>
    /// Index of the active board into both GameBoardList and TempGameBoardInfoList. It is changed
    /// through the observer event handled by ChangeGameBoardId.
    /// </summary>
    public int CurrentGameBoardId = 0;
    /// <summary>
    /// Card pressed in the spawner, set by OnPointerDown and cleared on release. When both this and
    /// currentBlock are set, the card branches in Update take precedence.
    /// </summary>
    private ShapeInfo currentShapeInfo;
    public bool IsTapShape = false;

    /// <summary>
    /// When a plant cell is tapped without pointer movement, this is moved to the pointer's world
    /// position at z 0 and emits one particle.
    /// </summary>
    public ParticleSystem TapEffectParitcle;

    /// <summary>
    /// Compared against 2, 3, 6 and 7 to choose tutorial moves during placement and taps.
    /// GameBoardInit loads it from the saved StepIndex.
    /// </summary>
    public int TutorialStep = 0;

    /// <summary>
    /// Makes the double vibration for a full card fire once per press. The hold code sets it after
    /// buzzing, and the press start and release clear it. RotateShapeObject skips its own buzz
    /// while it is set.
    /// </summary>
    private bool isDoubleVibration = false;

    /// <summary>
    /// Keeps the offline income screen from opening twice in one focus cycle. Losing focus clears
    /// it, and opening the screen sets it.
    /// </summary>
    private bool isOfflineIncomeShown = false;

    /// <summary>
    /// Seconds since the saved last-play time, from the latest TimeOffline call.
    /// </summary>
    public float GetSeconds = 0;

    /// <summary>
    /// True while an accepted press is counting down CurrentTime. When the countdown ends it is
    /// cleared and isDraw takes over, which moves later frames into the drag branch of Update.
    /// </summary>
    public bool IsTapDown = false;
    public bool IsCreateShape = false;
    /// <summary>
    /// True while a floating copy follows the pointer. It is set when the hold finishes or a
    /// placement is lifted, and cleared on release.
    /// </summary>
    public bool isDraw = false;

    /// <summary>
    /// StartPosition is the pointer at press time, and DrawPosition follows the pointer while an
    /// object is held. A release is a tap when both axes differ by less than 0.2 pixels.
    /// RotateShapeObject and DamageGarbage use that test.
    /// </summary>
    public Vector2 StartPosition;
    public Vector2 DrawPosition;

    /// <summary>
    /// Hold delay before a drag starts. CurrentTime is reset to DefaultTime on every new press or
    /// movement and counts down by Time.deltaTime while IsTapDown holds. With 0.1 s at a steady 60
    /// frames per second, the drag begins on about the seventh frame.
    /// </summary>
    public float DefaultTime = 0.1f;
    public float CurrentTime = 0.1f;

    /// <summary>
    /// True when the press began on a cell that belongs to a stored placement. A finished hold then
    /// lifts that placement instead of creating a new shape from a card. RotateShapeObject reads it
    /// before the release code clears it.
    /// </summary>
    public bool isBlockDown = false;

    /// <summary>
    /// Transform hit by the press raycast. It must be non-null for the drag preparation in Update
    /// and for rotation on release, and it is cleared on every release.
    /// </summary>
    public Transform clickedObject;
    private Block currentBlock;


    private bool isBlock = false;
    /// <summary>
    /// Set when the press starts on a booster cell, so a release without a drag rotates that
    /// booster. Finishing the hold clears it.
    /// </summary>
    private bool isRoateBlock = false;
    /// <summary>
    /// Cell pressed at touch start. CreateShapeOfBlock uses it as the spawn parent for a lifted
    /// placement. DamageGarbage reads it on release and always sets it back to null.
    /// </summary>
    private Block tempBlock;

    /// <summary>
    /// Index into the active board's SaveSetShapeList of the placement under the pressed cell, or
    /// -1 when none contains it. It stays valid across the drag and is used again on release to
    /// attach the new back figure or to re-apply a booster.
    /// </summary>
    private int blockIndex = -1;

    /// <summary>
    /// Counts releases on plant cells while TutorialStep is 3. The tutorial moves on at the fourth,
    /// when the count passes 3.
    /// </summary>
    private int tutorialTapBlock = 0;

    /// <summary>
    /// The last plant tapped for a speed boost, kept as board index and entry so a repeated tap can
    /// cancel the earlier reset coroutine. speedInex holds the entry's current index during the
    /// release and is set back to -1 afterwards.
    /// </summary>
    private int prevGameBoardIndex = -1;
    private TempShapeInforamtion prevShape = null;
    private int speedInex = -1;

    [Header("Урон от мотыги")]
    public string HoeDamage = "1";

    /// <summary>
    /// Handle of the latest cr_stopSpeed run, kept so a repeated tap on the same plant can stop it.
    /// </summary>
    private Coroutine stopSpeedCoroutine;

    /// <summary>
    /// Spine timeScale given to a tapped plant's animations. With 5 they play five times as fast
    /// until cr_stopSpeed restores 1 after 0.5 s.
    /// </summary>
    public int BoostSpeedSkeletonAnimationScale = 5;

    /// <summary>
    /// World offset from the pointer to a lifted plant, set in CreateShapeOfBlock so the shape
    /// keeps the point where it was grabbed. New shapes reset it to zero, and boosters ignore it
    /// while dragging.
    /// </summary>
    public Vector3 offset = Vector3.zero;

    /// <summary>
    /// Marks the first drag frame of a copy created from a card.
    /// </summary>
    private bool isCreate = false;
    private bool isField = false;

    /// <summary>
    /// Back figure made by the latest CreateBackFigureObject call, or null when the form has no
    /// back prefab. The release code copies it into the stored placement.
    /// </summary>
    private GameObject backBlockShape;

    /// <summary>
    /// Cells of the placement lifted by CreateShapeOfBlock. If this is non-empty on release the
    /// drag is a move of an existing placement; if it is empty the drag places a new one. It is
    /// cleared at the end of every release.
    /// </summary>
    public List<Block> LastBlocks = new List<Block>();

    void Start()
    {
        CurrentGameBoardId = 0;
        isCheckPosition = false;

        // Both handlers are subscribed before the boards load. A board switch then updates
        // colliders, and a booster clear request removes that placement.
        ObserverPattern.instance.OnChangeGameBoardIdAction += ChangeGameBoardId;
        ObserverPattern.instance.OnClearBoosterAction += ClearBooster;
        BlockShapeSpawner.Instance.FillShapeContainer();
        // Runs after the spawner is filled, and the tutorial start inside it reads cells of board
        // 0.
        GameBoardInit();

    }

    /// <summary>
    /// Loads the boards, measures the screen bounds once, then either resumes the tutorial from the
    /// saved StepIndex or starts it pointing at cell 11 of board 0. It ends by computing offline
    /// income.
    /// </summary>
    private void GameBoardInit()
    {
        if (gameBoardGenerator != null)
        {
            gameBoardGenerator.LoadGameBoards();
        }

        highlightingBlocks = new List<Block>();

        CheckMinMaxPosition();

        if (PlayerData.Instance.IsTutorial)
        {
            if (PlayerPrefs.HasKey("StepIndex"))
            {
                ScreenTutorial.Instance.StepIndex = PlayerPrefs.GetInt("StepIndex");
                TutorialStep = ScreenTutorial.Instance.StepIndex;
                ScreenTutorial.Instance.LoadTutotrial();
            }
            else
            {
                // Needs board 0 to have at least twelve cells, since it reads cell index 11.
                ScreenTutorial.Instance.StartTutorial(GameBoardList[0].GetAllBlockList[11].gameObject.transform, GameBoardList[0].gameObject.transform);
            }

            // The board scroll stays off for the whole tutorial. The scroll re-enabling in Update
            // and on release also checks IsTutorial.
            if (PlayerData.Instance.IsTutorial) gameBoardGenerator.GetScrollRect.enabled = false;
        }
        TimeOffline();
    }
    /// <summary>
    /// Losing focus stores the current time and allows the income screen again. Regaining focus
    /// checks offline income, unless the screen was already opened in this cycle.
    /// </summary>
    void OnApplicationFocus(bool isFocus)
    {
        if (!isFocus)
        {
            isOfflineIncomeShown = false;
            PlayerData.Instance.LastGameTimeSave();
        }

        if (isFocus && !isOfflineIncomeShown)
        {
            TimeOffline();
        }
    }

    /// <summary>
    /// Measures time away from the saved LastGameTime, gives it to the income check, and turns off
    /// the spawner scroll. Update turns the scroll back on when the pointer moves or a press is
    /// released.
    /// </summary>
    void TimeOffline()
    {
        DateTime date = new DateTime();
        DateTime.TryParse(PlayerPrefs.GetString("LastGameTime"), out date);
        // This value is the whole gap in seconds between now and the LastGameTime saved when the
        // game lost focus. If the saved string does not parse, date keeps its default value.
        GetSeconds = (float)CheckTimeOut(date).TotalSeconds;

        // CheckTimeOut is called a second time here, so this value is taken a moment later than
        // GetSeconds and is cut to whole seconds.
        CheckPassiveIncomeExample((int)CheckTimeOut(date).TotalSeconds);
        BlockShapeSpawner.Instance.Scroll.enabled = false;
    }

    /// <summary>
    /// Sums offline income over every board's placements, skipping boosters, and shows the income
    /// screen only when the total is above zero. Each plant pays its CurrentIncomePerSecond once
    /// per whole ripening cycle, and the integer division drops any partial cycle. For example, 250
    /// s with RipeningTime 60 gives 4 cycles, and an income value of 10 adds 40.
    /// </summary>
    void CheckPassiveIncomeExample(int seconds)
    {
        if (seconds > 0)
        {
            Numerics.UnityBigInteger income = new Numerics.UnityBigInteger();
            for (int i = 0; i < TempGameBoardInfoList.Count; i++)
            {
                for (int j = 0; j < TempGameBoardInfoList[i].SaveSetShapeList.Count; j++)
                {
                    if (!TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.isBooster)
                    {
                        // RipeningTime is cut to an int before dividing. A value of 60.9 divides
                        // as 60.
                        int cycles = seconds / (int)TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.ShapeBlockInfo.RipeningTime;

                        Numerics.UnityBigInteger newIncome = new Numerics.UnityBigInteger(TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.ShapeBlockInfo.CurrentIncomePerSecond) * cycles;

                        income += newIncome;
                    }

                }
            }
            if (income.Value > 0)
            {
                isOfflineIncomeShown = true;
                Singleton<GUIController>.Instance.FindScreenWithCast<ScreenPassiveIncomeExample>().Init(income.ToString);
                Singleton<GUIController>.Instance.showScreen<ScreenPassiveIncomeExample>();
            }
        }
    }

    /// <summary>
    /// Same sum as CheckPassiveIncomeExample for any number of seconds. It returns the total to the
    /// caller and opens no screen, and it has no seconds greater than zero check.
    /// </summary>
    public Numerics.UnityBigInteger GetRewardRaven(int seconds)
    {
        Numerics.UnityBigInteger income = new Numerics.UnityBigInteger();
        for (int i = 0; i < TempGameBoardInfoList.Count; i++)
        {
            for (int j = 0; j < TempGameBoardInfoList[i].SaveSetShapeList.Count; j++)
            {
                if (!TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.isBooster)
                {
                    int cycles = seconds / (int)TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.ShapeBlockInfo.RipeningTime;

                    Numerics.UnityBigInteger newIncome = new Numerics.UnityBigInteger(TempGameBoardInfoList[i].SaveSetShapeList[j].Shape.ShapeBlockInfo.CurrentIncomePerSecond) * cycles;

                    income += newIncome;
                }

            }
        }
        return income;
    }

    /// <summary>
    /// Uses local time on both sides, DateTime.Now against the parsed saved value.
    /// </summary>
    TimeSpan CheckTimeOut(DateTime date)
    {

        return DateTime.Now - date;
    }

    /// <summary>
    /// Cells of the active board. CanPlaceShape searches them by row and column.
    /// </summary>
    public List<Block> GetBlockList
    {
        get
        {
            return GameBoardList[CurrentGameBoardId].GetBlockList;
        }
    }

    /// <summary>
    /// Replaces all per-board placement lists with empty ones, one per board. GameBoardId equals
    /// the list index, which keeps the direct indexing by CurrentGameBoardId valid. Any placements
    /// held before are dropped.
    /// </summary>
    public void SetTempGameBoardInformation()
    {
        TempGameBoardInfoList = new List<TempGameBoardInformation>();
        for (int i = 0; i < GameBoardList.Count; i++)
        {
            TempGameBoardInformation tempGameBoardInformation = new TempGameBoardInformation();
            tempGameBoardInformation.SaveSetShapeList = new List<TempShapeInforamtion>();
            tempGameBoardInformation.GameBoardId = i;
            TempGameBoardInfoList.Add(tempGameBoardInformation);
        }
    }

    /// <summary>
    /// Appends an empty entry for one board. Direct indexing by board id stays correct only while
    /// the new id equals the list's count before the call.
    /// </summary>
    public void AddTempGameBoardInformation(int gameBoardId)
    {
        var tempGameBoardInformation = new TempGameBoardInformation();
        tempGameBoardInformation.SaveSetShapeList = new List<TempShapeInforamtion>();
        tempGameBoardInformation.GameBoardId = gameBoardId;
        TempGameBoardInfoList.Add(tempGameBoardInformation);
    }

    /// <summary>
    /// Handles the board-change event. Colliders follow the new board, and the bounds call returns
    /// at once after its first run.
    /// </summary>
    private void ChangeGameBoardId(int id)
    {
        CurrentGameBoardId = id;
        ChangeEnabledBlockBoxCollider();
        CheckMinMaxPosition();
    }

    /// <summary>
    /// Turns on the cell colliders of the active board only, and only when the player's level
    /// reaches 15 times the board id. For example, board 2 needs level 30, and board 0 needs level
    /// 0 or more. The drag raycast therefore finds only cells of an unlocked, active board.
    /// </summary>
    private void ChangeEnabledBlockBoxCollider()
    {
        for (int i = 0; i < GameBoardList.Count; i++)
        {
            bool enableBoxCollider = GameBoardList[i].GetGameBoardId() == CurrentGameBoardId && GameBoardList[i].GetGameBoardId() * 15 <= PlayerData.Instance.Level;

            for (int j = 0; j < GameBoardList[i].GetAllBlockList.Count; j++)
            {
                GameBoardList[i].GetAllBlockList[j].ChangeEnableCollider(enableBoxCollider);
            }
        }
    }

    /// <summary>
    /// Converts each cell of board 0 to screen space and keeps the smallest and largest x and y.
    /// The first cell of GetBlockList seeds the values, then every cell in GetAllBlockList widens
    /// them. An empty board list logs an error and leaves the bounds as they were.
    /// </summary>
    private void CheckMinMaxPosition()
    {
        if (isCheckPosition) return;
        if (GameBoardList.Count < 1)
        {
            Debug.LogError("block grid < 1");
            return;
        }

        minXPosition = GameController.Instance.MainCamera.WorldToScreenPoint(GameBoardList[0].GetBlockList[0].transform.position).x;
        maxXPosition = GameController.Instance.MainCamera.WorldToScreenPoint(GameBoardList[0].GetBlockList[0].transform.position).x;

        minYPosition = GameController.Instance.MainCamera.WorldToScreenPoint(GameBoardList[0].GetBlockList[0].transform.position).y;
        maxYPosition = GameController.Instance.MainCamera.WorldToScreenPoint(GameBoardList[0].GetBlockList[0].transform.position).y;

        for (int i = 0; i < GameBoardList[0].GetAllBlockList.Count; i++)
        {
            Vector3 screenPoint = GameController.Instance.MainCamera.WorldToScreenPoint(GameBoardList[0].GetAllBlockList[i].transform.position);

            if (screenPoint.x < minXPosition)
            {
                minXPosition = screenPoint.x;
            }
            if (screenPoint.x > maxXPosition)
            {
                maxXPosition = screenPoint.x;
            }

            if (screenPoint.y < minYPosition)
            {
                minYPosition = screenPoint.y;
            }
            if (screenPoint.y > maxYPosition)
            {
                maxYPosition = screenPoint.y;
            }
        }
        isCheckPosition = true;
    }

    #region PointerChangePossitionInformation
    /// <summary>
    /// Records the press point and which card or placed cell was hit. If a Block and a ShapeInfo
    /// sit on the same object, the Block wins. The press is ignored while a floating copy from the
    /// spawner still exists.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        StartPosition = eventData.position;
        DrawPosition = eventData.position;

        // Returning here keeps a second press from replacing the object being dragged. The start
        // position has already been updated.
        if (BlockShapeSpawner.Instance.CreatedLastShapeInfo != null) return;

        if (eventData.pointerCurrentRaycast.gameObject != null)
        {
            clickedObject = eventData.pointerCurrentRaycast.gameObject.transform;
            CurrentTime = DefaultTime;

            if (clickedObject.GetComponent<Block>() != null)
            {
                currentBlock = clickedObject.GetComponent<Block>();
            }

            else if (clickedObject.GetComponent<ShapeInfo>() != null)
            {
                currentShapeInfo = clickedObject.GetComponent<ShapeInfo>();
            }
        }
    }

    /// <summary>
    /// Polls the pointer in three parts, in this order each frame: held, just pressed, just
    /// released. The held part refreshes scroll state, starts and runs the hold timer, spawns or
    /// lifts a shape when the timer runs out, and drags it. The press part decides whether a hold
    /// may start. The release part resolves taps, rotation, damage and drops, then clears every
    /// press field.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            // While nothing is dragged, moving the pointer more than 1 pixel cancels a pending
            // hold and gives control back to the spawner scroll, so a swipe scrolls instead of
            // picking up. Any vertical change also re-enables the board scroll outside the
            // tutorial.
            if (currentShape == null)
            {
                if (Vector3.Distance(StartPosition, Input.mousePosition) > 1.0f)
                {
                    IsTapDown = false;
                    CurrentTime = DefaultTime;
                    BlockShapeSpawner.Instance.Scroll.enabled = true;
                }
                if (StartPosition.y < Input.mousePosition.y || StartPosition.y > Input.mousePosition.y)
                {
                    CurrentTime = DefaultTime;
                    if (!PlayerData.Instance.IsTutorial)
                        gameBoardGenerator.GetScrollRect.enabled = true;
                }
            }

            if (clickedObject != null)
            {
                DrawPosition = Input.mousePosition;
                // A card press starts the hold only while its count is below the maximum: saplings
                // for plants, boosters for booster cards. A full card buzzes twice instead, once
                // per press because of isDoubleVibration.
                if (currentShapeInfo != null && !IsTapDown && !isDraw)
                {
                    if (!currentShapeInfo.isBooster)
                    {
                        if (currentShapeInfo.ShapeBlockInfo.CurrentSaplingCount < currentShapeInfo.ShapeBlockInfo.MaxSaplingCount)
                        {
                            CurrentTime = DefaultTime;
                            IsTapDown = true;
                        }
                        else if (!isDoubleVibration)
                        {
                            PlayerData.Instance.Vibration(2);
                            isDoubleVibration = true;
                        }
                    }
                    else
                    {
                        if (currentShapeInfo.BoosterBlockInfo.CurrentBoosterCount < currentShapeInfo.BoosterBlockInfo.MaxBoosterCount)
                        {
                            CurrentTime = DefaultTime;
                            IsTapDown = true;
                        }
                        else if (!isDoubleVibration)
                        {
                            PlayerData.Instance.Vibration(2);
                            isDoubleVibration = true;
                        }
                    }
                }
                else if (currentBlock != null && currentBlock.blockID > -1 && !IsTapDown && !isDraw)
                {
                    CurrentTime = DefaultTime;

                    IsTapDown = true;

                    if (Math.Abs(StartPosition.x - Input.mousePosition.x) < 0.1f)
                    {
                        if (Math.Abs(StartPosition.y - Input.mousePosition.y) < 0.1f)
                        {
                            if (!currentBlock.IsBooster && !currentBlock.IsGarbage)
                            {
                                Vector3 pos = GameController.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);
                                TapEffectParitcle.transform.position = new Vector3(pos.x, pos.y, 0);
                                TapEffectParitcle.Emit(1);
                            }
                        }
                    }
                }
            }

            if (IsTapDown)
            {
                // Counting by Time.deltaTime makes the delay independent of frame rate. It ends on
                // the first frame CurrentTime is zero or less.
                if (CurrentTime > 0f)
                {
                    CurrentTime -= 1.0f * Time.deltaTime;
                }
                else
                {
                    isDoubleVibration = false;

                    // All three scroll views stop while a shape is dragged, so the drag does not
                    // also scroll. The release code enables them again.
                    BlockShapeSpawner.Instance.Scroll.enabled = false;
                    BlockShapeSpawner.Instance.GetBoosterScrollRect.enabled = false;
                    gameBoardGenerator.GetScrollRect.enabled = false;

                    IsTapDown = false;
                    isRoateBlock = false;

                    if (currentBlock == null && currentShapeInfo == null) return;

                    // Lifting an existing placement needs a press that started on one, a
                    // remembered cell and a found entry index. Without them the hold creates a new
                    // copy from the pressed card.
                    if (isBlockDown && tempBlock != null && blockIndex > -1)
                    {
                        CreateShapeOfBlock();
                    }
                    else
                    {
                        if (!currentShapeInfo.isBooster)
                        {
                            // Plant and booster cards use different CreateShapeID overloads. The
                            // copy gets the ShapeBlocks of the spawner entry with the same
                            // ShapeID, so its cell layout matches the card's data.
                            BlockShapeSpawner.Instance.CreateShapeID(currentShapeInfo.gameObject.transform.parent.transform.parent, Input.mousePosition, currentShapeInfo.ShapeID, currentShapeInfo.CurrentIndexForms);
                            int findIndexShape = BlockShapeSpawner.Instance.ShapeInfoList.FindIndex(info => info.ShapeID == currentShapeInfo.ShapeID);
                            if (findIndexShape != -1)
                            {
                                BlockShapeSpawner.Instance.CreatedLastShapeInfo.ShapeBlocks = BlockShapeSpawner.Instance.ShapeInfoList[findIndexShape].ShapeBlocks;
                            }
                            PlayerData.Instance.Vibration();
                        }
                        else
                        {
                            BlockShapeSpawner.Instance.CreateShapeID(currentShapeInfo.gameObject.transform.parent.transform.parent, Input.mousePosition, currentShapeInfo.CurrentIndexForms, currentShapeInfo.BoosterBlockInfo.BoosterType);
                            int findIndexShape = BlockShapeSpawner.Instance.ShapeInfoList.FindIndex(info => info.ShapeID == currentShapeInfo.ShapeID);
                            if (findIndexShape != -1)
                            {
                                BlockShapeSpawner.Instance.CreatedLastShapeInfo.ShapeBlocks = BlockShapeSpawner.Instance.ShapeInfoList[findIndexShape].ShapeBlocks;
                            }
                            PlayerData.Instance.Vibration();
                        }

                        currentShape = BlockShapeSpawner.Instance.CreatedLastShapeInfo;
                        currentShape.transform.localScale = Vector3.one;
                        // This sets the copy to raw screen coordinates. The next drag frame moves
                        // it to the pointer's world position.
                        currentShape.transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y);

                        isCreate = true;
                        isField = false;
                        offset = Vector3.zero;
                    }
                    // From the next frame IsTapDown is false and isDraw is true, so Update runs
                    // the drag branch below.
                    isDraw = true;
                }
            }
            else
            {
                if (isDraw && (currentShape != null))
                {
                    // z is forced to 0 so the copy stays in the board plane. For plants the offset
                    // keeps the grab point of a lifted shape; boosters follow the pointer exactly.
                    Vector3 newPosition = currentShape.isBooster ? GameController.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition) : GameController.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition) + offset;
                    newPosition = new Vector3(newPosition.x, newPosition.y, 0.0f);

                    if (isCreate)
                    {
                        Vector3 createPosition = GameController.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);
                        Vector3 newPositionMouse = new Vector3(createPosition.x, createPosition.y, 0.0f);

                        currentShape.transform.position = newPositionMouse;

                        isCreate = false;
                    }

                    currentShape.transform.position = newPosition;

                    // A zero direction makes this a point test at the shape's first block, finding
                    // the collider under that point. Only cells with enabled colliders, on the
                    // active unlocked board, can be hit.
                    RaycastHit2D hit = Physics2D.Raycast(currentShape.firstBlock.block.transform.position, Vector2.zero, 1.0f);

                    if (hit.collider != null)
                    {
                        if (hittingBlock == null || hit.collider.transform != hittingBlock)
                        {
                            hittingBlock = hit.collider.transform;
                            CanPlaceShape(hit.collider.transform);
                        }
                    }
                    else
                    {
                        // Over no cell the highlight is dropped. Boosters and plants use different
                        // reset calls on the cells.
                        if (currentShape.isBooster)
                        {
                            StopHighlighting(false);
                        }
                        else
                        {
                            StopHighlighting(true);
                        }
                    }
                }
            }
        }

        // Handles the press frame, for mouse or first touch. It decides whether the timer may run
        // and whether a finished hold creates or lifts. Nothing pressed ends Update for this
        // frame.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            if (currentShapeInfo == null && currentBlock == null) return;
            if (currentShapeInfo != null)
            {
                isBlock = false;
                // A card below its maximum starts the hold, and isBlockDown false makes the hold
                // create a new copy. A full card only clears isDoubleVibration, so the held branch
                // buzzes once for it.
                if (!currentShapeInfo.isBooster)
                {
                    if (currentShapeInfo.ShapeBlockInfo.CurrentSaplingCount < currentShapeInfo.ShapeBlockInfo.MaxSaplingCount)
                    {
                        IsTapDown = true;
                        isBlockDown = false;
                    }
                    else
                    {
                        isDoubleVibration = false;
                    }
                }
                else
                {
                    if (currentShapeInfo.BoosterBlockInfo.CurrentBoosterCount < currentShapeInfo.BoosterBlockInfo.MaxBoosterCount)
                    {
                        IsTapDown = true;
                        isBlockDown = false;
                    }
                    else if (currentShapeInfo.BoosterBlockInfo.CurrentBoosterCount >= currentShapeInfo.BoosterBlockInfo.MaxBoosterCount)
                    {
                        isDoubleVibration = false;
                    }
                }
            }
            else if (currentBlock != null)
            {
                tempBlock = currentBlock;
                // A plant cell starts the hold only if some stored placement on this board lists
                // the cell, compared by reference.
                if (tempBlock.blockID > -1 && !tempBlock.IsBooster)
                {
                    blockIndex = -1;
                    blockIndex = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.FindIndex(info => info.BlockMatrixList.FindIndex(ind => ind == tempBlock) != -1);
                    if (blockIndex != -1)
                    {
                        IsTapDown = true;
                        isBlockDown = true;
                    }
                }

                // A booster cell always starts the hold and marks the press for rotation. If no
                // placement lists the cell, blockIndex is -1, and the lift in the held branch does
                // not run.
                if (tempBlock.IsBooster)
                {
                    blockIndex = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.FindIndex(info => info.BlockMatrixList.FindIndex(ind => ind == tempBlock) != -1);
                    IsTapDown = true;
                    isBlockDown = true;
                    isRoateBlock = true;
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A release counts only when a card, cell, hit object or dragged copy is involved, so
            // a release over empty space changes nothing.
            if (currentBlock != null || clickedObject != null || currentShapeInfo != null || currentShape != null)
            {
                // Both run before the state below is cleared, because they read tempBlock, the
                // start and draw positions, isBlockDown, clickedObject and currentShape. Rotation
                // happens only when no copy was dragged.
                DamageGarbage();
                RotateShapeObject();

                isDoubleVibration = false;

                // Releasing over a plant cell speeds up the placement that holds a cell with the
                // same row and column. It sets IsTap, raises the Spine timeScale on every cell of
                // that placement and starts the 0.5 s reset. The search stops at the first match.
                if (currentBlock != null && !currentBlock.IsBooster && !currentBlock.IsGarbage)
                {
                    for (int i = 0; i < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count; i++)
                    {
                        if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList.Count > 0)
                        {
                            int idx = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList.FindIndex(info => info.rowID == currentBlock.rowID && info.columnID == currentBlock.columnID);
                            if (idx >= 0)
                            {
                                speedInex = i;
                                i = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count;
                                TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[speedInex].IsTap = true;
                                for (int j = 0; j < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[speedInex].BlockMatrixList.Count; j++)
                                {
                                    if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[speedInex].BlockMatrixList[j].ShapeAnimationObject != null && TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[speedInex].BlockMatrixList[j].ShapeAnimationObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>() != null)
                                    {
                                        TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[speedInex].BlockMatrixList[j].ShapeAnimationObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().timeScale = BoostSpeedSkeletonAnimationScale;
                                    }
                                }

                                PlayerData.Instance.Vibration();

                                // A repeated tap on the same plant cancels the pending reset, so
                                // the new 0.5 s boost is not cut short by the earlier one. The
                                // plant is compared as an entry, as a removal shifts the indexes.
                                if (prevShape == TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[speedInex] && CurrentGameBoardId == prevGameBoardIndex)
                                {
                                    if (stopSpeedCoroutine != null)
                                        StopCoroutine(stopSpeedCoroutine);
                                }
                                stopSpeedCoroutine = StartCoroutine(cr_stopSpeed(CurrentGameBoardId, speedInex));

                                prevGameBoardIndex = CurrentGameBoardId;
                                prevShape = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[speedInex];
                            }
                        }
                    }
                    // Every release on a plant cell at tutorial step 3 stores the next step and
                    // counts one tap. The fourth tap stops the tap hint, points the tutorial at
                    // the first card's level-up button and removes the Canvas component of the
                    // tutorial step object, followed by a forced canvas update.
                    if (Singleton<GamePlay>.Instance.TutorialStep == 3)
                    {
                        PlayerPrefs.SetInt("TutorialStep", Singleton<GamePlay>.Instance.TutorialStep + 1);
                        PlayerPrefs.Save();

                        tutorialTapBlock++;
                        if (tutorialTapBlock > 3)
                        {
                            ScreenTutorial.Instance.StopTap();
                            Vector3 target = BlockShapeSpawner.Instance.ShapeInfoPrefabList[0].LevelUpButton.gameObject.transform.position;

                            ScreenTutorial.Instance.TutorialSteps(target, BlockShapeSpawner.Instance.ShapeInfoPrefabList[0].LevelUpButton.gameObject.transform, 3);

                            if (ScreenTutorial.Instance.TutorialStep.GetComponent<Canvas>() != null)
                            {
                                Destroy(ScreenTutorial.Instance.TutorialStep.GetComponent<Canvas>());
                            }
                            Canvas.ForceUpdateCanvases();
                        }
                    }
                }

                // Press state is cleared here, so later code on this frame and the next press
                // start fresh.
                CurrentTime = DefaultTime;
                isDraw = false;
                IsTapDown = false;
                isBlockDown = false;

                // A dragged copy is now resolved in one of four ways. A valid spot with LastBlocks
                // moves a placement. A valid spot without LastBlocks adds a new one. No valid spot
                // with LastBlocks either returns it to the inventory when outside the board bounds
                // or puts it back on its old cells. A new copy dropped on no valid spot is simply
                // destroyed, and no counter was changed for it.
                if (currentShape != null)
                {
                    if (highlightingBlocks.Count > 0)
                    {
                        // Moves a lifted placement. The art goes onto the highlighted cells, which
                        // are stored as a new entry, but the old entry is still in the list and is
                        // compared first.
                        if (LastBlocks.Count > 0)
                        {
                            var tempShapeInformation = new TempShapeInforamtion();
                            tempShapeInformation.BlockMatrixList = new List<Block>();
                            tempShapeInformation.CurrentIndexForm = currentShape.CurrentIndexForms;

                            SetImageToPlacingBlocks();
                            tempShapeInformation.Shape = currentShape;

                            if (backBlockShape != null)
                            {
                                tempShapeInformation.BackBlockShape = backBlockShape;
                            }

                            for (int i = 0; i < highlightingBlocks.Count; i++)
                            {
                                Block blocksObject = highlightingBlocks[i];
                                blocksObject.isFilled = false;
                                tempShapeInformation.BlockMatrixList.Add(blocksObject);
                            }
                            // A stored placement with the same ShapeID and cell count that has the
                            // same cell at the same list position counts as the same spot. This
                            // happens when the shape is dropped back where it was lifted, since
                            // the lifted cells were marked unfilled and so pass CanPlaceShape.
                            bool minUniq = true;
                            int boosterEqualIndex = -1;
                            for (int i = 0; i < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count; i++)
                            {
                                if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.ShapeID == tempShapeInformation.Shape.ShapeID && TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList.Count == tempShapeInformation.BlockMatrixList.Count)
                                {
                                    for (int j = 0; j < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList.Count; j++)
                                    {
                                        if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList[j] == tempShapeInformation.BlockMatrixList[j])
                                        {
                                            minUniq = false;
                                            if (tempShapeInformation.Shape.isBooster)
                                            {
                                                boosterEqualIndex = i;
                                            }
                                        }
                                    }
                                }
                            }

                            if (minUniq)
                            {
                                // The stored entry points at the spawner's ShapeInfo, because the
                                // dragged copy is destroyed at the end of the release.
                                // RewriteSaveSetShape then removes the old entry that matches
                                // LastBlocks, and the new one stays last.
                                int findIndexShape = BlockShapeSpawner.Instance.ShapeInfoList.FindIndex(info => info.ShapeID == currentShape.ShapeID);
                                if (findIndexShape != -1)
                                {
                                    tempShapeInformation.Shape = BlockShapeSpawner.Instance.ShapeInfoList[findIndexShape];
                                }

                                TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Add(tempShapeInformation);
                                RewriteSaveSetShape();
                                UpdateGamePlayMathematics();

                                if (tempShapeInformation.Shape.isBooster)
                                {
                                    // After the old entry is removed the new one is still the last
                                    // item, so Count - 1 is its index for applying the booster.
                                    int lastBoosterIndex = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count - 1;
                                    GamePlayMathematics.Instance.BoostersUse(CurrentGameBoardId, lastBoosterIndex, tempShapeInformation.Shape.BoosterType);
                                }
                            }
                            else
                            {
                                // Same spot: the old entry is kept. A booster's effect, cancelled
                                // when it was lifted, is applied again at the matched index. A
                                // plant's entry gets the new back figure, since its old one was
                                // destroyed on lifting.
                                if (tempShapeInformation.Shape.isBooster && boosterEqualIndex != -1)
                                {
                                    GamePlayMathematics.Instance.BoostersUse(CurrentGameBoardId, boosterEqualIndex, tempShapeInformation.Shape.BoosterType);
                                    tempShapeInformation.Shape.BoosterBlockInfo.IsPosted = true;
                                }
                                if (!tempShapeInformation.Shape.isBooster)
                                {
                                    TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[blockIndex].BackBlockShape = backBlockShape;
                                }
                            }

                            // Lifting cleared isFilled on the old cells and the loop above cleared
                            // it on the new ones. Marking every stored cell here leaves the
                            // board's filled state matching the stored placements.
                            for (int i = 0; i < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count; i++)
                            {
                                for (int j = 0; j < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList.Count; j++)
                                {
                                    TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList[j].isFilled = true;
                                }
                            }
                            UpdateGamePlayMathematics();
                        }
                        else
                        {
                            var tempShapeInformation = new TempShapeInforamtion();
                            tempShapeInformation.BlockMatrixList = new List<Block>();

                            SetImageToPlacingBlocks();
                            tempShapeInformation.Shape = currentShape;

                            if (backBlockShape != null)
                            {
                                tempShapeInformation.BackBlockShape = backBlockShape;
                            }

                            for (int i = 0; i < highlightingBlocks.Count; i++)
                            {
                                Block blocksObject = new Block();
                                blocksObject = highlightingBlocks[i];
                                tempShapeInformation.BlockMatrixList.Add(blocksObject);
                            }
                            // Swapped for the spawner's ShapeInfo, because the dragged copy is
                            // destroyed further down this release.
                            int itemIndex = BlockShapeSpawner.Instance.ShapeInfoList.FindIndex(info => info.ShapeID == currentShape.ShapeID);
                            if (itemIndex != -1)
                            {
                                tempShapeInformation.Shape = BlockShapeSpawner.Instance.ShapeInfoList[itemIndex];
                            }

                            tempShapeInformation.CurrentIndexForm = currentShape.CurrentIndexForms;
                            tempShapeInformation.SpeedRipeningTime = 1f;
                            TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Add(tempShapeInformation);

                            if (!tempShapeInformation.Shape.isBooster)
                            {
                                // The sapling count rises only after a successful drop. This is
                                // why a copy dropped nowhere needs no undo.
                                ShapeBlockSpawn shapeBlockSpawn = BlockShapeSpawner.Instance.GetShapeInfo(tempShapeInformation.Shape.ShapeBlockInfo.BlockID);
                                if (shapeBlockSpawn != null)
                                {
                                    shapeBlockSpawn.CurrentSaplingCount++;
                                }

                                ObserverPattern.instance.ShapeInfoUpdateInformationAction?.Invoke();
                            }

                            UpdateGamePlayMathematics();

                            // A placed booster raises its count, is marked posted and applied at
                            // the last index, which is the entry just added.
                            if (tempShapeInformation.Shape.isBooster)
                            {
                                BoosterInfo boosterInfo = BlockShapeSpawner.Instance.GetBoosterInfo(tempShapeInformation.Shape.BoosterBlockInfo.BlockID);
                                if (boosterInfo != null)
                                {
                                    boosterInfo.CurrentBoosterCount++;
                                    boosterInfo.IsPosted = true;

                                    int lastBoosterIndex = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count - 1;
                                    GamePlayMathematics.Instance.BoostersUse(CurrentGameBoardId, lastBoosterIndex, boosterInfo.BoosterType);
                                    ObserverPattern.instance.OnUpdateBoosterInformationAction?.Invoke();
                                }
                            }

                            // During the tutorial, step 2 moves the hint to cell 11 of board 0,
                            // and step 6 points from that cell to the first card's spawn point.
                            if (PlayerData.Instance.IsTutorial)
                            {
                                if (Singleton<GamePlay>.Instance.TutorialStep == 2)
                                {
                                    ScreenTutorial.Instance.StopMove();
                                    Vector3 target = GameBoardList[0].GetAllBlockList[11].gameObject.transform.position;
                                    ScreenTutorial.Instance.TutorialSteps(target, GameBoardList[0].gameObject.transform, 2);
                                }
                                else if (Singleton<GamePlay>.Instance.TutorialStep == 6)
                                {
                                    ScreenTutorial.Instance.TutorialSteps(Singleton<GamePlay>.Instance.GameBoardList[0].GetAllBlockList[11].transform, BlockShapeSpawner.Instance.ShapeInfoPrefabList[0].ShapeSpawn, ScreenTutorial.Instance.gameObject.transform, 6);
                                }

                            }
                        }
                    }
                    else if (LastBlocks.Count > 0)
                    {
                        // Releasing a lifted placement outside the board's screen bounds deletes
                        // it and gives it back to the inventory by lowering the spawner's sapling
                        // or booster count. A booster also loses its posted flag.
                        if ((Input.mousePosition.x < minXPosition || Input.mousePosition.x > maxXPosition || Input.mousePosition.y < minYPosition || Input.mousePosition.y > maxYPosition))
                        {
                            RewriteSaveSetShape();
                            int itemIndex = BlockShapeSpawner.Instance.ShapeInfoList.FindIndex(info => info.ShapeID == currentShape.ShapeID);
                            if (itemIndex != -1)
                            {
                                if (!BlockShapeSpawner.Instance.ShapeInfoList[itemIndex].isBooster)
                                {
                                    BlockShapeSpawner.Instance.ShapeInfoList[itemIndex].ShapeBlockInfo.CurrentSaplingCount--;

                                    ObserverPattern.instance.ShapeInfoUpdateInformationAction?.Invoke();
                                }
                                else
                                {
                                    BlockShapeSpawner.Instance.ShapeInfoList[itemIndex].BoosterBlockInfo.CurrentBoosterCount--;
                                    BlockShapeSpawner.Instance.ShapeInfoList[itemIndex].BoosterBlockInfo.IsPosted = false;

                                    ObserverPattern.instance.OnUpdateBoosterInformationAction?.Invoke();
                                }
                            }
                            if (PlayerData.Instance.IsTutorial)
                            {
                                if (Singleton<GamePlay>.Instance.TutorialStep == 7)
                                {
                                    ScreenTutorial.Instance.StopTutorialMove();
                                    Toolbar.Instance.ButtonsInteractable(true);
                                }
                            }

                            UpdateGamePlayMathematics();
                        }
                        else
                        {
                            // With highlightingBlocks empty, this draws the shape back on the
                            // LastBlocks cells.
                            SetImageToPlacingBlocks();
                            // A release inside the bounds but on no valid cell puts the lifted
                            // shape back on its old cells, and a booster's effect, cancelled on
                            // lifting, is applied again.
                            TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[blockIndex].BackBlockShape = backBlockShape;
                            if (currentShape.isBooster)
                                GamePlayMathematics.Instance.BoostersUse(CurrentGameBoardId, blockIndex, currentShape.BoosterType);
                        }
                    }
                    // Every drop of a dragged copy is saved, whatever the outcome.
                    gameBoardGenerator.SaveGame();
                }

                clickedObject = null;
                currentShape = null;
                currentShapeInfo = null;
                currentBlock = null;
                IsTapDown = false;

                speedInex = -1;

                // Scrolls come back after the drag. The board scroll stays off while the tutorial
                // runs.
                BlockShapeSpawner.Instance.Scroll.enabled = true;
                BlockShapeSpawner.Instance.GetBoosterScrollRect.enabled = true;
                if (!PlayerData.Instance.IsTutorial)
                    gameBoardGenerator.GetScrollRect.enabled = true;

                // The floating copy is destroyed on every release. Stored entries point at spawner
                // ShapeInfos, never at this copy.
                if (BlockShapeSpawner.Instance.CreatedLastShapeInfo != null)
                {
                    Destroy(BlockShapeSpawner.Instance.CreatedLastShapeInfo.gameObject);
                }

                BlockShapeSpawner.Instance.CreatedLastShapeInfo = null;
                highlightingBlocks?.Clear();
                LastBlocks?.Clear();
            }
        }
    }
    #endregion

    #region new update

    /// <summary>
    /// Ends a tap speed boost after 0.5 s by clearing IsTap and setting the Spine timeScale back to
    /// 1 on every cell of that placement. The entry is captured before the wait so it can be found
    /// again afterwards.
    /// </summary>
    IEnumerator cr_stopSpeed(int gameBoardId, int shapeIndex)
    {
        TempShapeInforamtion tappedShape = TempGameBoardInfoList[gameBoardId].SaveSetShapeList[shapeIndex];
        yield return new WaitForSeconds(0.5f);

        // The entry is found again after the wait, as a move or removal shifts the indexes. A
        // placement removed or moved meanwhile is left alone.
        shapeIndex = TempGameBoardInfoList[gameBoardId].SaveSetShapeList.IndexOf(tappedShape);
        if (shapeIndex == -1) yield break;
        TempGameBoardInfoList[gameBoardId].SaveSetShapeList[shapeIndex].IsTap = false;
        for (int j = 0; j < TempGameBoardInfoList[gameBoardId].SaveSetShapeList[shapeIndex].BlockMatrixList.Count; j++)
        {
            if (TempGameBoardInfoList[gameBoardId].SaveSetShapeList[shapeIndex].BlockMatrixList[j].ShapeAnimationObject != null && TempGameBoardInfoList[gameBoardId].SaveSetShapeList[shapeIndex].BlockMatrixList[j].ShapeAnimationObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>() != null)
            {
                TempGameBoardInfoList[gameBoardId].SaveSetShapeList[shapeIndex].BlockMatrixList[j].ShapeAnimationObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().timeScale = 1f;
            }
        }
    }

    /// <summary>
    /// Lifts a stored placement from the board so it can be dragged. Its cells go into LastBlocks
    /// and are emptied, a booster's effect is cancelled, and a floating copy is spawned. The old
    /// cells are also put into highlightingBlocks, so a release before the raycast sees a new cell
    /// drops the shape back where it was.
    /// </summary>
    void CreateShapeOfBlock()
    {
        LastBlocks.Clear();

        isField = true;

        int index = TempGameBoardInfoList.FindIndex(info => info.GameBoardId == CurrentGameBoardId);
        if (index == -1) Debug.LogError("Index not found");

        for (int i = 0; i < TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BlockMatrixList.Count; i++)
        {
            if (!TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].Shape.isBooster)
            {
                TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].IsTap = false;
            }

            LastBlocks.Add(TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BlockMatrixList[i]);
        }

        // A lifted booster is spawned and then placed exactly at the pointer in world space with z
        // 0. Its cells are emptied and made fully transparent.
        Vector3 newPosition = GameController.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);

        if (TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].Shape.isBooster)
        {
            CancleCurrentBoosterActive(index);

            BlockShapeSpawner.Instance.CreateShapeID(tempBlock.transform, new Vector3(newPosition.x, newPosition.y, 0.0f), TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].CurrentIndexForm, TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].Shape.BoosterType);

            Vector3 newPositionMouse = new Vector3(GameController.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition).x, GameController.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition).y, 0.0f);
            BlockShapeSpawner.Instance.CreatedLastShapeInfo.gameObject.transform.position = newPositionMouse;

            for (int i = 0; i < LastBlocks.Count; i++)
            {
                LastBlocks[i].blockID = -1;
                LastBlocks[i].IsBooster = false;
                LastBlocks[i].isFilled = false;
                var currentColor = LastBlocks[i].blockImage.color;
                currentColor.a = 0f;
                LastBlocks[i].blockImage.color = currentColor;
            }
        }
        else
        {
            // A lifted plant is spawned at the pressed cell, then moved so that cell of the shape
            // sits under the pointer. The shape's width over 3 is one cell. The shift is cellSize
            // times PosInPrefab.y to the left and cellSize times PosInPrefab.x upward. For
            // example, width 3 and PosInPrefab (1,2) move it 2 units left and 1 up.
            Vector3 gameObjectBlockPosition = currentBlock.gameObject.transform.position;
            var pointerWorldPosition = GameController.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);

            BlockShapeSpawner.Instance.CreateShapeID(tempBlock.transform, gameObjectBlockPosition, TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].Shape.ShapeID, TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].CurrentIndexForm);

            var shapeRect = BlockShapeSpawner.Instance.CreatedLastShapeInfo.gameObject.GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            shapeRect.GetWorldCorners(corners);
            var cellSize = (Mathf.Abs(corners[0].x - corners[2].x)) / 3;
            var pos = currentBlock.PosInPrefab;
            float x = cellSize * -pos.x;
            float y = cellSize * pos.y;
            shapeRect.transform.position -= new Vector3(y, x, 0);

            // Keeping this gap while dragging holds the grabbed cell under the finger.
            offset = shapeRect.transform.position - pointerWorldPosition;

            // The old back figure is destroyed. The release code gives the placement a new one.
            if (TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BackBlockShape != null)
            {
                Destroy(TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BackBlockShape);
            }

            for (int i = 0; i < LastBlocks.Count; i++)
            {
                LastBlocks[i].blockID = -1;
                LastBlocks[i].IsBooster = false;
                LastBlocks[i].isFilled = false;
            }
        }
        currentShape = BlockShapeSpawner.Instance.CreatedLastShapeInfo;
        // The copy takes the stored shape's blockImage.
        currentShape.blockImage = TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].Shape.blockImage;

        isBlock = true;

        PlayerData.Instance.Vibration();

        // Filled with the lifted cells so an immediate release counts as a valid drop on the same
        // spot. Their animation objects are destroyed because SetImageToPlacingBlocks makes new
        // ones on drop.
        for (int i = 0; i < TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BlockMatrixList.Count; i++)
        {
            Block blocksObject = TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BlockMatrixList[i];
            highlightingBlocks.Add(blocksObject);
        }

        for (int i = 0; i < highlightingBlocks.Count; i++)
        {
            if (highlightingBlocks[i].ShapeAnimationObject != null)
            {
                Destroy(highlightingBlocks[i].ShapeAnimationObject);
            }
            highlightingBlocks[i].ShapeAnimationObject = null;
        }
        isDraw = true;
    }

    /// <summary>
    /// Undoes a booster's effect on each cell in its BoosterBlock list. Sprayers reset
    /// SpeedProgress to 1 and gnomes reset BoosterDoubleIncome to 1. Scarecrow calls
    /// ChangeTime(false, 2) once per listed cell. Each cell's used-booster sprite is updated, then
    /// the booster is marked not posted and the list is emptied.
    /// </summary>
    private void CancleCurrentBoosterActive(int index)
    {
        if (TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].Shape.BoosterBlockInfo != null)
        {
            if (TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BoosterBlock != null)
            {
                if (TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BoosterBlock.Count > 0)
                {
                    for (int j = 0; j < TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BoosterBlock.Count; j++)
                    {
                        switch (TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].Shape.BoosterType)
                        {
                            case (BoosterTypeEnum.Sprayer):
                            case (BoosterTypeEnum.RareSprayer):
                                TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BoosterBlock[j].SpeedProgress = 1f;
                                break;
                            case (BoosterTypeEnum.GardenGnome):
                            case (BoosterTypeEnum.RareGardenGnome):
                                TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BoosterBlock[j].BoosterDoubleIncome = 1;
                                break;
                            case (BoosterTypeEnum.Scarecrow):
                                CockRoachManager.Instance.ChangeTime(false, 2);
                                break;
                        }
                        ChangeSpritesBoosterUsed(index, blockIndex, j);
                    }
                }
            }
            TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].Shape.BoosterBlockInfo.IsPosted = false;
            if (TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BoosterBlock != null)
            {
                TempGameBoardInfoList[index].SaveSetShapeList[blockIndex].BoosterBlock.Clear();
            }
        }
    }
    /// <summary>
    /// On release, a tap on a card with rotation allowed and no drag turns the card's shape to its
    /// next form. A release on a placed booster cell rotates that booster instead. The 0.2 pixel
    /// window on both axes tells a tap from a drag.
    /// </summary>
    private void RotateShapeObject()
    {
        if (isBlockDown == false)
        {
            if ((StartPosition.x - DrawPosition.x > -0.2f && StartPosition.x - DrawPosition.x < 0.2f &&
            StartPosition.y - DrawPosition.y > -0.2f && StartPosition.y - DrawPosition.y < 0.2f)
                && PlayerData.Instance.IsAllowShapeRotate
                && clickedObject != null
                && currentShape == null
            )
            {
                ShapeInfo shapeInfo = currentShapeInfo;
                if (shapeInfo != null)
                {
                    shapeInfo.ChangeBlockRotation(false);
                    if (!isDoubleVibration)
                        PlayerData.Instance.Vibration();
                }
            }
        }
        else
        {
            if (isRoateBlock && clickedObject != null && currentShape == null)
            {
                RotateBoosterBlockObject();
            }
        }
    }

    /// <summary>
    /// Removes every entry of this booster's type from a cell's used-booster list by building a
    /// filtered copy. If nothing is left, the cell's back image is made transparent. For example,
    /// [Sprayer, GardenGnome] without Sprayer leaves [GardenGnome], so the image stays.
    /// </summary>
    private void ChangeSpritesBoosterUsed(int gameBoard, int saveIndex, int cellIndex)
    {
        if (TempGameBoardInfoList[gameBoard].SaveSetShapeList[saveIndex].BoosterBlock[cellIndex].BoosterUsedList != null && TempGameBoardInfoList[gameBoard].SaveSetShapeList[saveIndex].BoosterBlock[cellIndex].BoosterUsedList.Count > 0)
        {
            List<BoosterTypeEnum> copyBoosterList = new List<BoosterTypeEnum>();
            var boosterList = TempGameBoardInfoList[gameBoard].SaveSetShapeList[saveIndex].BoosterBlock[cellIndex].BoosterUsedList;
            for (int k = 0; k < boosterList.Count; k++)
            {
                if (boosterList[k] != TempGameBoardInfoList[gameBoard].SaveSetShapeList[saveIndex].Shape.BoosterType)
                {
                    copyBoosterList.Add(boosterList[k]);
                }
            }
            boosterList = copyBoosterList;
            TempGameBoardInfoList[gameBoard].SaveSetShapeList[saveIndex].BoosterBlock[cellIndex].BoosterUsedList = boosterList;

            if (boosterList.Count <= 0)
            {
                TempGameBoardInfoList[gameBoard].SaveSetShapeList[saveIndex].BoosterBlock[cellIndex].BackCellImage.color = new Color(1, 1, 1, 0);
            }
        }
    }

    /// <summary>
    /// Rotates a placed booster in place. It finds the placement holding the pressed cell, steps
    /// its form index, turns the spawner's matching ShapeInfo to that form, clears the sprayer or
    /// gnome effects from the affected cells, applies the booster again for the new form and saves.
    /// </summary>
    private void RotateBoosterBlockObject()
    {
        if (currentBlock != null && currentShape == null)
        {
            Block checkBlock = currentBlock;

            if (checkBlock != null && checkBlock.IsBooster)
            {
                for (int i = 0; i < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count; i++)
                {
                    TempShapeInforamtion tempShapeInformation = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i];

                    // A booster placement is matched by its cells, so the tapped placement is the
                    // one rotated, also when the board holds others of its type.
                    if (tempShapeInformation.Shape.isBooster && tempShapeInformation.BlockMatrixList.Contains(checkBlock))
                    {
                        // The placement's own form index steps forward and wraps to 0 after the
                        // last form. For example, with 4 forms, index 3 becomes 0.
                        tempShapeInformation.Shape.CurrentIndexForms = tempShapeInformation.CurrentIndexForm < tempShapeInformation.Shape.ShapeFormsList.Count - 1 ? tempShapeInformation.CurrentIndexForm + 1 : 0;

                        // The spawner's ShapeInfo is found by the cell's booster type, and the
                        // placement's stored form changes only when one is found.
                        int itemIndex = BlockShapeSpawner.Instance.ShapeInfoList.FindIndex(info => info.BoosterType == checkBlock.CurrentBoosterType);
                        if (itemIndex != -1)
                        {
                            BlockShapeSpawner.Instance.ShapeInfoList[itemIndex].ChangeBlockRotation(false, tempShapeInformation.Shape.CurrentIndexForms);
                            TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].CurrentIndexForm = tempShapeInformation.Shape.CurrentIndexForms;
                        }

                        PlayerData.Instance.Vibration();

                        if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType == BoosterTypeEnum.Sprayer || TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType == BoosterTypeEnum.RareSprayer)
                        {
                            if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock != null)
                            {
                                for (int j = 0; j < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock.Count; j++)
                                {
                                    TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock[j].SpeedProgress = 1f;
                                    ChangeSpritesBoosterUsed(CurrentGameBoardId, i, j);
                                }
                            }
                        }
                        if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType == BoosterTypeEnum.GardenGnome || TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType == BoosterTypeEnum.RareGardenGnome)
                        {
                            if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock != null)
                            {
                                for (int j = 0; j < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock.Count; j++)
                                {
                                    TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock[j].BoosterDoubleIncome = 1;
                                    ChangeSpritesBoosterUsed(CurrentGameBoardId, i, j);
                                }
                            }
                        }
                        if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock != null)
                        {
                            TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock.Clear();
                        }
                        GamePlayMathematics.Instance.BoostersUse(CurrentGameBoardId, i, TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType);
                        // Setting i to Count ends the loop after the tapped booster has been
                        // rotated and saved.
                        i = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count;
                        gameBoardGenerator.SaveGame();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a release on a garbage cell with blockID below 0. It buzzes on any release there,
    /// but deals damage only on a tap. Damage is the hoe's base, a critical roll sends it with the
    /// critical multiplier through RoundUp, and an active hoe boost triples the result. For
    /// example, base 40 with the boost and no critical hit deals 120.
    /// </summary>
    private void DamageGarbage()
    {
        if (tempBlock != null)
        {
            if (tempBlock.IsGarbage && tempBlock.blockID < 0)
            {
                PlayerData.Instance.Vibration();
                if ((StartPosition.x - DrawPosition.x > -0.2f && StartPosition.x - DrawPosition.x < 0.2f && StartPosition.y - DrawPosition.y > -0.2f && StartPosition.y - DrawPosition.y < 0.2f))
                {
                    Numerics.UnityBigInteger damage = new Numerics.UnityBigInteger(PlayerData.Instance.HoeBaseDamageInfo.CurrentBaseDamage);

                    // The roll is uniform over 0 to 100 and compared with the chance as a
                    // percentage. The chance is doubled when IsDoubleChanceCrit is set, so 15
                    // becomes 30, and any chance of 100 or more always crits.
                    float roll = UnityEngine.Random.Range(0.0f, 100.0f);

                    double criticalChance = PlayerData.Instance.HoeCriticalHitInfo.IsDoubleChanceCrit ? PlayerData.Instance.HoeCriticalHitInfo.CurrentChanceCriticalHit * 2 : PlayerData.Instance.HoeCriticalHitInfo.CurrentChanceCriticalHit;
                    bool IsCriticalHit = false;
                    if (roll <= criticalChance)
                    {
                        double multiCriticalHit = PlayerData.Instance.HoeMultiCriticalHitInfo.CurrentMultiCriticalHit;

                        string newDamage = PlayerData.Instance.RoundUp(damage.ToString, multiCriticalHit);
                        damage = new Numerics.UnityBigInteger(newDamage);

                        IsCriticalHit = true;
                    }

                    if (GamePlayUI.Instance.MotigaBoostActive)
                    {
                        damage *= 3;
                    }

                    tempBlock.GarbageObject.Damage(damage.ToString, IsCriticalHit);

                }
                gameBoardGenerator.SaveGame();
            }
            // Cleared on every release, so a later release cannot hit the same garbage again
            // without a new press.
            tempBlock = null;
        }
    }

    /// <summary>
    /// Hands the whole placement list to GamePlayMathematics. It is called after each placement
    /// change so its results follow the board.
    /// </summary>
    public void UpdateGamePlayMathematics()
    {
        GamePlayMathematics.Instance.SetSaveShape(TempGameBoardInfoList);
    }

    /// <summary>
    /// Handles the booster clear event. It undoes the effect on each affected cell and hides their
    /// back images. The booster's own cells are wiped: images hidden, id -1, flags off, animation
    /// destroyed at once. The booster is marked not posted and its count lowered, then the entry is
    /// removed and the game saved. Entries after saveIndex move down by one.
    /// </summary>
    private void ClearBooster(int boardIndex, int saveIndex)
    {
        var remainingShapes = new List<TempShapeInforamtion>();

        // A placement without BoosterBlockInfo, a plant, skips the clean-up and is only removed
        // from the list.
        if (TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].Shape.BoosterBlockInfo != null)
        {
            if (TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BoosterBlock.Count > 0)
            {
                for (int i = 0; i < TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BoosterBlock.Count; i++)
                {
                    switch (TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].Shape.BoosterType)
                    {
                        case (BoosterTypeEnum.Sprayer):
                        case (BoosterTypeEnum.RareSprayer):
                            TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BoosterBlock[i].SpeedProgress = 1f;
                            break;
                        case (BoosterTypeEnum.GardenGnome):
                        case (BoosterTypeEnum.RareGardenGnome):
                            TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BoosterBlock[i].BoosterDoubleIncome = 1;
                            break;
                        case (BoosterTypeEnum.Scarecrow):
                            CockRoachManager.Instance.ChangeTime(false, 2);
                            break;
                    }
                    TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BoosterBlock[i].BackCellImage.sprite = null;
                    TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BoosterBlock[i].BackCellImage.color = new Color(1, 1, 1, 0);
                }
            }

            for (int i = 0; i < TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList.Count; i++)
            {
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].BackCellImage.sprite = null;
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].BackCellImage.color = new Color(1, 1, 1, 0);
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].blockImage.sprite = null;
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].blockImage.color = new Color(1, 1, 1, 0);
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].blockID = -1;
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].IsBooster = false;
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].isFilled = false;
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].CurrentBoosterType = BoosterTypeEnum.None;
                DestroyImmediate(TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].ShapeAnimationObject);
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BlockMatrixList[i].ShapeAnimationObject = null;
            }

            TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].Shape.BoosterBlockInfo.IsPosted = false;
            TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].Shape.BoosterBlockInfo.CurrentBoosterCount--;
            if (TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BoosterBlock != null)
            {
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BoosterBlock.Clear();

            }
        }
        remainingShapes.Clear();
        for (int i = 0; i < TempGameBoardInfoList[boardIndex].SaveSetShapeList.Count; i++)
        {
            if (i != saveIndex)
            {
                remainingShapes.Add(TempGameBoardInfoList[boardIndex].SaveSetShapeList[i]);
            }
        }

        TempGameBoardInfoList[boardIndex].SaveSetShapeList = remainingShapes;
        GameBoardGenerator.Instance.SaveGame();
    }

    /// <summary>
    /// Removes the stored placement that a lift came from, found as the first entry with the
    /// current shape's ShapeID, as many cells as LastBlocks, and the same cell at some list
    /// position. A booster entry has its sprayer or gnome cell effects reset and a scarecrow calls
    /// ChangeTime(false, 2) once. When a match is found the list is rebuilt without it, and the
    /// game is saved.
    /// </summary>
    private void RewriteSaveSetShape()
    {
        List<TempShapeInforamtion> remainingShapes = new List<TempShapeInforamtion>();

        for (int i = 0; i < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count; i++)
        {
            bool isCheckToDelete = false;

            if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.ShapeID == currentShape.ShapeID && TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList.Count == LastBlocks.Count)
            {
                for (int j = 0; j < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList.Count; j++)
                {
                    if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList[j] == LastBlocks[j])
                    {
                        isCheckToDelete = true;
                        if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.isBooster && TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock != null)
                        {
                            if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType == BoosterTypeEnum.Sprayer || TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType == BoosterTypeEnum.RareSprayer)
                            {
                                TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterBlockInfo.IsPosted = true;
                                for (int k = 0; k < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock.Count; k++)
                                {
                                    TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock[k].SpeedProgress = 1f;
                                }
                            }
                            if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType == BoosterTypeEnum.GardenGnome || TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType == BoosterTypeEnum.RareGardenGnome)
                            {
                                TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterBlockInfo.IsPosted = true;
                                for (int k = 0; k < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock.Count; k++)
                                {
                                    TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BoosterBlock[k].BoosterDoubleIncome = 1;
                                }
                            }
                            if (TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].Shape.BoosterType == BoosterTypeEnum.Scarecrow)
                            {
                                CockRoachManager.Instance.ChangeTime(false, 2);
                            }
                        }
                        // Setting j to Count stops the comparison once one cell matches.
                        j = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[i].BlockMatrixList.Count;
                    }
                }
                if (isCheckToDelete)
                {
                    remainingShapes.Clear();
                    for (int j = 0; j < TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count; j++)
                    {
                        if (j != i)
                        {
                            remainingShapes.Add(TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList[j]);
                        }
                    }

                    // Setting i to Count stops the search at the first matching placement.
                    i = TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList.Count;
                }
            }
        }
        TempGameBoardInfoList[CurrentGameBoardId].SaveSetShapeList = remainingShapes;
        gameBoardGenerator.SaveGame();
    }

    #endregion
    #region update

    /// <summary>
    /// Tests whether the dragged shape fits with its first block on the hit cell and stores the
    /// covered cells in highlightingBlocks. Each shape block maps to row hitRow + rowID +
    /// startOffsetX and column hitColumn + columnID - startOffsetY. For example, hit (4,3), block
    /// (1,2), startOffsetX 0 and startOffsetY 1 give cell (5,4). A missing, filled or garbage cell
    /// fails the fit and empties the list. Update ignores the return value and reads the list.
    /// </summary>
    public bool CanPlaceShape(Transform currentHittingBlock)
    {
        Block blockScript = currentHittingBlock.GetComponent<Block>();
        int currentRowId = blockScript.rowID;
        int currentColumnId = blockScript.columnID;

        // The previous highlight is removed first, so a failed fit leaves no marked cells.
        if (currentShape.isBooster)
        {
            StopHighlighting(false);
        }
        else
        {
            StopHighlighting(true);
        }

        bool canPlaceShape = true;

        for (int i = 0; i < currentShape.ShapeBlocks.Count; i++)
        {
            ShapeBlock shapeBlock = currentShape.ShapeBlocks[i];

            int index = GetBlockList.FindIndex(o => o.rowID == currentRowId + (shapeBlock.rowID + currentShape.startOffsetX) && o.columnID == currentColumnId + (shapeBlock.columnID - currentShape.startOffsetY));
            if (index != -1)
            {
                Block block = GetBlockList[index];
                if (block.isFilled || block.IsGarbage)
                {
                    canPlaceShape = false;
                    highlightingBlocks.Clear();
                    break;
                }
                else
                {
                    if (!highlightingBlocks.Contains(block))
                    {
                        highlightingBlocks.Add(block);
                    }
                }
            }
            else
            {
                canPlaceShape = false;
                highlightingBlocks.Clear();
            }
        }

        if (canPlaceShape)
        {
            // Two shape blocks mapping to one cell would leave fewer distinct cells than blocks.
            // Such a fit is rejected, which also keeps entry i paired with ShapeBlocks[i].
            if (highlightingBlocks.Count < currentShape.ShapeBlocks.Count)
            {
                canPlaceShape = false;
                highlightingBlocks.Clear();
            }
        }
        else
        {
            highlightingBlocks.Clear();
        }

        return canPlaceShape;
    }

    void SetHighLightImage()
    {
        for (int i = 0; i < highlightingBlocks.Count; i++)
        {
            highlightingBlocks[i].SetHighlightImage(currentShape.blockImage, currentShape.ShapeBlockInfo.BlockColor);
        }
    }
    /// <summary>
    /// Resets the highlight visuals on non-garbage cells, the shape form when isShape is true and
    /// the booster form otherwise. It then forgets the hit cell so the next raycast is evaluated
    /// again, and empties the list.
    /// </summary>
    void StopHighlighting(bool isShape = false)
    {
        if (highlightingBlocks != null && highlightingBlocks.Count > 0)
        {
            for (int i = 0; i < highlightingBlocks.Count; i++)
            {
                if (!highlightingBlocks[i].IsGarbage)
                {
                    if (isShape)
                    {
                        highlightingBlocks[i].StopShapeHighlighting();
                    }
                    else
                    {
                        highlightingBlocks[i].StopHighlighting(currentShape.BoosterType);
                    }
                }
            }
        }
        hittingBlock = null;
        highlightingBlocks?.Clear();
    }

    /// <summary>
    /// Adds a back figure behind a plant when its current form has a BackBlockPrefab, and otherwise
    /// leaves the field null. The figure is put under the parent of the board's blocks parent as
    /// its last sibling, tinted with BackColor, centred on the cells and sized to cover them. The
    /// local variable shadows the field, which is set through this.
    /// </summary>
    private void CreateBackFigureObject(List<Block> blocks)
    {
        backBlockShape = null;
        if (currentShape.ShapeFormsList[currentShape.CurrentIndexForms].BackBlockPrefab != null)
        {
            GameObject backBlockShape = Instantiate(currentShape.ShapeFormsList[currentShape.CurrentIndexForms].BackBlockPrefab, GameBoardList[CurrentGameBoardId].GetBlocksParent.parent);
            backBlockShape.transform.SetAsLastSibling();
            Image backBlockShapeImage = backBlockShape.GetComponent<Image>();
            if (backBlockShapeImage != null)
            {
                backBlockShapeImage.color = currentShape.BackColor;
            }

            this.backBlockShape = backBlockShape;

            // The figure's own rotation is wrapped to plus or minus 180 degrees, so GetFigureSize
            // can check for 90 and -90.
            Rect figureSize = GetFigureSize(blocks, WrapAngle(backBlockShape.transform.rotation.eulerAngles));
            backBlockShape.transform.position = figureSize.position;
            backBlockShape.GetComponent<RectTransform>().sizeDelta = figureSize.size;

            Image image = backBlockShape.GetComponent<Image>();
            if (image != null)
            {
                image.color = currentShape.BackColor;
            }
        }
    }

    /// <summary>
    /// Puts placed art on the target cells: the highlighted cells after a valid drop, or LastBlocks
    /// when a lifted shape goes back. Cell i takes ShapeBlocks[i]'s PosInPrefab minus (1,1), so
    /// (2,1) becomes (1,0). Boosters get booster art, and on the LastBlocks path they are marked
    /// posted again. Plants also get a back figure.
    /// </summary>
    void SetImageToPlacingBlocks()
    {
        if (highlightingBlocks != null && highlightingBlocks.Count > 0)
        {
            for (int i = 0; i < highlightingBlocks.Count; i++)
            {
                if (currentShape.isBooster)
                {
                    Vector2Int newPos = currentShape.ShapeBlocks[i].block.GetComponent<BlockElement>().PosInPrefab - new Vector2Int(1, 1);
                    GameObject animationObject = Instantiate(currentShape.BoosterBlockInfo.BoosterAnimationObject, highlightingBlocks[i].blockImage.transform);
                    highlightingBlocks[i].SetBlockBoosterAnimationObject(currentShape.BackColor, currentShape.BackCellColor, currentShape.ShapeID, currentShape.BoosterType, newPos, animationObject, currentShape.BoosterUsedSprite);
                }
                else
                {
                    Vector2Int newPos = currentShape.ShapeBlocks[i].block.GetComponent<BlockElement>().PosInPrefab - new Vector2Int(1, 1);
                    GameObject animationObject = Instantiate(currentShape.ShapeBlockInfo.ShapeAnimationObject, highlightingBlocks[i].blockImage.transform);
                    highlightingBlocks[i].SetBlockAnimationObject(currentShape.ShapeBlockInfo.BlockColor, currentShape.ShapeID, currentShape.ShapeType, newPos, animationObject);
                }
            }

            if (!currentShape.isBooster)
            {
                CreateBackFigureObject(highlightingBlocks);
            }
        }
        else if (LastBlocks != null && LastBlocks.Count > 0)
        {
            for (int i = 0; i < LastBlocks.Count; i++)
            {
                if (currentShape.isBooster)
                {
                    Vector2Int newPos = currentShape.ShapeBlocks[i].block.GetComponent<BlockElement>().PosInPrefab - new Vector2Int(1, 1);
                    GameObject animationObject = Instantiate(currentShape.BoosterBlockInfo.BoosterAnimationObject, LastBlocks[i].blockImage.transform);
                    LastBlocks[i].SetBlockBoosterAnimationObject(currentShape.BackColor, currentShape.BackCellColor, currentShape.ShapeID, currentShape.BoosterType, newPos, animationObject, currentShape.BoosterUsedSprite);
                    currentShape.BoosterBlockInfo.IsPosted = true;
                }
                else
                {
                    Vector2Int newPos = currentShape.ShapeBlocks[i].block.GetComponent<BlockElement>().PosInPrefab - new Vector2Int(1, 1);
                    GameObject animationObject = Instantiate(currentShape.ShapeBlockInfo.ShapeAnimationObject, LastBlocks[i].blockImage.transform);
                    LastBlocks[i].SetBlockAnimationObject(currentShape.ShapeBlockInfo.BlockColor, currentShape.ShapeID, currentShape.ShapeType, newPos, animationObject);
                }
            }
            if (!currentShape.isBooster)
            {
                CreateBackFigureObject(LastBlocks);
            }
        }
    }

    /// <summary>
    /// Rebuilds the visuals of one saved placement on the given cells, with the cells' own
    /// PosInPrefab used unshifted. A plant's new back figure is stored in its entry. A booster's
    /// entry gets the shape, is marked active and is applied through BoostersUse. currentShape is
    /// null afterwards, so the drag code does not treat it as dragged.
    /// </summary>
    public void CreateAllShape(List<Block> lastBlocks, ShapeInfo shapeInfo, int boardIndex, int saveIndex)
    {
        currentShape = shapeInfo;
        if (lastBlocks != null && lastBlocks.Count > 0)
        {
            for (int i = 0; i < lastBlocks.Count; i++)
            {
                if (currentShape.isBooster)
                {
                    GameObject animationObject = Instantiate(currentShape.BoosterBlockInfo.BoosterAnimationObject, lastBlocks[i].blockImage.transform);
                    lastBlocks[i].SetBlockBoosterAnimationObject(currentShape.BackColor, currentShape.BackCellColor, currentShape.ShapeID, currentShape.BoosterType, lastBlocks[i].PosInPrefab, animationObject, currentShape.BoosterUsedSprite);
                    currentShape.BoosterBlockInfo.IsPosted = true;
                }
                else
                {
                    GameObject animationObject = Instantiate(currentShape.ShapeBlockInfo.ShapeAnimationObject, lastBlocks[i].blockImage.transform);
                    lastBlocks[i].SetBlockAnimationObject(currentShape.ShapeBlockInfo.BlockColor, currentShape.ShapeID, currentShape.ShapeType, lastBlocks[i].PosInPrefab, animationObject);
                }
            }

            if (!currentShape.isBooster)
            {
                CreateBackFigureObject(lastBlocks);
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].BackBlockShape = backBlockShape;
            }
            else
            {
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].Shape = currentShape;
                TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].Shape.BoosterBlockInfo.IsBoosterActive = true;
                GamePlayMathematics.Instance.BoostersUse(boardIndex, saveIndex, TempGameBoardInfoList[boardIndex].SaveSetShapeList[saveIndex].Shape.BoosterBlockInfo.BoosterType);
                currentShape = null;
            }
        }
        currentShape = null;
    }

    #endregion
    /// <summary>
    /// Returns a rect whose position is the world-space centre of all cell corners and whose size
    /// is the cells' bounding box in anchored units. That size is meaningful when all cells share
    /// one parent. Width and height are swapped for a rotation of plus or minus 90. For example,
    /// two 100 by 100 cells at anchored x 0 and 100 give size (200,100), and (100,200) when
    /// rotated. The list must not be empty.
    /// </summary>
    private Rect GetFigureSize(List<Block> blocks, Vector3 rotation)
    {
        Vector2? min = null;
        Vector2? max = null;
        Vector2? worldMin = null;
        Vector2? worldMax = null;

        Vector3 center = blocks[0].transform.position;

        for (int i = 0; i < blocks.Count; i++)
        {
            var corners = new Vector3[4];
            (blocks[i].transform as RectTransform)?.GetWorldCorners(corners);

            foreach (var corner in corners)
            {
                if (worldMin == null)
                    worldMin = corner;
                else
                    worldMin = new Vector2(Mathf.Min(worldMin.Value.x, corner.x), Mathf.Min(worldMin.Value.y, corner.y));
                if (worldMax == null)
                    worldMax = corner;
                else
                    worldMax = new Vector2(Mathf.Max(worldMax.Value.x, corner.x), Mathf.Max(worldMax.Value.y, corner.y));
            }

            var rect = blocks[i].transform as RectTransform;

            Vector3 topLeft = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y) - (rect.sizeDelta / 2);
            Vector3 bottomRight = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y) + (rect.sizeDelta / 2);

            if (min == null)
                min = topLeft;
            else
                min = new Vector2(Mathf.Min(min.Value.x, topLeft.x), Mathf.Min(min.Value.y, topLeft.y));

            if (max == null)
                max = bottomRight;
            else
                max = new Vector2(Mathf.Max(max.Value.x, bottomRight.x), Mathf.Max(max.Value.y, bottomRight.y));

            if (i > 0)
                center += blocks[i].transform.position;
        }
        center /= blocks.Count;
        center.z = 0;
        var size = max.Value - min.Value;

        if (Mathf.Approximately(rotation.z, 90) || Mathf.Approximately(rotation.z, -90))
            size = new Vector2(size.y, size.x);

        return new Rect((worldMin.Value + worldMax.Value) / 2, size);
    }
    /// <summary>
    /// Maps an angle to at most 180 by taking the remainder of 360 and moving values above 180 down
    /// by 360. Euler angles, which lie from 0 up to 360, end in the range above -180 up to 180: 270
    /// becomes -90 and 180 stays 180. The C# remainder keeps the sign, so -270 stays -270.
    /// </summary>
    public static float WrapAngle(float angle)
    {
        angle %= 360;
        if (angle > 180)
            return angle - 360;

        return angle;
    }

    /// <summary>
    /// Wraps each Euler component separately with the float overload.
    /// </summary>
    public static Vector3 WrapAngle(Vector3 rotation)
    {
        return new Vector3(
        WrapAngle(rotation.x),
        WrapAngle(rotation.y),
        WrapAngle(rotation.z));
    }

    /// <summary>
    /// Placements on one board. GameBoardId is the board this entry describes, and SaveSetShapeList
    /// holds one item per placed plant or booster.
    /// </summary>
    [Serializable]
    public class TempGameBoardInformation
    {
        public int GameBoardId;
        public List<TempShapeInforamtion> SaveSetShapeList = new List<TempShapeInforamtion>();

    }

    /// <summary>
    /// One placement on a board. Shape is the spawner's ShapeInfo. CurrentIndexForm is this
    /// placement's own form, apart from the shape's shared CurrentIndexForms. BlockMatrixList is
    /// its cells in ShapeBlocks order. BoosterBlock lists the cells a booster is affecting, which
    /// the undo code walks and then clears. IsTap is true during a tap speed boost.
    /// </summary>
    [Serializable]
    public class TempShapeInforamtion
    {
        public ShapeInfo Shape;
        public GameObject BackBlockShape;
        public int CurrentIndexForm;
        public float CurrentRipeningTime;
        public float SpeedRipeningTime;
        public bool IsBoosterActive;
        public List<Block> BlockMatrixList;
        public List<Block> BoosterBlock = new List<Block>();
        public bool IsBoosterSaveInfo, IsTap;

    }
}
