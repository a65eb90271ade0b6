using UnityEngine;

/// <summary>
/// Serializable so each cursor texture can be assigned in the inspector.
/// </summary>
[System.Serializable]
public class Cursors
{
    /// <summary>	
    /// Cursor to use for mouse move.	
    /// </summary>
    public CursorTexture moveCursor;
	/// <summary>	
    /// Cursor to use for NPC interaction.	
    /// </summary>
    public CursorTexture talkCursor;
	/// <summary>	
    /// Cursor to use for fight interaction.	
    /// </summary>
    public CursorTexture actionCursor;
	/// <summary>	
    /// Cursor to use for look interaction.	
    /// </summary>
	public CursorTexture lookCursor;
	/// <summary>	
    /// Cursor to use for button interaction.	
    /// </summary>
    public CursorTexture buttonCursor;
    /// <summary>	
    /// Cursor to use for drag interaction.	
    /// </summary>
	public CursorTexture dragCursor;
	/// <summary>	
    /// Cursor to use for drop interaction.	
    /// </summary>
	public CursorTexture dropCursor;
	/// <summary>	
    /// Cursor to use for wait until end of cutscene
    /// </summary>
	public CursorTexture waitCursor;
    /// <summary>	
    /// Cursor to use for aim a target
    /// </summary>
    public CursorTexture aimCursor;
    /// <summary>	
    /// Cursor to use for attempt to throw stones
    /// </summary>
    public CursorTexture throwCursor;
    /// <summary>	
    /// Cursor to use for attempt to grab an ennemy
    /// </summary>
    public CursorTexture grabAimCursor;
    /// <summary>	
    /// Cursor to use for possible grab targets
    /// </summary>
    public CursorTexture grabMoveCursor;
    /// <summary>	
    /// Cursor to use when the cinematic UI is visible
    /// </summary>
    public CursorTexture cinematicCursor;
    /// <summary>	
    /// Cursor to use when the mouse hover a drawing game spot
    /// </summary>
    public CursorTexture runesCursor;
    /// <summary>	
    /// Cursor to use when the mouse hover an opened portal
    /// </summary>
    public CursorTexture portalOpenCursor;
    /// <summary>	
    /// Cursor to use when the mouse hover a closed portal
    /// </summary>
    public CursorTexture portalClosedCursor;
    /// <summary>	
    /// Cursor to use when the mouse hover a ghost interactive
    /// </summary>
    public CursorTexture ghostCursor;
    /// <summary>	
/// Cursor to use when the mouse hover a item object
/// </summary>
    public CursorTexture itemCursor;
    /// <summary>	
/// Cursor to use when the cursor hover a clic object
/// </summary>
    public CursorTexture clicCursor;

    /// <summary>
    /// Set the cursor state based on InteractiveCursorType
    /// </summary>
    /// <param name="cursorType">The cursor type to set</param>
    /// <param name="displayed">tell if the cursor is displayed</param>
    /// <param name="padPointer">tell if the cursor use a pad cursor</param>
	public void SetCursor(InteractiveCursorType cursorType, bool displayed, bool padPointer)
	{
        // Each type maps to one texture. MOVE and any type not listed fall through to moveCursor.
        // Every texture used must be assigned, as none is null-checked here. The second argument
        // is forwarded as CursorTexture's cursorOff flag.
        switch (cursorType)
        {
            case InteractiveCursorType.ACTION:
                actionCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.TALK:
                talkCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.LOOK:
                lookCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.BUTTON:
                buttonCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.DRAG:
                dragCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.DROP:
                dropCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.AIM:
                aimCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.THROW:
                throwCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.CINEMATIC:
                cinematicCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.RUNES:
                runesCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.PORTAL_OPEN:
                portalOpenCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.PORTAL_CLOSED:
                portalClosedCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.GHOST:
                ghostCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.GRAB_AIM:
                grabAimCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.GRAB_MOVE:
                grabMoveCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.ITEM:
                itemCursor.SetCursor(displayed, padPointer);
                break;
            case InteractiveCursorType.CLIC:
                clicCursor.SetCursor(displayed, padPointer);
                break;
            default:
                moveCursor.SetCursor(displayed, padPointer);
                break;
        }
    }

	/// <summary>
	/// One cursor look for both mouse and pad. hotSpot is a fraction of the texture size.
	/// </summary>
	[System.Serializable]
	public class CursorTexture
	{
		/// <summary>	
        /// Texture to use for the cursor
        /// </summary>
        public Texture2D cursorTexture;
        /// <summary>	
        /// Texture to use for the cursor when it's Off
        /// </summary>
        public Texture2D cursorOffTexture;
        /// <summary>	
        /// Sprite to use for the cursor (Pad)
        /// </summary>
		public Sprite cursorSprite;
		/// <summary>	
        /// Hot spot rate of the cursor
        /// </summary>
		public Vector2 hotSpot;
		/// <summary>	
        /// Use a hot spot at the center of the texture
        /// </summary>
		public bool centerHotSpot;

        /// <summary>
        /// Set the cursor texture and it's shape
        /// </summary>
        /// <param name="cursorOff">tell if the cursor is in off mode</param>
        /// <param name="padPointer">tell if the cursor use a pad cursor</param>
        public void SetCursor(bool cursorOff, bool padPointer)
        {
            // In pad mode the pad pointer is shown unless off. Its sprite is set only when it ends
            // up displayed.
            if (padPointer)
            {
                GameController.GetInstance().padPointer.SetDisplayed(!cursorOff);

                if (GameController.GetInstance().padPointer.IsDisplayed())
                {
                    GameController.GetInstance().padPointer.DisplayCursorCirclePointer(cursorSprite);
                }
            }
            else {
                // The off texture is used only when assigned; otherwise the normal texture is
                // shown even when off.
                if (cursorOff && cursorOffTexture != null)
                {
                    // The hot spot scales with the texture. For example, a 32x32 texture with
                    // hotSpot (0.5, 0.5) gives pixel (16, 16).
                    Cursor.SetCursor(cursorOffTexture, new Vector2(cursorOffTexture.width * hotSpot.x, cursorOffTexture.height * hotSpot.y), CursorMode.Auto);
                }
                else {
                    Cursor.SetCursor(cursorTexture, new Vector2(cursorTexture.width * hotSpot.x, cursorTexture.height * hotSpot.y), CursorMode.Auto);
                }
            }
        }
    }
}
