/*
 * Draws one speech bubble: a row of rune images for one speech line, optional bard ornaments and a
 * pointer, plus a BulleTradUI strip that handles hover and translation. The template rune is
 * reused and cloned on demand, so the rune pool only grows and spare runes are hidden. On each
 * late frame the center image's alpha is copied onto runes and ornaments, and the pointer and
 * translation strip are realigned. The bubble also acts as a pad-interactive target that offers no
 * spot and hands entry to its translation strip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class BulleUI : MonoBehaviour, AbstractPadInteractive, OverableInteractive {

    public Image left;
    public Image leftBarde;
    public Image center;
    public Image right;
    public Image rightBarde;
    public RuneUI runeTemplate;
    public RectTransform pointePivot;
    public Image pointeImg;
    public BulleTradUI trad;
    private RectTransform centerRect;
    private RectTransform rect;

    /// <summary>
    /// Pool of rune images whose first entry is the template; Init must run before Show, Hide or
    /// LateLoop because it creates this list.
    /// </summary>
    private List<RuneUI> runes;

    public void Init() {
        centerRect = center.GetComponent<RectTransform>();
        rect = GetComponent<RectTransform>();
        runes = new List<RuneUI>();
        runes.Add(runeTemplate);
        runeTemplate.Hide();
        runeTemplate.gameObject.SetActive(false);
    }

    public void Show(SpeechLine[] speechLines, int speechLineId, PNJ pnj, HumanoidAnimator newPnjAnimator, JournalPnjRappelType pnjRappelType) {
        SpeechLine speechLine = speechLines[speechLineId];
        int size = speechLine.runes.Length;
        LanguageData dataController = GameController.GetInstance().GetLanguageController().GetLanguageData(speechLine.language);
        gameObject.SetActive(true);
        // Both ornaments are visible only for the BARDES language.
        leftBarde.gameObject.SetActive(speechLine.language == LanguageType.BARDES);
        rightBarde.gameObject.SetActive(speechLine.language == LanguageType.BARDES);
        if (pointePivot != null) {
            pointePivot.gameObject.SetActive(true);
        }
        while (runes.Count < size) {
            // Clones go under the template's parent, and rightBarde is moved after each clone to
            // keep the right ornament at the end of the row. Example: a 5-rune line with a pool of
            // 3 adds two clones.
            RuneUI newRune = Instantiate(runeTemplate, runeTemplate.transform.parent);
            rightBarde.transform.SetSiblingIndex(newRune.transform.GetSiblingIndex() + 1);
            runes.Add(newRune);
        }
        int i = 0;

        // trad.Init leaves the translation strip inactive until Activate is called on this bubble.
        trad.Init(speechLines, speechLineId, pnj, newPnjAnimator, pnjRappelType);
        foreach (RuneUI rune in runes) {
            if (i < size) {
                rune.Show(dataController.GetRuneData(speechLine.runes[i]));
            } else {
                rune.Hide();
            }
            i++;
        }

        // Passing true forces an immediate layout rebuild, so the bubble is sized for the new line
        // before it is drawn.
        RefreshPosition(true);
    }

    public void Activate() {
        trad.Activate();
    }

    public void Desactivate() {
        trad.Desactivate();
    }

    public void Hide() {
        foreach (RuneUI rune in runes) {
            rune.Hide();
        }
        gameObject.SetActive(false);
        if (pointePivot != null) {
            pointePivot.gameObject.SetActive(false);
        }
        Desactivate();
    }

    public void LateLoop(bool hasResolutionChanged) {
        foreach (RuneUI rune in runes) {
            // Runes and ornaments follow the center image's alpha, so fading the center fades the
            // whole row.
            UIController.ChangeAlpha(rune.img, center.color.a);
        }
        UIController.ChangeAlpha(leftBarde, center.color.a);
        UIController.ChangeAlpha(rightBarde, center.color.a);

        RefreshPosition(hasResolutionChanged);
    }

    private void RefreshPosition(bool hasResolutionChanged) {
        if (pointePivot != null) {
            // The pointer keeps its x and z and takes only the center image's y.
            pointePivot.position = new Vector3(pointePivot.position.x, centerRect.position.y, pointePivot.position.z);
        }

        trad.UpdateX(rect);
        // Immediate rebuilds happen only on a resolution change or a new Show; otherwise the
        // layout stays as last built.
        if (hasResolutionChanged) {
            LayoutRebuilder.ForceRebuildLayoutImmediate(centerRect);
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }
    }

    public Vector3 GetCursorWorldPosition() {
        return rect.position;
    }

    public Vector3 GetCursorScreenPosition(Camera camera) {
        return GetCursorWorldPosition();
    }

    public float GetInteractionOffset(Vector3 playerPosition, Vector3 playerDirection, out int priority, bool isPrevious, bool onCover) {
        // Reports an offset of -1 with the largest priority value, and GetNewSpot gives no spot,
        // so the bubble offers no place to move to.
        priority = int.MaxValue;
        return -1;
    }
    public AbstractSpot GetNewSpot(HumanoidMove humanoid) {
        return null;
    }

    public bool CanBeUsedByPlayer() {
        return gameObject.activeSelf;
    }

    public bool IsActivate() {
        return gameObject.activeSelf;
    }

    public Transform GetLookTransform() {
        return null;
    }

    /// <summary>
    /// Pad entry is handed to the translation strip, which registers with the tooltip and the input
    /// controller.
    /// </summary>
    public OverableUI TryEnterUI(bool onSelect) {
        return trad.TryEnterUI(onSelect);
    }

    public PNJ GetFollowable() {
        return null;
    }

    public int GetInstanceId() {
        return GetInstanceID();
    }

    public InteractiveCursorType GetCursorType() {
        return InteractiveCursorType.RUNES;
    }

    public void OnOver() {
        GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
    }

    public bool DisplayCursor() {
        return false;
    }

    public ItemReceiver GetItemReceiver() {
        return null;
    }

    public bool InRadar() {
        return false;
    }

    public bool SkipSeenTest() {
        return true;
    }

    public bool IsNear(Vector3 playerPosition, Vector3 playerDirection) {
        return false;
    }

    public bool IsRadarNew() {
        return false;
    }
}
