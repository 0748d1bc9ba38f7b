/*
 * Lays out a rectangular grid of equal cells inside a box centred on this object, and snaps added
 * child objects into those cells in fill order. Setting Size or GridCellSize, or moving the
 * object, rebuilds the slot centres through CalculateGridSlots. AddElement then reparents each
 * object and places it at the next free slot, which GetGridCoordinates maps from the element's
 * index. Nothing is laid out until a non-default cell size is set.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GridPMGUI : MonoBehaviour
{

    public Vector2 Size 
    {
        // Only x and y of the box are exposed; its depth is always zero.
        get { return new Vector2 ( gridMaxBounds.size.x, gridMaxBounds.size.y ); }
        set 
        {
            // The box is re-centred on the current transform position, so a new size also picks up
            // any movement since the last Update.
            gridMaxBounds = new Bounds (
                transform.position,
                new Vector3 ( value.x, value.y,0f ) );

            CalculateGridSlots ();
        }
    }

    /// <summary>
    /// Элемент в сетку должен быть строго определённого размера
    /// </summary>
    public Bounds GridCellSize
    {
        get { return gridCellSize; }
        set 
        { 
            gridCellSize = value; 
            CalculateGridSlots ();
        }
    }
    /// <summary>
    /// Zero until a cell size has produced slots.
    /// </summary>
    public int GridCapacity
    { 
        get 
        {
            if (gridSlots != null) 
            {
                return gridSlots.Length;
            }
            return 0;
        }
    }
    public List<GameObject> Elements 
    {
        get { return boundElements; }
    }

    /// <summary>
    /// Margin сетки
    /// </summary>
    public Vector2 elementMargin;
    Vector3 [,] gridSlots;
    List<GameObject> boundElements = new List<GameObject>();
    public float depthElementOffset = -0.1f;

    Bounds gridMaxBounds = new Bounds( Vector3.zero, Vector3.zero);
    Bounds currentBounds;

    Vector3 lastPosition;
    Bounds gridCellSize;

    void Update ()
    {
        // Runs in edit mode too, so dragging the grid in the editor rebuilds the slots; the size
        // is kept and only the centre follows the transform.
        if (lastPosition != transform.position) 
        {
            lastPosition = transform.position;
            gridMaxBounds = new Bounds (
                transform.position,
                new Vector3 ( Size.x, Size.y,0f ) );

            CalculateGridSlots ();     
        }
    }

    void CalculateGridSlots ()
    {
        // With an all-default cell the pitch would come only from the margin, so layout waits
        // until a cell size is assigned.
        if (GridCellSize == default(Bounds)) 
        {
            return;
        }

        var elementLocalSize = CalculateCellSize ( elementMargin );

        //Считаем сколько элементов влезет в сетку
        int [] maxCount =
        {
            (int)(gridMaxBounds.size.x / elementLocalSize[0]),
            (int)(gridMaxBounds.size.y / elementLocalSize[1])
        };

        //Если отступ определён в %, то пытаемся скомпенсировать "не влезание" последних
        //При sizeCorrection == (0,0) ничего не меняется
        var sizeCorrection = new Vector2 (
                (gridMaxBounds.size [0] - maxCount[0] * elementLocalSize[0]) / maxCount[0],
                (gridMaxBounds.size [1] - maxCount[1] * elementLocalSize[1]) / maxCount[1]
            );
       
        // The leftover width and height are spread evenly into the margin, so the cells fill the
        // box exactly: a width of 10 with a cell of 3 and no margin fits 3 cells and leaves 1,
        // which adds 1/3 to each cell for a pitch of 3.33.
        elementLocalSize = CalculateCellSize( elementMargin + sizeCorrection );

        //Находим начальную точку для того чтобы сетка выравнивалась по ширине // по высоте ?
        var gridStartAt = new Vector3 (
                gridMaxBounds.min.x + elementLocalSize[0] / 2f,
                gridMaxBounds.max.y - elementLocalSize[1] / 2f,
                gridMaxBounds.center.z + depthElementOffset
            );

        // The first index is the column and the second the row; slot centres run from the top-left
        // corner rightwards, then downwards, and sit depthElementOffset away from the box centre
        // on z.
        gridSlots = new Vector3 [maxCount [0], maxCount [1]];
        //Заполним слоты начальными значениями
        for (int yLine = 0; yLine < gridSlots.GetLength(1); yLine++) 
        {
            for (int xRow = 0; xRow < gridSlots.GetLength(0); xRow++) 
            {
                gridSlots [xRow, yLine] = gridStartAt + new Vector3 (
                        elementLocalSize[0] * xRow,
                        -elementLocalSize[1] * yLine
                    );
            }
        }
    }
    
    float[] CalculateCellSize (Vector2 margin)
    {
        return new float[]
        {
            GridCellSize.size.x + margin.x,
            GridCellSize.size.y + margin.y
        };
    }

    /// <summary>
    /// Returns false without changes once every slot holds an element. The object must carry a
    /// BoundsObjectPMGUI, whose TransformOffset shifts it from the slot centre; it is placed once
    /// here, and CalculateGridSlots does not move it afterwards.
    /// </summary>
    public bool AddElement(GameObject boundsObject ) 
    {
        //Если место есть
        if (GridCapacity > boundElements.Count) 
        {
            boundElements.Add ( boundsObject );
            //Назначаем grid - родителем объекта
            boundsObject.transform.parent = transform;

            //Позиционируем объект
            var coors = GetGridCoordinates ( boundElements.Count - 1 ); 
            boundsObject.transform.position = gridSlots [coors[0], coors [1]] + boundsObject.GetComponent<BoundsObjectPMGUI>().TransformOffset;

            return true;
        }
        // Returns false when the grid is full and the element was not added.
        return false;
    }
    /// <summary>
    /// Indexer
    /// </summary>
    int [] GetGridCoordinates ( int elementId ) 
    {
        // Fills rows left to right: with 3 columns, index 4 gives row 1 and column 1.
        int yLine = elementId / gridSlots.GetLength ( 0 );
        int xRow = elementId - yLine * gridSlots.GetLength ( 0 );

        return new int [] { xRow, yLine };
    }
}
