/*
 * Drives the sorting visuals with a pick card and a drop card, which Show, Hide and Switch toggle
 * alongside the table cards by index.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SortCardPuzzle : MonoBehaviour
{
    public CardPuzzle[] cards;
    public CardPuzzle handCardPick;
    public CardPuzzle handCardDrop;

    /// <summary>
    /// isVisible sets the pick card to 180 degrees on y and z. The pick card copies the face of
    /// cards[0], and both hand cards start hidden.
    /// </summary>
    public void Resume(bool isVisible)
    {
        if (isVisible)
            handCardPick.transform.localEulerAngles = new Vector3(0, 180, 180);
        else
            handCardPick.transform.localEulerAngles = Vector3.zero;

        handCardPick.SetFaces(cards[0].GetFace());
        handCardPick.gameObject.SetActive(false);
        handCardDrop.gameObject.SetActive(false);
    }

    public void Show(int i)
    {
        cards[i].gameObject.SetActive(true);
        if (i == 3)
            handCardDrop.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hiding card 0 reveals the pick card. Every hidden card is left in the turned pose.
    /// </summary>
    public void Hide(int i)
    {
        CardPuzzle card = cards[i];
        card.gameObject.SetActive(false);
        card.ForceTurn();
        if (i == 0)
            handCardPick.gameObject.SetActive(true);
    }

    public void Switch()
    {
        handCardPick.gameObject.SetActive(false);
        handCardDrop.gameObject.SetActive(true);
    }
}
