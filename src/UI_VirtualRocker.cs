/*
 * Turns a pointer drag on a round on-screen stick into the first player's axis_ES. The rest
 * position and radius come from the stick and its border. The knob follows the held pointer,
 * clamped to that radius, and each frame the offset divided by the radius is written, or zero when
 * nothing is held.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_VirtualRocker : MonoBehaviour
    , IPointerDownHandler
    , IPointerUpHandler
{
    private Vector3 initPosition;
    private float r;

    public RectTransform border;
    public RectTransform vr;

    private RectTransform rt;
    private Canvas canvas;

    private void Awake()
    {
        rt = GetComponent<RectTransform>();
        canvas = rt.root.GetComponent<Canvas>();
    }

    public void OnEnable()
    {
        Init();
    }

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        // The radius is the distance to the border, so the knob can travel up to the border's
        // position.
        initPosition = rt.position;
        r = Vector3.Distance(initPosition, border.position);
    }

    PointerEventData ed;
    int edID;
    public void OnPointerDown(PointerEventData eventData)
    {
        ed = eventData;
        edID = ed.pointerId;;
    }

    PlayerInput pi;

    void Update()
    {

        // Player 0's PlayerInput is fetched once a player exists; until then Update does nothing.
        if (pi == null && PlayerManager.GetPlayerCount() > 0)
        {
            var player = PlayerManager.GetPlayer(0);
            pi = player.GetPlayerInput();
        }

        if (pi == null) return;

        if (ed != null && ed.pointerId == edID)
        {
            Vector3 vPos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(
                    canvas.transform as RectTransform, ed.position, canvas.worldCamera, out vPos))
            {
            }

            // Inside the circle the knob follows the pointer; outside it sits on the rim in the
            // same direction. With r 100, a pointer 50 to the right gives axis (0.5,0), and one
            // 200 to the right is clamped to (1,0).
            if (Vector3.Distance(vPos, initPosition) < r)
            {
                vr.position = vPos;
            }
            else
            {
                Vector3 dir = vPos - initPosition;
                vr.position = initPosition + dir.normalized * r;
            }
            pi.axis_ES = (Vector2)(vr.position - initPosition) / r;
        }
        else
        {
            pi.axis_ES = Vector2.zero;
        }

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (ed == eventData)
        {
            ed = null;
            vr.position = initPosition;
        }
    }
}
