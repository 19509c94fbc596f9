using System;
using UnityEngine;

/// <summary>
/// What the editors show for a class, field, enum value or method: its name, explanation, the type of asset it is set from.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public class InfoAttribute : Attribute
{
    public string Name;
    public string Text;
    public string Explain;
    public Type SetType;
    /// <summary>Shown in the object attributes editor.</summary>
    public bool OAE;
    public KeyCode KeyboardShortcuts = KeyCode.None;
    public bool Serialized = true;
}
