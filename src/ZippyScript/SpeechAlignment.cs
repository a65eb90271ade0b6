/// <summary>
/// Two speech alignment enums; in each, CENTER is the third member and has value two.
/// </summary>
public enum SpeechHorizontalAlignment
{
    UP,
    DOWN,
    CENTER
};

public enum SpeechVerticalAlignment
{
    LEFT,
    RIGHT,
    CENTER
};
