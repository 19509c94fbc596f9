using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 漂浮文字
/// A text placed in the world: at a point, or following a target (a transform or a unit) with an
/// offset, or held at a point of the screen. It can drift (SetMove), shows only while its level is
/// the current one, and fades out when deleted with a delay or while isDelete is set.
/// Made by UI_FloatingTextManager.CreateFloatingText.
/// </summary>
public class UI_FloatingText : MonoBehaviour, IPointerClickHandler
{
    public delegate void D_OnClick(UI_FloatingText ft);

    /// <summary>
    /// Seconds the text takes to fade out while isDelete is set.
    /// </summary>
    const float DeleteFadeTime = 0.5f;

    public Text uiText;

    /// <summary>
    /// While set the text fades out and is then destroyed; cleared in time, it comes back.
    /// </summary>
    public bool isDelete;

    private Transform target;
    private bool hasTarget;
    private Unit targetUnit;
    private Vector2 pos;
    private Vector2 offset;
    private Vector2 move;
    private Vector2 moveOffset;
    private bool useScreenPos;
    private Vector2 screenPos;
    private Level level;
    private bool hasLevel;
    private bool showState = true;
    private Color color = Color.white;
    private float deleteAlpha = 1;
    private float deleteTime;
    private float deleteTime_;
    private object value;
    private D_OnClick clickCallback;

    private void Awake()
    {
        color = uiText.color;
    }

    public void SetText(string text)
    {
        uiText.text = TextData.GetText(text);
    }

    public string GetText()
    {
        return uiText.text;
    }

    public void SetColor(Color color)
    {
        this.color = color;
        UpdateColor();
    }

    public Color GetColor()
    {
        return color;
    }

    public void SetFontSize(int size)
    {
        uiText.fontSize = size;
    }

    /// <summary>
    /// Which point of the text sits on its position, e.g. (0.5, 0) puts the text above it.
    /// </summary>
    public void SetPivot(Vector2 pivot)
    {
        GetComponent<RectTransform>().pivot = pivot;
    }

    /// <summary>
    /// World offset from the target or the point.
    /// </summary>
    public void SetOffset(Vector2 offset)
    {
        this.offset = offset;
        UpdatePos();
    }

    /// <summary>
    /// Drift in world units per second.
    /// </summary>
    public void SetMove(float x, float y)
    {
        move = new Vector2(x, y);
    }

    /// <summary>
    /// Puts the text at a world point; it stops following its target.
    /// </summary>
    public void SetPos(Vector2 pos)
    {
        this.pos = pos;
        target = null;
        targetUnit = null;
        hasTarget = false;
        useScreenPos = false;
        moveOffset = Vector2.zero;
        UpdatePos();
    }

    /// <summary>
    /// Holds the text at a point of the screen, (0,0) bottom left to (1,1) top right.
    /// </summary>
    public void SetScreenPos(Vector2 screenPos)
    {
        this.screenPos = screenPos;
        useScreenPos = true;
        UpdatePos();
    }

    /// <summary>
    /// Follows a transform; the text is deleted when the transform is.
    /// </summary>
    internal void SetTarget(Transform target)
    {
        this.target = target;
        hasTarget = target != null;
        useScreenPos = false;
        moveOffset = Vector2.zero;
        UpdatePos();
    }

    /// <summary>
    /// Follows a unit, and shows only while the unit's level is the current one.
    /// </summary>
    public void SetTarget_Unit(Unit unit)
    {
        targetUnit = unit;
        SetTarget(unit != null ? unit.transform : null);
    }

    /// <summary>
    /// Shows the text only while this level is the current one; null shows it in every level.
    /// Without it the text goes by the level of the unit it follows.
    /// </summary>
    public void SetLevel(Level level)
    {
        this.level = level;
        hasLevel = true;
        UpdateShow();
    }

    public void SetShowState(bool be)
    {
        showState = be;
        UpdateShow();
    }

    /// <summary>
    /// Clicking the text calls callback with it.
    /// </summary>
    public void SetClickCallback(D_OnClick callback)
    {
        clickCallback = callback;
    }

    public void SetValue(object value)
    {
        this.value = value;
    }

    public T GetValue<T>()
    {
        if (value is T)
        {
            return (T)value;
        }
        return default(T);
    }

    public void Delete()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Fades out over time seconds, then deletes.
    /// </summary>
    public void Delete_I(float time)
    {
        if (time <= 0)
        {
            Delete();
            return;
        }
        deleteTime = time;
        deleteTime_ = time;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickCallback != null)
        {
            clickCallback(this);
        }
    }

    private void LateUpdate()
    {
        // A followed object that is gone takes its text with it.
        if (hasTarget && target == null)
        {
            Delete();
            return;
        }

        moveOffset += move * Time.deltaTime;

        if (isDelete)
        {
            deleteAlpha -= Time.deltaTime / DeleteFadeTime;
            if (deleteAlpha <= 0)
            {
                Delete();
                return;
            }
        }
        else if (deleteAlpha < 1)
        {
            deleteAlpha = Mathf.Min(1, deleteAlpha + Time.deltaTime / DeleteFadeTime);
        }

        if (deleteTime_ > 0)
        {
            deleteTime_ -= Time.deltaTime;
            if (deleteTime_ <= 0)
            {
                Delete();
                return;
            }
        }

        UpdatePos();
        UpdateShow();
        UpdateColor();
    }

    void UpdatePos()
    {
        Vector3 p;
        if (useScreenPos)
        {
            Camera cam = Camera.main;
            Vector3 sp = new Vector3(screenPos.x * Screen.width, screenPos.y * Screen.height, 0);
            p = cam != null ? cam.ScreenToWorldPoint(sp) : sp;
        }
        else if (target != null)
        {
            p = target.position + (Vector3)(offset + moveOffset);
        }
        else
        {
            p = pos + offset + moveOffset;
        }
        transform.position = new Vector3(p.x, p.y, transform.position.z);
    }

    void UpdateShow()
    {
        bool show = showState;
        if (show)
        {
            Level lv = level;
            if (!hasLevel)
            {
                Unit u = targetUnit;
                if (u == null && target != null)
                {
                    u = target.GetComponentInParent<Unit>();
                }
                lv = u != null ? u.GetLevel() : null;
            }
            show = lv == null || lv == LevelManager.CurrentLevel;
        }
        if (uiText.gameObject.activeSelf != show)
        {
            uiText.gameObject.SetActive(show);
        }
    }

    void UpdateColor()
    {
        Color c = color;
        float a = deleteAlpha;
        if (deleteTime > 0 && deleteTime_ > 0)
        {
            a *= deleteTime_ / deleteTime;
        }
        c.a *= Mathf.Clamp01(a);
        uiText.color = c;
    }
}
