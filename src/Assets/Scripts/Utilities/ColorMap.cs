using UnityEngine;

/// <summary>
/// Corresponds to a ColorMap of NonBuildings, Buildings and Cover textures
/// Each texel of the map contains an information, based on a certain grayscale
/// A label is given for each grayscale level to make it easier
/// </summary>
public class ColorMap : ScriptableObject
{
    #region variables
    /// <summary>
    /// Colors for everything that's not a building
    /// </summary>
    public Color[] colors;

    /// <summary>
    /// Colors for buildings
    /// This time, red, green, and blue values don't represent the same info
    /// </summary>
    public Color[] coverColors;

    /// <summary>
    /// A label for each grayscale. Not saved in the map texture, only serves as help
    /// </summary>
    public string[] labels;
    #endregion
}
