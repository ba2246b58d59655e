/*
 * One grid cell of the board: it keeps the cell's coordinates, its fill state and the shape or
 * booster over it, and drives three visuals, namely the back cell highlight, the block image and a
 * ripening progress bar. The placement methods mark the cell filled and attach the dragged
 * animation object, and ClearBlock animates the cell back to empty. ChangeProgressBar finds the
 * planted item in PlayerData.Instance.ShapeBlocks by blockID and scales the bar to it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Block : MonoBehaviour
{
    public int rowID;
    public int columnID;
    public bool isFilled;

    public bool IsGarbage;
    
    public bool IsBooster;
    
    public Image BackCellImage; // Изображение клетки, подложка
    public Image blockImage; // Изоборажения блока

    public GarbageObject GarbageObject;
    
    public ShapeTypeEnum CurrentShapeType;

    public BoosterTypeEnum CurrentBoosterType;

    [SerializeField]
    private BoxCollider2D boxCollider;
    /// <summary>
    /// -1 means no block: ClearBlock resets it to -1, and ChangeProgressBar uses this id to find
    /// the item's ripening entry.
    /// </summary>
    public int blockID = -1;
 
    public Vector2Int PosInPrefab; // Позиция блока в префабе
    public GameObject ShapeAnimationObject; // Анимация перетаскиваемого блока

    [Header("Прогресс созревания саженца")]
    [SerializeField]
    private GameObject backProgressBar;   
    [SerializeField]
    private Image progressBar;

    public float SpeedProgress = 1f; //Скорость прогресса созревания

    public int BoosterDoubleIncome = 1; //Буст двойния лута

    public List<BoosterTypeEnum> BoosterUsedList = new List<BoosterTypeEnum>(); // Использованные бусты на блоке

    /// <summary>
    /// The collider is fetched on first use and cached; if the object has none, the call does
    /// nothing instead of throwing.
    /// </summary>
    public void ChangeEnableCollider(bool enabled)
    {
        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider2D>();
        }

        if (boxCollider == null)
        {
            return;
        }

        boxCollider.enabled = enabled;
    }
    public BoxCollider2D GetBoxCollider => boxCollider;

    public void SetHighlightImage(Sprite sprite, Color backCellColor)
    {
        // Изменения подложки ячейки
        if (IsGarbage)
        {
            return;
        }

        // Garbage cells keep their look; for other cells only the back cell colour is applied
        // here.
        BackCellImage.color = backCellColor;
    }
    
    public void StopHighlighting(BoosterTypeEnum type)
    {
        // Отключение подложки, при удалении буста с текущего блока
        if (IsGarbage)
        {
            return;
        }
        CurrentShapeType = ShapeTypeEnum.None;
        CurrentBoosterType = BoosterTypeEnum.None;
        
        // Every occurrence of the given booster is dropped into a fresh list, so [A, B, A] with
        // type A leaves [B].
        if (BoosterUsedList.Count > 0)
        {
            var newList = new List<BoosterTypeEnum>();
            for (int i = 0; i < BoosterUsedList.Count; i++)
            {
                if (BoosterUsedList[i] != type)
                {
                    newList.Add(BoosterUsedList[i]);
                }
            }

            BoosterUsedList = newList;
        }

        // The back cell is cleared only once no booster is left, so removing one booster keeps
        // another booster's highlight.
        if (BoosterUsedList.Count <= 0)
        {
            BackCellImage.color = new Color(1, 1, 1, 0f);
            BackCellImage.sprite = null;
        }

        // The block image becomes transparent whether or not other boosters remain.
        blockImage.color = new Color(1, 1, 1, 0f);
    }

    public void StopShapeHighlighting()
    {
        // Приостановка подсветки блоков фигуры при их перетаскивании
        if (IsGarbage)
        {
            return;
        }
        // Unlike StopHighlighting, this leaves the back cell and the booster list untouched.
        CurrentShapeType = ShapeTypeEnum.None;
        CurrentBoosterType = BoosterTypeEnum.None;

        blockImage.color = new Color(1, 1, 1, 0f);
    }

    public void SetBlockAnimationObject(Color backCellColor, int _blockID, ShapeTypeEnum type, Vector2Int posInPrefab, GameObject animationObject)
    {
        // Установка данных для переносимого блока
        blockID = _blockID;
        isFilled = true;
        PosInPrefab = posInPrefab;
        CurrentShapeType = type;
        ShapeAnimationObject = animationObject;
    }

    public void SetBlockBoosterAnimationObject(Color backColor, Color backCellColor, int _blockID, BoosterTypeEnum type, Vector2Int posInPrefab, GameObject animationObject, Sprite backCellSprite)
    {
        // Установка данных для переносимого блока
        blockID = _blockID;
        isFilled = true;
        // Unlike SetBlockAnimationObject, this also flags IsBooster and paints the block image and
        // back cell at once.
        IsBooster = true;
        PosInPrefab = posInPrefab;
        CurrentBoosterType = type;
        blockImage.color = backColor;
        BackCellImage.sprite = backCellSprite;
        BackCellImage.color = backCellColor;
        ShapeAnimationObject = animationObject;
    }

    public void ClearBlock()
    {
        // Очистка блока
        GetComponent<Image>().color = new Color(1, 1, 1, 0f);
        // The block image shrinks to zero over 0.35 s and is then restored to full scale with no
        // sprite, ready for the next block.
        blockImage.transform.DOScale(Vector3.zero, 0.35f).OnComplete(() =>
        {
            blockImage.transform.localScale = Vector3.one;
            blockImage.sprite = null;
        });
        // The cell's own image, just made transparent, fades back in after a 0.3 s delay, ending
        // at 0.65 s, while the block image fades out over 0.3 s.
        transform.GetComponent<Image>().DOFade(1, 0.35f).SetDelay(0.3f);
        
        blockImage.DOFade(0, 0.3f);
        // Data fields reset at once, before the tweens finish, so the cell counts as empty right
        // away.
        blockID = -1;
        isFilled = false;
        CurrentShapeType = ShapeTypeEnum.None;
    }

    public void ChangeProgressBar(float progressValue)
    {
        //Визуал отображения созревания фрукта

        var shapeBlockIndex = PlayerData.Instance.ShapeBlocks.FindIndex(info => info.BlockID == blockID);

        // No ShapeBlocks entry has this block's id, so the bar is hidden and emptied.
        if (shapeBlockIndex == -1)
        {
            backProgressBar.SetActive(false);
            progressBar.fillAmount = 0;
            
        }else
        {
            // The fill is zeroed only when the bar is first shown, so each new display starts from
            // empty.
            if (backProgressBar.activeSelf == false)
            {
                backProgressBar.SetActive(true);
                progressBar.fillAmount = 0;
            }
        
            // Example: a progress of 30 with a ripening time of 60 gives a half-filled bar, and at
            // 60 or more the bar drops back to empty.
            progressBar.fillAmount = progressValue / PlayerData.Instance.ShapeBlocks[shapeBlockIndex].RipeningTime;

            if (progressValue >= PlayerData.Instance.ShapeBlocks[shapeBlockIndex].RipeningTime)
            {
                progressBar.fillAmount = 0;
            }
        }
    }
    
}
