/*
 * Serializable reference to a puzzle by level, place id and puzzle id, resolved on demand through
 * a PlaceController; it returns null when the place is not found.
 */
using UnityEngine;

[System.Serializable]
public class PuzzleLoader
{
    public LevelType   level;
    public int         placeId;
    public int         puzzleId;

    public AbstractPuzzle SearchPuzzle()
    {
        return SearchPuzzle(GameController.GetInstance().GetPlaceController());
    }

    public AbstractPuzzle SearchPuzzle(PlaceController placeController)
    {
        Place place = placeController.GetPlace(level, placeId);

        if (place == null)
            return null;

        return place.puzzles.Get(puzzleId);
    }
}
