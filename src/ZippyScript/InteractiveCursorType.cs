/// <summary>
/// Les curseurs, dans l'ordre des curseurs de Cursors (GameController.SearchUiInput ne garde que MOVE et BUTTON à DROP sur l'interface)
/// </summary>
public enum InteractiveCursorType
{
    MOVE,
    TALK,
    ACTION,
    LOOK,
    BUTTON,
    DRAG,
    DROP,
    AIM,
    THROW,
    GRAB_AIM,
    GRAB_MOVE,
    CINEMATIC,
    RUNES,
    PORTAL_OPEN,
    PORTAL_CLOSED,
    GHOST,
    ITEM,
    CLIC
}
