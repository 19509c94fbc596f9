/*
 * Each frame scales the object from its starting scale by the main camera's orthographic size
 * divided by baseValue, never below the starting scale; a size of 10 with baseValue 5 doubles it.
 */
using UnityEngine;

/// <summary>
/// 自动根据摄像机大小调整大小
/// </summary>
public class AutoScale : MonoBehaviour
{
    public Camera camera;
    public float baseValue = 5;

    Vector3 initScale;
    float scaleValue;

    private void Start()
    {
        if (camera == null)
            camera = Camera.main;

        initScale = transform.localScale;
    }

    public void Update()
    {
        if (baseValue == 0)
        {
            return;
        }

        scaleValue = Camera.main.orthographicSize / baseValue;
        transform.localScale = initScale * Mathf.Max(scaleValue, 1);
    }
}
