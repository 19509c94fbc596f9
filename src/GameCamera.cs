using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏摄像机
/// The game scene's camera (a component beside its Camera). Each frame it places the camera by its mode:
/// LockTransform follows its targets (the players' units, clt) kept inside the current level; LockRect
/// shows a rectangle (clr), LockLevel the whole current level. While a display area (SK_DisplayArea) holds
/// every living player, the camera shows that area as in LockRect.
/// </summary>
[FunctionClassInfo(Name = "摄像机")]
public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// 摄像机模式
    /// </summary>
    public enum CameraMode
    {
        [Info(Name = "锁定对象")]
        LockTransform,
        [Info(Name = "锁定区域")]
        LockRect,
        [Info(Name = "锁定关卡")]
        LockLevel,
    }

    /// <summary>
    /// The camera's size (half its height, world units) while it follows its targets.
    /// </summary>
    public const float DefaultOrthographicSize = 5f;

    /// <summary>
    /// How fast the camera closes on where it should be (share of the gap per second).
    /// </summary>
    const float followSpeed = 10f;

    /// <summary>
    /// 锁定对象: the transforms the camera follows (the middle of them).
    /// </summary>
    public class CameraLockTransform
    {
        internal GameCamera gc;
        List<Transform> targetList = new List<Transform>();

        /// <summary>
        /// Follows t too; the first target is jumped to at once.
        /// </summary>
        public void AddTarget(Transform t)
        {
            targetList.RemoveAll(x => x == null);
            if (t != null && !targetList.Contains(t))
            {
                if (targetList.Count == 0 && gc)
                {
                    gc.jumpNext = true;
                }
                targetList.Add(t);
            }
        }

        public void RemoveTarget(Transform t)
        {
            targetList.Remove(t);
        }

        public void Clear()
        {
            targetList.Clear();
        }

        /// <summary>
        /// Puts the camera where it should be now; smooth false jumps there at once (after a move to
        /// another level or place), true lets it glide there.
        /// </summary>
        public void Set(bool smooth)
        {
            if (gc)
            {
                gc.UpdateCamera(smooth ? Time.deltaTime : -1f);
            }
        }

        /// <summary>
        /// The middle of the live targets; false when there is none.
        /// </summary>
        public bool GetTargetPos(out Vector2 pos)
        {
            targetList.RemoveAll(t => t == null);
            pos = Vector2.zero;
            if (targetList.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < targetList.Count; i++)
            {
                pos += (Vector2)targetList[i].position;
            }
            pos /= targetList.Count;
            return true;
        }
    }

    /// <summary>
    /// 锁定区域: the rectangle the camera shows in LockRect mode.
    /// </summary>
    public class CameraLockRect
    {
        Rect rect;

        public void SetRect(Rect rect)
        {
            this.rect = rect;
        }

        public Rect GetRect()
        {
            return rect;
        }
    }

    public CameraLockTransform clt = new CameraLockTransform();
    public CameraLockRect clr = new CameraLockRect();

    static GameCamera instance;

    Camera cam;
    /// <summary>
    /// The next placing jumps (no gliding).
    /// </summary>
    bool jumpNext;
    CameraMode cameraMode = CameraMode.LockTransform;
    List<SK_DisplayArea> displayAreaList = new List<SK_DisplayArea>();
    SK_DisplayArea currentDisplayArea;

    public static GameCamera GetInstance()
    {
        if (!instance)
        {
            Camera c = Camera.main;
            if (c == null)
            {
                GameObject go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                go.transform.position = new Vector3(0, 0, -10);
                c = go.AddComponent<Camera>();
                c.orthographic = true;
                c.orthographicSize = DefaultOrthographicSize;
            }
            GameCamera gc = c.GetComponent<GameCamera>();
            instance = gc ? gc : c.gameObject.AddComponent<GameCamera>();
        }
        return instance;
    }

    private void Awake()
    {
        instance = this;
        clt.gc = this;
        cam = GetComponent<Camera>();
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void LateUpdate()
    {
        UpdateCamera(jumpNext ? -1f : Time.deltaTime);
    }

    #region 模式

    public void SetCameraMode(CameraMode mode)
    {
        cameraMode = mode;
        clt.Set(false);
    }

    /// <summary>
    /// The mode the camera is in now (LockRect while a display area holds the players).
    /// </summary>
    CameraMode GetCameraMode()
    {
        if (currentDisplayArea)
        {
            return CameraMode.LockRect;
        }
        return cameraMode;
    }

    [FunctionInfo(Name = "摄像机模式", Type = "R")]
    public static CameraMode TGetCameraMode()
    {
        return GetInstance().GetCameraMode();
    }

    [FunctionInfo(Name = "设置摄像机模式", Text = "设置摄像机模式为·")]
    public static void TSetCameraMode(CameraMode mode)
    {
        GetInstance().SetCameraMode(mode);
    }

    /// <summary>
    /// The camera stops following units.
    /// </summary>
    public static void ClearLockUnit()
    {
        GetInstance().clt.Clear();
    }

    public static void AddLockUnit(Unit unit)
    {
        if (unit)
        {
            GetInstance().clt.AddTarget(unit.transform);
        }
    }

    public static void AddLockTransform(Transform t)
    {
        GetInstance().clt.AddTarget(t);
    }

    public void AddDisplayAreaSK(SK_DisplayArea sk)
    {
        if (sk && !displayAreaList.Contains(sk))
        {
            displayAreaList.Add(sk);
        }
    }

    public void RemoveDisplayAreaSK(SK_DisplayArea sk)
    {
        displayAreaList.Remove(sk);
    }

    /// <summary>
    /// The display area the camera shows: the last entered one that holds every living player.
    /// </summary>
    SK_DisplayArea GetDisplayArea()
    {
        displayAreaList.RemoveAll(sk => !sk || !sk.unit);
        for (int i = displayAreaList.Count - 1; i >= 0; i--)
        {
            if (displayAreaList[i].isActiveAndEnabled && displayAreaList[i].IsContainAllPlayer())
            {
                return displayAreaList[i];
            }
        }
        return null;
    }

    #endregion

    #region 位置

    /// <summary>
    /// Places the camera by its mode; dt below zero jumps to the place at once.
    /// </summary>
    void UpdateCamera(float dt)
    {
        if (!cam)
        {
            cam = GetComponent<Camera>();
            if (!cam)
            {
                return;
            }
        }
        currentDisplayArea = GetDisplayArea();
        if (currentDisplayArea)
        {
            clr.SetRect(currentDisplayArea.unit.GetRect());
        }
        Level level = LevelManager.CurrentLevel;
        Rect levelRect = level ? level.GetRect() : new Rect();

        Vector2 pos;
        switch (GetCameraMode())
        {
            case CameraMode.LockRect:
                if (!ShowRect(clr.GetRect(), out pos))
                {
                    return;
                }
                break;
            case CameraMode.LockLevel:
                if (!ShowRect(levelRect, out pos))
                {
                    return;
                }
                break;
            default:
                cam.orthographicSize = DefaultOrthographicSize;
                if (!clt.GetTargetPos(out pos))
                {
                    return;
                }
                pos = KeepInside(pos, levelRect);
                break;
        }

        Vector3 p = transform.position;
        Vector2 now = new Vector2(p.x, p.y);
        if (dt >= 0)
        {
            float k = Mathf.Clamp01(followSpeed * dt);
            now = Vector2.Lerp(now, pos, k);
        }
        else
        {
            now = pos;
        }
        transform.position = new Vector3(now.x, now.y, p.z);
        jumpNext = false;
    }

    /// <summary>
    /// Sizes the camera to show the whole rectangle; its middle is where the camera goes.
    /// </summary>
    bool ShowRect(Rect r, out Vector2 pos)
    {
        pos = r.center;
        if (r.width <= 0 || r.height <= 0)
        {
            return false;
        }
        float aspect = cam.aspect > 0 ? cam.aspect : 1f;
        cam.orthographicSize = Mathf.Max(r.height * 0.5f, r.width * 0.5f / aspect);
        return true;
    }

    /// <summary>
    /// Moves the camera's middle so its view stays inside the level (centred where the level is
    /// smaller than the view).
    /// </summary>
    Vector2 KeepInside(Vector2 pos, Rect r)
    {
        if (r.width <= 0 || r.height <= 0)
        {
            return pos;
        }
        float h = cam.orthographicSize;
        float w = h * (cam.aspect > 0 ? cam.aspect : 1f);
        pos.x = r.width <= w * 2 ? r.center.x : Mathf.Clamp(pos.x, r.xMin + w, r.xMax - w);
        pos.y = r.height <= h * 2 ? r.center.y : Mathf.Clamp(pos.y, r.yMin + h, r.yMax - h);
        return pos;
    }

    #endregion
}
