/*
 * Holds grid sizing for the scene in one lazily created component, reached only through static
 * properties. The first GetInstance call spawns a GameObject carrying GridData, whose constructor
 * copies the initial 0.64 by 0.64 size into gridSize. Setting GridSize stores the value and raises
 * E_OnSetGridSize so listeners can react, while GridOffset is stored without any event.
 */
using UnityEngine;

public class GridData : MonoBehaviour
{
    //---------------------------Custom Events

    public delegate void D_OnSetGridSzie(Vector2 size);

    public static D_OnSetGridSzie E_OnSetGridSize;

    //---------------------------private and protected
    private Vector2 gridSize;
    private Vector2 initGridSize = new Vector2(0.64f, 0.64f);
    private Vector2 gridOffset = Vector2.zero;
    //---------------------------public

    //---------------------------property
    public static Vector2 InitGridSize
    {
        get { return GetInstance().initGridSize; }
    }

    public static Vector2 GridSize
    {
        get
        {
            return GetInstance().gridSize;
        }
        set
        {
            GetInstance().gridSize = value;
            if (E_OnSetGridSize != null)
            {
                E_OnSetGridSize(value);
            }
        }
    }

    public static Vector2 GridOffset
    {
        get
        {
            return GetInstance().gridOffset;
        }
        set
        {
            GetInstance().gridOffset = value;
        }
    }

    /// <summary>
    /// Ratio of current to initial cell width; a size of 1.28 gives 1.28 / 0.64 = 2.
    /// </summary>
    public static float GridScale
    {
        get
        {
            return GridSize.x / InitGridSize.x;
        }
    }
    //---------------------------override function
    public GridData()
    {
        Init();
    }

    public void Init()
    {
        gridSize = initGridSize;
    }

    static GridData instance;

    public static GridData GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("GridData").AddComponent<GridData>();
        }
        return instance;
    }
}
