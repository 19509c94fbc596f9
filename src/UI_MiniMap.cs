/*
 * Minimap that draws the world camera's view as a rectangle over a level overview and moves that
 * camera when the map is clicked or dragged. Update recomputes the rectangle only when the world
 * camera's size or position changes, scaling it by the ratio of the two cameras' visible world
 * sizes. The pointer handlers convert the pointer into root canvas coordinates. SetWorldPos then
 * turns the offset from the map's centre into a camera position, going through EditorControl when
 * the world camera has one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_MiniMap : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    public Camera WorldCamera;

    public Camera UICamera;

    public Camera LevelCamera;

    public Image displayRangeImage;

    private Vector2 pos;

    private Vector2 clickPos;

    private Vector2 size;

    private Vector2 scale;

    private Vector2 levelSize;

    private Vector2 worldSize;

    private EditorControl ec;


    private Vector2 lastWorldCameraPos;

    private float lastWorldCameraOrthographicSize;

    // Use this for initialization
    void Start()
    {
        size = GetComponent<RectTransform>().rect.size;

        displayRangeImage.rectTransform.sizeDelta = Vector2.zero;

        ec = WorldCamera.GetComponent<EditorControl>();
    }

    // Update is called once per frame
    void Update()
    {
        if (lastWorldCameraOrthographicSize != WorldCamera.orthographicSize || lastWorldCameraPos != (Vector2)WorldCamera.transform.position)
        {
            lastWorldCameraOrthographicSize = WorldCamera.orthographicSize;
            lastWorldCameraPos = WorldCamera.transform.position;

            worldSize = Tool.CameraOrthographicSizeToWorldSize(WorldCamera);

            levelSize = Tool.CameraOrthographicSizeToWorldSize(LevelCamera);

            // Share of the level view that the world view covers. For example, a world width of 10
            // over a level width of 40 gives 0.25, so the rectangle is a quarter of the map's
            // width.
            scale = new Vector2(worldSize.x / levelSize.x, worldSize.y / levelSize.y);





            // The camera's offset from the level camera, divided by the level size, gives a
            // fraction that is scaled into map units for the anchored position.
            Vector2 withOutLevelPos = (Vector2)(WorldCamera.transform.position - LevelCamera.transform.position);

            Vector2 pixelPos = new Vector2(withOutLevelPos.x / levelSize.x, withOutLevelPos.y / levelSize.y);

            displayRangeImage.rectTransform.sizeDelta = new Vector2(scale.x * size.x, scale.y * size.y);

            displayRangeImage.rectTransform.anchoredPosition = new Vector2(pixelPos.x * size.x, pixelPos.y * size.y);
        }



    }

    void SetWorldPos()
    {
        // The offset from the map centre over half the map size, then halved, gives about
        // -0.5..0.5, and the result is clamped to that range. Example: 50 units right of centre on
        // a 200-wide map gives 50/100*0.5 = 0.25, so the camera sits a quarter of the level width
        // right of the level camera.
        scale = new Vector2((clickPos.x - pos.x) / (size.x * 0.5f), (clickPos.y - pos.y) / (size.y * 0.5f)) * 0.5f;

        if (scale.x < -0.5f)
        {
            scale.x = -0.5f;
        }
        else if (scale.x > 0.5f)
        {
            scale.x = 0.5f;
        }

        if (scale.y < -0.5f)
        {
            scale.y = -0.5f;
        }
        else if (scale.y > 0.5f)
        {
            scale.y = 0.5f;
        }

        levelSize = Tool.CameraOrthographicSizeToWorldSize(LevelCamera);
        if (ec)
        {
            ec.SetCameraPos(LevelCamera.transform.position + new Vector3(levelSize.x * scale.x, levelSize.y * scale.y, 0));
        }
        else
        {
            WorldCamera.transform.position = LevelCamera.transform.position + new Vector3(levelSize.x * scale.x, levelSize.y * scale.y, 0);
        }
    }

    #region Interface
    public void OnPointerDown(PointerEventData eventData)
    {
        clickPos = eventData.position;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.root.transform as RectTransform, clickPos, UICamera, out clickPos);

        // The map centre is captured only on pointer down; OnDrag reuses it.
        pos = RectTransformUtility.WorldToScreenPoint(UICamera, transform.position);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.root.transform as RectTransform, pos, UICamera, out pos);

        SetWorldPos();
    }

    public void OnDrag(PointerEventData eventData)
    {
        clickPos = eventData.position;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.root.transform as RectTransform, clickPos, UICamera, out clickPos);

        SetWorldPos();
    }
    #endregion
}
