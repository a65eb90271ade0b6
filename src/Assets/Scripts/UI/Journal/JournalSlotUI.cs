/*
 * Holds the rune placed in one journal slot and its state: 0 empty, 1 assigned, 2 validated.
 * Sprites and Animator parameters follow that state. Select, Unselect and Valid notify the journal
 * UI for the rune's language through AssignKey, UnassignKey and ValidKey, so the key list tracks
 * the slot contents. The animator is disabled by Init and Resume and re-enabled in OnEnable.
 * ChangeState pushes parameters only while it is active, and OnEnable pushes the current ones
 * again.
 */
using UnityEngine;
using static InputsController;

public class JournalSlotUI : MonoBehaviour
{
    public UnityEngine.UI.Image slotImg;
    public UnityEngine.UI.Image runeAssignImg;
    public UnityEngine.UI.Image runeValidImg;
    /// <summary>
    /// The rune id this slot expects. CanValid compares the placed rune against it.
    /// </summary>
    public int runeId;
    public LanguageType language;

    public Animator overAnimator;

    public JournalLookRune lookRunes;

    public Sprite slotEmpty;
    public Sprite slotAssign;
    public Sprite slotValid;
    public Sprite slotLinked;

    private RuneData runeData;

    private Animator slotAnimator;

    /// <summary>
    /// 0 empty, 1 assigned, 2 validated, as used by Resume and the State animator parameter.
    /// </summary>
    private int state;

    public void Init(Journal journal)
    {
        runeData = null;
        runeAssignImg.enabled = false;
        runeValidImg.enabled = false;
        slotImg.enabled = true;
        // Init must run before Resume, ChangeState or StartWrongAnimation, which all use
        // slotAnimator. The four sprites are taken from the journal here.
        slotAnimator = transform.GetComponent<Animator>();
        state = 0;
        slotAnimator.enabled = false;
        slotEmpty = journal.slotEmpty;
        slotAssign = journal.slotAssign;
        slotValid = journal.slotValid;
        slotLinked = journal.slotLinked;
        slotImg.sprite = slotEmpty;
    }

    public void Resume(bool display)
    {
        slotAnimator.enabled = false;
        gameObject.SetActive(display);
        switch (state)
        {
            case 1:
                slotImg.sprite = slotAssign;
                break;
            case 2:
                // A validated rune whose linked rune is not yet translated shows the linked
                // sprite.
                if(IsLinkedValided())
                {
                    slotImg.sprite = slotLinked;
                }
                else
                {
                    slotImg.sprite = slotValid;
                }
                break;
            default:
                slotImg.sprite = slotEmpty;
                break;
        }
    }

    public void OnEnable()
    {
        // OnEnable can run before Init has fetched the animator, hence the null check.
        if(slotAnimator != null)
        {
            slotAnimator.enabled = true;
            slotAnimator.SetBool("WaitLinked", IsLinkedValided());
            slotAnimator.SetInteger("State", state);
        }
    }

    private bool IsLinkedValided()
    {
        return runeData != null && runeData.GetDefinition().isLinkedRune && !runeData.GetLinkedRune().IsTranslated();
    }

    public RuneData GetRuneData()
    {
        return runeData;
    }

    public void Select(RuneData newRuneData, bool tryToValidate)
    {
        // No-op when the same rune id is already here. newRuneData must not be null. Example: a
        // slot holding rune 3 that receives rune 5 calls UnassignKey(3) and then AssignKey(5,
        // this, tryToValidate).
        if (runeData == null || runeData.GetId() != newRuneData.GetId())
        {
            if(runeData != null)
            {
                GameController.GetInstance().GetJournal().GetJournalLanguageUI(runeData.GetLanguageType()).UnassignKey(runeData.GetId());
            }
            runeData = newRuneData;
            runeAssignImg.enabled = true;
            runeAssignImg.sprite = runeData.GetAssignatedRune();
            runeValidImg.enabled = false;
            ChangeState(1);
            GameController.GetInstance().GetJournal().GetJournalLanguageUI(runeData.GetLanguageType()).AssignKey(runeData.GetId(), this, tryToValidate);
        }
    }

    public void Unselect(bool unselectKey)
    {
        // With unselectKey false, the key stays assigned. QuitDrag uses this when the rune has
        // moved to another slot.
        if(runeData != null & unselectKey)
        {
            GameController.GetInstance().GetJournal().GetJournalLanguageUI(runeData.GetLanguageType()).UnassignKey(runeData.GetId());
        }
        runeData = null;
        runeAssignImg.enabled = false;
        runeValidImg.enabled = false;
        ChangeState(0);
    }

    public bool Valid()
    {
        // Returns false for an empty or already validated slot, so ValidKey fires once per
        // validation.
        if (runeData == null || state == 2 )
        {
            return false;
        }
        ChangeState(2);
        GameController.GetInstance().GetJournal().GetJournalLanguageUI(runeData.GetLanguageType()).ValidKey(runeData.GetId());
        return true;
    }

    public void SwitchRuneType()
    {
        // Replaces the assigned image with the large rune sprite. runeData must be set.
        runeAssignImg.enabled = false;
        runeValidImg.enabled = true;
        runeValidImg.sprite = runeData.GetLargeRune();
    }

    public void ChangeState(int newState)
    {
        state = newState;
        // Skipped while the animator is inactive; OnEnable pushes the parameters later.
        if (slotAnimator.isActiveAndEnabled)
        {
            slotAnimator.SetBool("WaitLinked", IsLinkedValided());
            slotAnimator.SetInteger("State", state);
        }
    }

    public bool CanValid()
    {
        return runeData != null && runeData.GetId() == runeId;
    }

    public bool IsValid()
    {
        return state == 2;
    }

    public bool IsEmpty()
    {
        return runeData == null;
    }

    public void StartWrongAnimation()
    {
        if(!slotAnimator.enabled)
        {
            ChangeState(state);
        }
        slotAnimator.SetTrigger("Wrong");
    }
}
