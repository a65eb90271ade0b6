/// <summary>
/// Les éléments de FoundryPuzzle (FoundryButtonPuzzle clique l'élément 1)
/// </summary>
public enum FoundryPuzzleElements
{
    MAIN,
    BUTTON,
    VALVE,
    PUMP
}
