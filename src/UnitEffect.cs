/*
 * Creates a separate sprite object that copies a unit's sprite, position, rotation, colour and
 * scale. It then blends toward a target alpha and scale over a set time and destroys itself when
 * the blend completes. Setters for the targets must be called after Create, because Set resets
 * targetColor to the start colour.
 */
using UnityEngine;

public class UnitEffect : MonoBehaviour
{
    private SpriteRenderer sr;

    private float time;
    private float time_;
    private float delay;

    private Color initColor;
    private Color targetColor;

    private Vector2 initScale;
    private Vector2 targetScale;

    public static UnitEffect Create(Unit unit,float time,float delay = 0f)
    {
        GameObject go = new GameObject("ue",new System.Type[] { typeof(SpriteRenderer) });

        UnitEffect ue = go.AddComponent<UnitEffect>();
        ue.Set(unit, time,delay);
        return ue;
    }

    /// <summary>
    /// AddComponent runs Awake at once on the new, active GameObject, so sr is ready before Create
    /// calls Set.
    /// </summary>
    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    public void SetInitAlpha(float a)
    {
        initColor.a = a;
    }

    public void SetTargetAlpha(float a)
    {
        targetColor.a = a;
    }

    /// <summary>
    /// The scale is relative to the unit's world scale captured in Set: 2 doubles it. A resulting
    /// (0,0) counts as unset and leaves the scale alone.
    /// </summary>
    public void SetTargetScale(float scale)
    {
        targetScale = initScale * scale;
    }

    public void Set(Unit unit,float time,float delay = 0f)
    {
        initScale = unit.GetUSLossyScale();
        transform.position = unit.GetPos();
        transform.eulerAngles = unit.GetRotate_EulerAngles();
        initColor = unit.GetColor();
        targetColor = initColor;
        sr.sprite = unit.GetSprite();
        sr.color = initColor;
        transform.localScale = initScale;
        if (delay > 0f) sr.enabled = false;
        this.delay = delay;
        SetTime(time);
    }

    private void SetTime(float time)
    {
        if (time <= 0f) time = 0.01f;
        this.time = time;
    }

    private void Update()
    {
        if(delay > 0f)
        {
            delay -= Time.deltaTime;
            if (delay <= 0f) sr.enabled = true;
            return;
        }
        if (time > 0f)
        {
            // Progress grows by frame time over total time. With time 0.5 and 0.02 s frames it
            // gains 0.04 per frame and reaches 1 after 25 frames.
            time_ += Time.deltaTime / time;
            if (targetColor != new Color())
            {
                sr.color = Color.Lerp(initColor, targetColor, time_);
            }
            if (targetScale != new Vector2())
            {
                transform.localScale = Vector2.Lerp(initScale, targetScale, time_);
            }
            if(time_ >= 1f)
            {
                Delete();
            }
        }
    }

    private void Delete()
    {
        GameObject.DestroyObject(gameObject);
    }
}
