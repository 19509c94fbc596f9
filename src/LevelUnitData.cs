/*
 * Record of a unit's path with its position, scale and rotation.
 */
using UnityEngine;
using Newtonsoft.Json;

public class LevelUnitData
{
    public string path;
    public VectorData pos;
    public VectorData scale;
    public VectorData rotate;

    public LevelUnitData()
    {

    }
}
