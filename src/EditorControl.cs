using UnityEngine;

/// <summary>
/// 编辑器控制: the control of the editor's world camera (a component on it). The camera is moved
/// through SetCameraPos, which keeps the camera's depth, keeps it inside the level's display area
/// when the editor was opened with one (GameEditor.ed), and remembers the position in
/// GameEditor.ed so the editor reopens where it was left.
/// </summary>
public class EditorControl : MonoBehaviour
{
    private Camera cam;

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }

    /// <summary>
    /// The editor opens on the view it was given (SK_ToEditor) or was left on.
    /// </summary>
    private void Start()
    {
        GameEditor.EditorData ed = GameEditor.ed;
        if (ed == null)
        {
            return;
        }
        if (cam != null && ed.cameraOrthographicSize > 0)
        {
            cam.orthographicSize = ed.cameraOrthographicSize;
        }
        if (ed.cameraPos != Vector3.zero)
        {
            SetCameraPos(ed.cameraPos);
        }
    }

    public void SetCameraPos(Vector3 pos)
    {
        pos.z = transform.position.z;

        Rect area = GameEditor.ed != null ? GameEditor.ed.levelDisplayArea : new Rect();
        if (area.width > 0 && area.height > 0)
        {
            pos.x = Mathf.Clamp(pos.x, area.xMin, area.xMax);
            pos.y = Mathf.Clamp(pos.y, area.yMin, area.yMax);
        }

        transform.position = pos;

        if (GameEditor.ed != null)
        {
            GameEditor.ed.cameraPos = pos;
            if (cam != null)
            {
                GameEditor.ed.cameraOrthographicSize = cam.orthographicSize;
            }
        }
    }
}
