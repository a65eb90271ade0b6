/*
 * Identifies a place by level and index, with a "level_id" string form in which the level is the
 * enum's integer value.
 */
using System;

[Serializable]
public struct PlaceId : IEquatable<PlaceId>
{
    public LevelType level;
    public int id;

    /// <summary>
    /// Parses the ToString format: "2_5" gives level (LevelType)2 and id 5. An unparsable level
    /// falls back to ABBAYE, and a missing or unparsable id falls back to 0.
    /// </summary>
    public PlaceId(string newId)
    {
        string[] data = newId.Split('_');
        if (data.Length == 0 || !int.TryParse(data[0], out int levelIndex))
        {
            this.level = LevelType.ABBAYE;
        }
        else
        {
            this.level = (LevelType)levelIndex;
        }
        if (data.Length < 2 || !int.TryParse(data[1], out int placeIndex))
        {
            this.id = 0;
        }
        else
        {
            this.id = placeIndex;
        }
    }

    public PlaceId(PlaceId newId)
    {
        this.level = newId.level;
        this.id = newId.id;
    }

    public PlaceId(LevelType newLevel, int newId)
    {
        this.level = newLevel;
        this.id = newId;
    }

    public bool Equals(PlaceId other)
    {
        return id == other.id && level == other.level;
    }

    public override string ToString()
    {
        return ((int)level) + "_" + id;
    }
}
