/*
 * Runs the stack of speech bubbles for one speaker as a small state machine over displayed,
 * onAction, waitSpeechEvent and needUpdate. Show and Hide start the show or hide animation and set
 * onAction. Requests that arrive during an animation or while a speech event is awaited are stored
 * and replayed later. EndAction and OnSpeechEvent set tryDisplay, and Loop then completes the
 * transition: it activates the bubbles after a show, hides them after a hide, or applies a stored
 * request. LateLoop fades each bubble's pointer against the alpha of the next bubble.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BullesUI : MonoBehaviour {

    public BulleUI[] bulles;
    private bool onAction;
    private bool displayed;
    /// <summary>
    /// Marks a Show or Hide that was refused while busy and must be replayed by Loop.
    /// </summary>
    private bool needUpdate;

    private HumanoidAnimator pnjAnimator;

    private VerticalLayoutGroup bullesLayout;
    private ContentSizeFitter layoutFitter;
    private RectTransform layoutRect;
    private Animator animator;

    private Speech deferedSpeech;
    private PNJ deferedPNJ;
    private HumanoidAnimator deferedPNJAnimator;
    private Image pointe;

    /// <summary>
    /// While true, the bubbles keep their current state until OnSpeechEvent clears the flag.
    /// </summary>
    private bool waitSpeechEvent;

    private bool tryDisplay;

    private Speech speech;

    public void Init() {
        gameObject.SetActive(true);

        animator = GetComponent<Animator>();

        bullesLayout = GetComponent<VerticalLayoutGroup>();
        layoutFitter = GetComponent<ContentSizeFitter>();
        layoutRect = GetComponent<RectTransform>();

        displayed = false;
        onAction = false;
        needUpdate = false;
        deferedSpeech = null;
        deferedPNJ = null;
        deferedPNJAnimator = null;
        waitSpeechEvent = false;
        // pointe starts as the first bubble's pointer and is later set to the last shown bubble's
        // pointer, which GetPointeOffset measures from.
        pointe = bulles[0].pointeImg;
        tryDisplay = false;

        foreach (BulleUI bulle in bulles) {
            bulle.Init();
        }
    }

    public void Show(Speech newSpeech, PNJ pnj, HumanoidAnimator newPnjAnimator, bool forceWaitSpeechEvent) {

        speech = newSpeech;
        pnjAnimator = newPnjAnimator;
        if (forceWaitSpeechEvent) {
            waitSpeechEvent = true;
        }

        if (!displayed && speech != null) {

            // A deferred request replaces any earlier stored one, and Loop replays it after
            // EndAction or OnSpeechEvent.
            if (onAction || waitSpeechEvent) {
                needUpdate = true;
                deferedSpeech = speech;
                deferedPNJ = pnj;
                deferedPNJAnimator = pnjAnimator;
                return;
            }

            transform.parent.gameObject.SetActive(true);

            // The layout components are enabled only for one immediate rebuild that sizes the
            // bubbles, then disabled so the layout is not recomputed afterwards.
            bullesLayout.enabled = true;
            layoutFitter.enabled = true;

            for (int i = 0; i < bulles.Length; i++) {
                if (i < speech.speechLines.Length) {
                    bulles[i].Show(speech.speechLines, i, pnj, pnjAnimator, newSpeech.pnjRappelType);
                    pointe = bulles[i].pointeImg;
                } else {
                    bulles[i].Hide();
                }
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRect);
            bullesLayout.enabled = false;
            layoutFitter.enabled = false;

            displayed = true;
            onAction = true;
            needUpdate = false;
            // The animation name uses the line count clamped to 1..4: 2 lines play BulleShow2, and
            // 6 lines play BulleShow4.
            animator.Play("BulleShow" + Mathf.Clamp(speech.speechLines.Length, 1, 4));
            deferedSpeech = null;
        }

    }

    public void Hide() {
        if (displayed) {

            if (onAction || waitSpeechEvent) {
                needUpdate = true;
                return;
            }

            foreach (BulleUI bulle in bulles) {
                bulle.Activate();
            }

            displayed = false;
            onAction = true;
            needUpdate = false;
            // The hide animation is played only if the animator is active and enabled; the flags
            // change either way.
            if (animator.isActiveAndEnabled) {
                animator.Play("BulleHide");
            }
        }
    }

    public void ForceHide() {
        // Resets every flag and stored request at once, without waiting for an animation or a
        // speech event.
        if (displayed) {
            animator.Play("BulleHide");
        }
        displayed = false;
        onAction = false;
        needUpdate = false;
        deferedSpeech = null;
        deferedPNJ = null;
        deferedPNJAnimator = null;
        waitSpeechEvent = false;
        tryDisplay = false;

        foreach (BulleUI bulle in bulles) {
            bulle.Hide();
        }
    }

    public void Loop() {
        if (tryDisplay) {
            // Nothing changes while an animation runs or an event is pending, but tryDisplay is
            // still cleared, so the next EndAction or OnSpeechEvent must set it again.
            if (!onAction && !waitSpeechEvent) {
                if (displayed) {
                    foreach (BulleUI bulle in bulles) {
                        bulle.Activate();
                    }
                    // A hide requested during the show animation is replayed here.
                    if (needUpdate) {
                        Hide();
                    }
                } else {
                    foreach (BulleUI bulle in bulles) {
                        bulle.Hide();
                    }
                    if (needUpdate) {
                        // A show requested during the hide animation is replayed without forcing a
                        // wait; with no request, the parent object is switched off.
                        Show(deferedSpeech, deferedPNJ, deferedPNJAnimator, false);
                    } else {
                        transform.parent.gameObject.SetActive(false);
                    }
                }
            }
            tryDisplay = false;
        }
    }

    public void LateLoop(bool hasResolutionChanged) {
        for (int i = 0; i < bulles.Length; i++) {
            BulleUI bulle = bulles[i];
            bulle.LateLoop(hasResolutionChanged);

            if (i < bulles.Length - 1) {
                BulleUI nextBulle = bulles[i + 1];
                if (nextBulle.gameObject.activeSelf) {
                    // A bubble's pointer is hidden when the next active bubble has the same
                    // nonzero alpha. Otherwise it is scaled by one minus the next bubble's alpha:
                    // own alpha 1 with a next alpha of 0.25 gives 0.75. The last bubble, or one
                    // before an inactive bubble, uses its own alpha.
                    if (nextBulle.center.color.a > 0 && bulle.center.color.a == nextBulle.center.color.a) {
                        UIController.ChangeAlpha(bulle.pointeImg, 0);
                    } else {
                        UIController.ChangeAlpha(bulle.pointeImg, bulle.center.color.a * (1 - nextBulle.center.color.a));
                    }
                } else {
                    UIController.ChangeAlpha(bulle.pointeImg, bulle.center.color.a);
                }
            } else {
                UIController.ChangeAlpha(bulle.pointeImg, bulle.center.color.a);
            }
        }
    }

    public void EndAction() {
        // Only an ongoing action is ended, so extra calls do not set tryDisplay again.
        if (onAction) {
            onAction = false;
            tryDisplay = true;
        }
    }

    public void OnSpeechEvent() {
        if (waitSpeechEvent) {
            if (speech != null) {
                // Before the bubbles are released, each line's runes are added to its language's
                // data.
                foreach (SpeechLine speechLine in speech.speechLines) {
                    GameController.GetInstance().GetLanguageController().GetLanguageData(speechLine.language).AddRunes(speechLine);
                }
            }
            waitSpeechEvent = false;
            tryDisplay = true;
        }
    }

    public bool IsDiplayed() {
        return displayed;
    }

    public void SetAlignment(TextAnchor alignment) {
        bullesLayout.childAlignment = alignment;
    }

    public Vector3 GetPointeOffset() {
        return bullesLayout.transform.position - pointe.transform.position;
    }

    public bool IsTalking() {
        // True from Show until EndAction, while the shown state is set.
        return onAction && displayed;
    }

    public void PlaySound() {
        if (pnjAnimator != null && speech != null && speech.speechLines.Length > 0) {
            pnjAnimator.PlaySound("Play_dialog_bubble_popUp");
        }
    }

    public AbstractPadInteractive[] GetAdditionnalPadInteractives() {
        return bulles;
    }
}
