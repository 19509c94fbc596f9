/*
 * Holds a position or size as up to three floats and converts it to and from Unity vectors.
 * Create(Vector2) and the two-argument constructor leave z at 0.
 */
using UnityEngine;

/// <summary>
/// A position or size as the game files and saves keep it.
/// </summary>
public class VectorData
{
    public float x;
    public float y;
    public float z;

    public VectorData()
    {
    }

    public VectorData(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static VectorData Create(Vector2 v)
    {
        return new VectorData(v.x, v.y);
    }

    public static VectorData Create(Vector3 v)
    {
        return new VectorData(v.x, v.y) { z = v.z };
    }

    /// <summary>
    /// Only x and y change; z keeps whatever it held before, so ToVector3 may still return an old
    /// depth.
    /// </summary>
    public void Set(Vector2 v)
    {
        x = v.x;
        y = v.y;
    }

    public Vector2 ToVector2()
    {
        return new Vector2(x, y);
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }
}
