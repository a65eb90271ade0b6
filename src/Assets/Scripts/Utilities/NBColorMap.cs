using UnityEngine;

/// <summary>
/// Corresponds to a ColorMap of NonBuildings textures
/// Each texel of the map contains an information, based on a certain grayscale
/// A label is given for each row of colors on the texture to make it easier to transfer onto the diegetic maps
/// </summary>
public class NBColorMap : ScriptableObject
{
    #region variables
    /// <summary>
    /// Colors for everything that's not a building
    /// </summary>
    public Color[] nbColors;

    /// <summary>
    /// A label for each row of colors on the texture. Not saved in the map texture, only serves as help
    /// </summary>
    public string[] labels;
    #endregion
}
