/*
 * Drives one rune slot of a terminal screen. The slot shows a placed rune, a selection cursor or
 * an empty marker, and tracks whether the placed rune matches the expected one. Show sets the
 * frame style (corner or regular, highlighted only when isOver), stores the expected rune and
 * picks the content; SetRune compares ids to update the match flag. Hide clears everything and
 * deactivates the slot. A hidden slot counts as valid, so across many slots only the displayed
 * ones decide the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerminalBlackRuneUI : MonoBehaviour
{
    public Image backImg;
    public Image cornerImg;
    public Image runeImg;
    public Animator cursor;
    public Image emptyImg;
    public Image validBackImg;
    public Image validCornerImg;

    private RuneData targetRuneData;
    private bool isOver;
    private bool valid;

    public void Init()
    {
        gameObject.SetActive(false);
        targetRuneData = null;
        isOver = false;
        valid = false;
    }

    public void Show(RuneData runeData, bool isCorner, bool newOver, bool isValidated, bool firstRune)
    {
        isOver = newOver;
        // The match flag is reset on every Show; only SetRune can set it again.
        valid = false;
        if (isCorner)
        {
            backImg.gameObject.SetActive(false);
            cornerImg.gameObject.SetActive(true);

            validBackImg.gameObject.SetActive(false);
            validCornerImg.gameObject.SetActive(isOver);
        }
        else
        {
            backImg.gameObject.SetActive(true);
            cornerImg.gameObject.SetActive(false);

            validBackImg.gameObject.SetActive(isOver);
            validCornerImg.gameObject.SetActive(false);
        }
        targetRuneData = runeData;

        if (isValidated)
        {
            // Placing the expected rune itself makes the ids equal, so valid becomes true whenever
            // runeData is non-null.
            SetRune(targetRuneData);
        }
        else if (firstRune && newOver)
        {
            Select();
        }
        else
        {
            Clean();
        }

        gameObject.SetActive(true);
    }

    public void SetRune(RuneData runeData)
    {
        // The sprite shown is whichever rune was passed, even when it does not match; only the
        // flag records the mismatch.
        valid = (targetRuneData != null && runeData.GetId() == targetRuneData.GetId());

        runeImg.sprite = runeData.GetDefinition().largeRune;
        runeImg.gameObject.SetActive(true);
        cursor.gameObject.SetActive(false);
        emptyImg.gameObject.SetActive(false);
    }

    public void Select()
    {
        runeImg.gameObject.SetActive(false);
        cursor.gameObject.SetActive(true);
        emptyImg.gameObject.SetActive(false);
    }

    public void Clean()
    {
        runeImg.gameObject.SetActive(false);
        cursor.gameObject.SetActive(false);
        emptyImg.gameObject.SetActive(true);
    }

    public void Hide()
    {
        targetRuneData = null;
        isOver = false;
        valid = false;
        gameObject.SetActive(false);
    }

    public void ChangeValidateurColor(Color newValidColor)
    {
        // Only an active, hovered slot has its highlight images enabled, so others are left
        // untinted.
        if (gameObject.activeSelf && isOver)
        {
            validBackImg.color = newValidColor;
            validCornerImg.color = newValidColor;
        }
    }

    public bool IsDisplayed()
    {
        return gameObject.activeSelf;
    }

    public bool IsValid()
    {
        // A hidden slot never blocks validation.
        return (!IsDisplayed() || valid);
    }

    public RuneData GetTargetRuneData()
    {
        return targetRuneData;
    }
}
