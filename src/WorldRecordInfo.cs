/*
 * Holds an identifier, a name and a time value for one record.
 */
using UnityEngine;

public class WorldRecordInfo
{
    public string worldRecordID;
    public string worldRecordName;
    public float worldRecordTime;
}
