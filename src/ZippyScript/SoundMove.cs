/// <summary>
/// Les sons d'un élément qu'on déplace : indices dans AbstractInteractive.soundEvents
/// </summary>
public static class SoundMove
{
    public static class EventType
    {
        public const int START = 0;
        public const int IDLE = 1;
        public const int START_INTERACTION = 2;
    }
}
