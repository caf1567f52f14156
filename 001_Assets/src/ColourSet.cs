using UnityEngine;

/// <summary>
/// Serializable lets Unity save and edit this as a field.
/// </summary>
[System.Serializable]
public class ColourSet
{
    public ColourPalette palette;
    public Color[] colours;
}
