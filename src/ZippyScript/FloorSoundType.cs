/// <summary>
/// Seven floor surface kinds, numbered 0 to 6 in declaration order.
/// </summary>
public enum FloorSoundType
{
    STONE,
    STONE_MOIST,
    STONE_ROCKY,
    GRASS,
    CARPET,
    WOOD,
    METAL
}
