/// <summary>
/// Fourteen pet kinds; their implicit values follow declaration order, starting at zero.
/// </summary>
public enum PetType
{
    N1_CAT_BLACK,
    N1_CAT_GINGER,
    N1_CAT_GREY,
    N1_BIRD,
    FRONTIERE_GECKO,
    N2_GECKO,
    N3_BIRD_YELLOW,
    N3_BIRD_RED,
    N3_BIRD_GREEN,
    N3_FISH,
    N3_RAT,
    GALERY_RAT,
    N4_BIRD,
    N4_RAT
}
