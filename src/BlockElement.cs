/*
 * Marks one block of a sapling or booster shape with its place in the shape prefab's 3x3 grid.
 */
using UnityEngine;

public class BlockElement : MonoBehaviour
{
    /// <summary>
    /// Row (x) and column (y) of this block in the prefab grid, 0 to 2, the same numbers as in the
    /// block's "Block-ROW-COLUMN" name. Placement subtracts (1, 1) to get the offset from the
    /// centre block.
    /// </summary>
    public Vector2Int PosInPrefab; // Позиция блока в префабе
}
