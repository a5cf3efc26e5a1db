// A clickable tile (actionType 0, a map piece) or wall (actionType 1) in the level editor palette.
using UnityEngine;

public class EditorClicakble : MonoBehaviour
{
    /// <summary>
    /// 0 uses myMapPiece, 1 uses myWall; this class sets none of its fields.
    /// </summary>
    public int actionType;
    public int displayGroup;
    public MapPiece myMapPiece;
    public MapWall myWall;
    public bool isCurrent;
    public bool isSelected;
}
